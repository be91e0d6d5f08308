// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps the compensation gain chosen for a group.
    /// </summary>
    public sealed class CompensationGainInputs : ICompensationGainInputs, IDisposable
    {
        private readonly BoundedValue<double> _compensationGain;

        /// <summary>
        /// Creates the inputs for <paramref name="targetGroup"/>, starting at no compensation.
        /// </summary>
        public CompensationGainInputs(IPhasedArrayConventionalContextGroup targetGroup)
        {
            TargetGroup = targetGroup;
            _compensationGain = new BoundedValueBuilder<double>(nameof(CompensationGainInputs))
                .SetValue(0.0)
                .SetFullBoundary(-40.0, 40.0)
                .SetFixedResolution(0.1)
                .SetUnitType(UnitType.Decibel)
                .BuildResult(nameof(CompensationGain));
        }

        /// <summary>
        /// The group the compensation is for.
        /// </summary>
        public IPhasedArrayConventionalContextGroup TargetGroup { get; }

        /// <inheritdoc/>
        public IBoundedValue<double> CompensationGain => _compensationGain;

        /// <summary>
        /// Releases the value.
        /// </summary>
        public void Dispose()
        {
            _compensationGain.Dispose();
        }
    }
}
