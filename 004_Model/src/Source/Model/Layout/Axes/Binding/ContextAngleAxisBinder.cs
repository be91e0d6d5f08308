/*
 * Binds an axis to the refracted angles, relative to the probe, of a context collection, and
 * exposes a read-only start and range in degrees. Each collection update recomputes two fields
 * from the minimum and maximum angle. The start and range values read those fields through
 * lambdas, so they follow later updates without being rebuilt.
 */
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.Model.Extensions;
using Minoza.Model.Layout.Scans;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Axes.Binding
{
    internal class ContextAngleAxisBinder : ContextAxisBinder
    {
        private double _firstAngle;
        private double _angleRange;

        public ContextAngleAxisBinder(IInternalAxis axisTobind, IContextCollection contextCollection)
            : base(axisTobind, contextCollection)
        {
        }

        protected override void UpdateContextCollection(IContextCollection contextCollection)
        {
            var angleInformation = contextCollection.ExtractRefractedAngleRelativeToProbeInformations();
            // Starts half a degree below the smallest angle, so the first angle sits in the middle
            // of its one-degree slot.
            _firstAngle = angleInformation.Minimum - 0.5;
            // Adds one degree so that each end angle has half a degree of margin. For example, a
            // minimum of 30 and a maximum of 70 give a start of 29.5 and a range of 41, so the
            // axis spans 29.5 to 70.5.
            _angleRange = angleInformation.Maximum - angleInformation.Minimum + 1;
        }

        protected override BoundedValue<double> CreateStartValue(BoundedValueBuilder<double> builder)
        {
            return builder.Reset()
                .SetReadOnly(true)
                .SetUnitType(UnitType.Degree)
                .SetValue(() => _firstAngle)
                .SetUnlimitedResolution()
                .SetFullBoundary(-9.9999999999999e+13, 9.9999999999999e+13)
                .BuildResult("ContextAngleAxisBinder_Start");
        }

        protected override BoundedValue<double> CreateRangeValue(BoundedValueBuilder<double> builder)
        {
            return builder.Reset()
                .SetReadOnly(true)
                .SetUnitType(UnitType.Degree)
                .SetValue(() => _angleRange)
                .SetUnlimitedResolution()
                .SetFullBoundary(-9.9999999999999e+13, 9.9999999999999e+13)
                .BuildResult("ContextAngleAxisBinder_Range");
        }
    }
}
