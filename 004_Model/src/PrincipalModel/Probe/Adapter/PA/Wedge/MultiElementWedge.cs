/*
 * Exposes a phased-array wedge builder's values as presentation properties. It wraps one source
 * value from the builder for the serial number and eight source values for the numeric fields. All
 * properties are built in the constructor from a single reused NumericPropertyBuilder, which is
 * reset at the start of every chain. Every numeric property except Angle uses two units, each with
 * its own increment steps, and takes its current unit from the shared Units setting at the moment
 * of construction. The isReadOnly flag applies to every numeric property, while the serial number
 * is always read-only.
 */
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.PhasedArray.Wedge
{
    public class MultiElementWedge : IMultiElementWedge
    {
        /// <summary>
        /// Sourced from the builder's UserDefinedIdentifier, not from a separate serial field.
        /// </summary>
        private readonly BaseUtil.Net.Value.Presentation.ValueProperty<string> _serialNumber;

        private readonly NumericProperty<double> _angle;

        private readonly NumericProperty<double> _velocity;

        private readonly NumericProperty<double> _height;

        private readonly NumericProperty<double> _primaryOffset;

        private readonly NumericProperty<double> _secondaryOffset;

        private readonly NumericProperty<double> _tertiaryOffset;

        private readonly NumericProperty<double> _length;

        private readonly NumericProperty<double> _width;

        public IValueProperty<string> SerialNumber
        {
            get { return _serialNumber; }
        }

        public INumericProperty<double> Angle
        {
            get { return _angle; }
        }

        public INumericProperty<double> Velocity
        {
            get { return _velocity; }
        }

        public INumericProperty<double> Height
        {
            get { return _height; }
        }

        public INumericProperty<double> Width
        {
            get { return _width; }
        }

        public INumericProperty<double> PrimaryOffset
        {
            get { return _primaryOffset; }
        }

        public INumericProperty<double> SecondaryOffset
        {
            get { return _secondaryOffset; }
        }

        public INumericProperty<double> TertiaryOffset
        {
            get { return _tertiaryOffset; }
        }

        public INumericProperty<double> Length
        {
            get { return _length; }
        }

        public MultiElementWedge(IPhasedArrayWedgeBuilder phasedArrayWedgeBuilder, bool isReadOnly)
        {
            // Increment choices offered when the unit is millimetres.
            double[] distanceSteps = { 0.01, 0.1, 1, 10 };
            // Increment choices offered when the unit is inches.
            double[] distanceSteps2 = { 0.001, 0.05, 0.5, 1 };
            // Angle uses a fixed set of increments (1, 10 and 20) instead of per-unit parameters,
            // and its only unit is degrees.
            PredefinedStrategy<double> angleStrategy = new PredefinedStrategy<double>(new[] { 1.0, 10, 20 });

            // A single builder instance is reused. Each chain below starts with Reset before the
            // next property is configured.
            NumericPropertyBuilder<double> builder = new NumericPropertyBuilder<double>();

            // Built with a separate ValuePropertyBuilder, and SetReadOnly(true) ignores
            // isReadOnly.
            _serialNumber = new ValuePropertyBuilder<string>().SetSourceValue( phasedArrayWedgeBuilder.UserDefinedIdentifier )
                                                              .SetReadOnly( true )
                                                              .BuildResult();

            _angle = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.Angle ).SetIncrementPreDefined( angleStrategy ).SetReadonly( isReadOnly ).SetUnit( UnitType.Degree ).BuildResult();

            // Velocity offers metres per second and inches per second, each with four increment
            // choices. Its starting unit is the current velocity choice in Units. Unlike the
            // distance properties, the unit parameters are added before SetUnit.
            _velocity = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.Velocity )
                               .SetReadonly( isReadOnly )
                               .AddUnitParameters( UnitType.Speed_mps, new[] { 0.1, 1, 10, 100 }, 1, 1 )
                               .AddUnitParameters( UnitType.Speed_inchps, new[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4 )
                               .SetUnit( Minoza.Model.Tool.Units.Instance.VelocityUnitType.ChoiceValue )
                               .BuildResult();

            // Height, width, the three offsets and length share the same distance setup:
            // millimetre and inch parameters, with the starting unit taken from the current
            // distance choice in Units.
            _height = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.Height )
                             .SetReadonly( isReadOnly )
                             .SetUnit( Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue )
                             .AddUnitParameters( UnitType.Distance_mm, distanceSteps, 1, 2 )
                             .AddUnitParameters( UnitType.Distance_inch, distanceSteps2, 0.5, 3 )
                             .BuildResult();

            _width = builder.Reset().SetSourceValue(phasedArrayWedgeBuilder.Width)
                            .SetReadonly(isReadOnly)
                            .SetUnit(Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                            .AddUnitParameters(UnitType.Distance_mm, distanceSteps, 1, 2)
                            .AddUnitParameters(UnitType.Distance_inch, distanceSteps2, 0.5, 3)
                            .BuildResult();

            // The three offsets come from the wedge builder's OffsetBuilder rather than from the
            // wedge builder directly.
            _primaryOffset = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.OffsetBuilder.Primary )
                                    .SetReadonly( isReadOnly )
                                    .SetUnit( Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue )
                                    .AddUnitParameters( UnitType.Distance_mm, distanceSteps, 1, 2 )
                                    .AddUnitParameters( UnitType.Distance_inch, distanceSteps2, 0.5, 3 )
                                    .BuildResult();

            _secondaryOffset = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.OffsetBuilder.Secondary )
                                      .SetReadonly( isReadOnly )
                                      .SetUnit( Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue )
                                      .AddUnitParameters( UnitType.Distance_mm, distanceSteps, 1, 2 )
                                      .AddUnitParameters( UnitType.Distance_inch, distanceSteps2, 0.5, 3 )
                                      .BuildResult();

            _tertiaryOffset = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.OffsetBuilder.Tertiary )
                                     .SetReadonly( isReadOnly )
                                     .SetUnit( Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue )
                                     .AddUnitParameters( UnitType.Distance_mm, distanceSteps, 1, 2 )
                                     .AddUnitParameters( UnitType.Distance_inch, distanceSteps2, 0.5, 3 )
                                     .BuildResult();

            // Length is built last. After this, every field except the serial number is assigned
            // from the same builder.
            _length = builder.Reset().SetSourceValue( phasedArrayWedgeBuilder.Length )
                             .SetReadonly( isReadOnly )
                             .SetUnit( Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue )
                             .AddUnitParameters( UnitType.Distance_mm, distanceSteps, 1, 2 )
                             .AddUnitParameters( UnitType.Distance_inch, distanceSteps2, 0.5, 3 )
                             .BuildResult();
        }
    }
}
