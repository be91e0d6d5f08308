/*
 * Exposes a phased array dual wedge builder's values as presentation properties for a view to
 * edit. Each property is bound to one builder value and gets a unit, increments and the caller's
 * read-only flag. The serial number and damping are always read-only. The three angles share one
 * increment strategy and the degree unit. Every distance value uses the current distance unit with
 * the same millimetre and inch parameters. Velocity has its own parameter sets for metres per
 * second and inches per microsecond.
 */
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.PhasedArray.Wedge
{
    public class MultiElementDualWedge : IMultiElementDualWedge
    {
        private readonly ValueProperty<string> _serialNumber;
        private readonly NumericProperty<double> _angle;
        private readonly NumericProperty<double> _velocity;
        private readonly NumericProperty<double> _height;
        private readonly NumericProperty<double> _primaryOffset;
        private readonly NumericProperty<double> _secondaryOffset;
        private readonly NumericProperty<double> _tertiaryOffset;
        private readonly NumericProperty<double> _length;
        private readonly NumericProperty<double> _width;
        /// <summary>
        /// Built as a plain value property, with no unit or increments.
        /// </summary>
        private readonly ValueProperty<bool> _damping;
        private readonly NumericProperty<double> _roofAngle;
        private readonly NumericProperty<double> _squintAngle;
        private readonly NumericProperty<double> _transducerSeparation;

        public IValueProperty<string> SerialNumber => _serialNumber;

        public INumericProperty<double> Angle => _angle;

        public INumericProperty<double> Velocity => _velocity;

        public INumericProperty<double> Height => _height;

        public INumericProperty<double> Width => _width;

        public INumericProperty<double> Length => _length;

        public INumericProperty<double> PrimaryOffset => _primaryOffset;

        public INumericProperty<double> SecondaryOffset => _secondaryOffset;

        public INumericProperty<double> TertiaryOffset => _tertiaryOffset;

        public IValueProperty<bool> Damping => _damping;

        public INumericProperty<double> RoofAngle => _roofAngle;

        public INumericProperty<double> SquintAngle => _squintAngle;

        public INumericProperty<double> TransducerSeparation => _transducerSeparation;

        /// <summary>
        /// The builder is dereferenced straight away, so a null builder fails here with a
        /// NullReferenceException.
        /// </summary>
        public MultiElementDualWedge(IPhasedArrayDualWedgeBuilder phasedArrayDualWedgeBuilder, bool isReadOnly)
        {
            // Shared by every distance property: millimetres use lengthIncrements and inches use
            // lengthDecimals.
            var lengthIncrements = new[] { 0.01, 0.1, 1, 10 };
            var lengthDecimals = new[] { 0.001, 0.05, 0.5, 1 };
            var angleIncrements = new double[] { 1, 10, 20 };
            // One strategy instance is passed to angle, roof angle and squint angle, so all three
            // step by the same amounts.
            var angleStrategy = new PredefinedStrategy<double>(angleIncrements);
            // One builder is reused for every double property, and Reset clears the previous
            // configuration before each one.
            var doubleValuePropertyBuilder = new NumericPropertyBuilder<double>();

            // Read-only regardless of isReadOnly, and bound to UserDefinedIdentifier.
            _serialNumber = new ValuePropertyBuilder<string>()
                .SetSourceValue(phasedArrayDualWedgeBuilder.UserDefinedIdentifier)
                .SetReadOnly(true)
                .BuildResult();

            _angle = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.Angle)
                .SetIncrementPreDefined(angleStrategy)
                .SetReadonly(isReadOnly)
                .SetUnit(BaseUtil.Net.Unit.UnitType.ANGLE_DEGREE)
                .BuildResult();

            // Velocity gets its own increment arrays for each of its two units, and its current
            // unit comes from the velocity unit choice rather than the distance unit choice.
            _velocity = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.Velocity)
                .SetReadonly(isReadOnly)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.VELOCITY_METERSECOND, new double[] { 0.1, 1, 10, 100 }, 1, 1)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.VELOCITY_INCHPERUSEC, new double[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4)
                .SetUnit(Tool.Units.Instance.VelocityUnitType.ChoiceValue)
                .BuildResult();

            // Height, width, the three offsets, length and transducer separation all use the same
            // distance setup.
            _height = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.Height)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            _width = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.Width)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            // The three offsets come from the dual wedge builder's OffsetBuilder, one per axis.
            _primaryOffset = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.OffsetBuilder.Primary)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            _secondaryOffset = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.OffsetBuilder.Secondary)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            _tertiaryOffset = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.OffsetBuilder.Tertiary)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            _length = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.Length)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            // Shown but never editable, whatever isReadOnly says.
            _damping = new ValuePropertyBuilder<bool>()
                .SetSourceValue(phasedArrayDualWedgeBuilder.Damping)
                .SetReadOnly(true)
                .BuildResult();

            // Roof and squint angles use the same degree unit and strategy as the main angle.
            _roofAngle = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.RoofAngle)
                .SetIncrementPreDefined(angleStrategy)
                .SetReadonly(isReadOnly)
                .SetUnit(BaseUtil.Net.Unit.UnitType.ANGLE_DEGREE)
                .BuildResult();

            _squintAngle = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.SquintAngle)
                .SetIncrementPreDefined(angleStrategy)
                .SetReadonly(isReadOnly)
                .SetUnit(BaseUtil.Net.Unit.UnitType.ANGLE_DEGREE)
                .BuildResult();

            // Transducer separation is a distance and uses the same millimetre and inch parameters
            // as the wedge dimensions.
            _transducerSeparation = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(phasedArrayDualWedgeBuilder.TransducerSeparation)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();
        }
    }
}
