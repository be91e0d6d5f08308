// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using System.Collections.Generic;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.RayTracing;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The ray tracing of the beams of a group: no line is traced until a beam simulation fills them.
    /// </summary>
    internal sealed class GroupRayTracing : IRayTracingAccessor
    {
        /// <inheritdoc />
        public IBoundedValue<int> LegQuantity { get; } = ValueFactory.Bounded(1, 1, 3, 1);

        /// <inheritdoc />
        public IObservableReadOnlyList<IReadOnlyList<IAScanLeg>> Lines { get; } = new ObservableList<IReadOnlyList<IAScanLeg>>();

        /// <inheritdoc />
        public IObservableReadOnlyList<VolumePosition> FocalPoints { get; } = new ObservableList<VolumePosition>();

        /// <inheritdoc />
        public IObservableValue<IBeamSpread> BeamSpread { get; } = ValueFactory.Observable<IBeamSpread>(null);
    }
}
