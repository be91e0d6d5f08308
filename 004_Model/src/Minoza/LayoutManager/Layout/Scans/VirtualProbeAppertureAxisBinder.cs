/*
 * Binds a virtual aperture axis to a context collection. The axis starts at 1 and spans as many
 * steps as there are contexts, and neither value can be edited.
 */
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// An implementation of <see cref="ContextAxisBinder"/> for virtual apperture axis.
    /// </summary>
    internal class VirtualProbeAppertureAxisBinder : ContextAxisBinder
    {
        /// <summary>
        /// Context count stored as a double, so the range delegate can return it directly.
        /// </summary>
        private double _contextQuantity;

        public VirtualProbeAppertureAxisBinder(IInternalAxis axisTobind, IContextCollection contextCollection)
            : base(axisTobind, contextCollection)
        {
        }

        protected override void UpdateContextCollection(IContextCollection contextCollection)
        {
            // Only the count is kept; eight contexts, for example, give a range of 8.
            _contextQuantity = contextCollection.Count;
        }

        protected override BoundedValue<double> CreateStartValue(BoundedValueBuilder<double> builder)
        {
            // Start stays at 1, in whole steps, with no boundary.
            return builder.Reset()
                .SetReadOnly(true)
                .SetFixedResolution(1.0)
                .SetUnlimitedBoundary()
                .SetValue(1.0)
                .BuildResult("VirtualProbeAppertureAxisBinder_Start");
        }

        protected override BoundedValue<double> CreateRangeValue(BoundedValueBuilder<double> builder)
        {
            // Passes a delegate rather than a snapshot, so the range reads the latest stored count
            // when evaluated.
            return builder.Reset()
                .SetReadOnly(true)
                .SetFixedResolution(1.0)
                .SetUnlimitedBoundary()
                .SetValue(new Func<double>(() => _contextQuantity))
                .BuildResult("VirtualProbeAppertureAxisBinder_Range");
        }       
    }
}
