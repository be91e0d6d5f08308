/*
 * Exposes the settings of a single-element transducer as editable presentation properties that
 * read from and write to an IConventionalTransducerBuilder. The constructor wraps each builder
 * value in a property: diameter, shape, frequency, identifier, width and length. Five of these
 * come from one reused numeric property builder, and geometry comes from a separate choice
 * builder. The geometry choice keeps no state of its own. Its getter and setter convert between
 * the model and business enums on each access. The builder's Changed event is re-raised as this
 * object's Changed, so listeners here see every edit, whether it is made through a property or on
 * the builder directly.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Conventional;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using B = BaseUtil.Net.Value.Presentation.Builder;

namespace Minoza.Model.Probe.Conventional.Transducer
{
    public class SingleElementTransducer: ISingleElementTransducer
    {
        private readonly NumericProperty<double> _diameter;
        private readonly ChoiceProperty<GeometryType> _elementGeometry;
        private readonly NumericProperty<double> _frequency;
        private readonly ValueProperty<string> _serialNumber;
        private readonly NumericProperty<double> _sideOneLength;
        private readonly NumericProperty<double> _sideTwoLength;
        
        /// <summary>
        /// Holds the source value behind every property below. Its Changed event is forwarded by
        /// OnBuilderChanged.
        /// </summary>
        private readonly IConventionalTransducerBuilder _conventionalTransducerBuilder;

        public event Action Changed;

        public INumericProperty<double> Diameter
        {
            get { return _diameter; }
        }

        public IChoiceProperty<GeometryType> ElementGeometry
        {
            get { return _elementGeometry; }
        }

        public INumericProperty<double> Frequency
        {
            get { return _frequency; }
        }

        public IValueProperty<string> SerialNumber
        {
            get { return _serialNumber; }
        }

        public INumericProperty<double> SideOneLength
        {
            get { return _sideOneLength; }
        }

        public INumericProperty<double> SideTwoLength
        {
            get { return _sideTwoLength; }
        }

        public SingleElementTransducer(IConventionalTransducerBuilder conventionalTransducerBuilder, bool isReadOnly)
        {
            _conventionalTransducerBuilder = conventionalTransducerBuilder;
            
            // Spinner step sizes for the millimetre unit. They are shared by diameter and both
            // side lengths.
            var spinnerValues = new[] {0.01, 0.1, 1, 10};
            // Spinner step sizes for the inch unit, which need finer steps than the millimetre
            // ones.
            var spinnerValuesMmInch = new[] { 0.001, 0.05, 0.5, 1 };
            // Frequency has a single fixed unit, so it gets one predefined increment list instead
            // of per-unit parameters.
            var frequencySpinnerValues = new PredefinedStrategy<double>(new[] { 1d, 10, 20 });

            // One builder instance is reused for every numeric property. Each chain starts with
            // Reset so that settings such as unit parameters are not carried over from the
            // previous property.
            B.NumericPropertyBuilder<double> numericValueBuilder = new B.NumericPropertyBuilder<double>();

            // Diameter follows the application-wide distance unit choice, with separate increment
            // parameters for mm and inch.
            _diameter = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalTransducerBuilder.ElementDiameter)
                .SetReadonly(isReadOnly)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.mm, spinnerValues, 1, 2)
                .AddUnitParameters(UnitType.inch, spinnerValuesMmInch, 0.5, 3)
                .BuildResult();
            
            // The getter reads the builder's ElementShape on each call and converts it, and the
            // setter goes through SetElementGeometry. Only rectangular and round are offered.
            ChoiceValue<GeometryType> geometry = new ChoiceValueBuilder<GeometryType>()
                .SetValue(() => ModelEnumsConverter.Convert(_conventionalTransducerBuilder.ElementShape.Value), SetElementGeometry)
                .SetAvailableItemsLocal(new[] {GeometryType.rectangular, GeometryType.round})
                .BuildResult(); 

            // The read-only flag is applied to the wrapping property, not to the choice value.
            _elementGeometry = new B.ChoicePropertyBuilder<GeometryType>()
                .SetSourceValue(geometry)
                .SetReadOnly(isReadOnly)
                .BuildResult();
            
            // Frequency is always shown in MHz with two decimal digits, whatever distance unit is
            // selected.
            _frequency = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalTransducerBuilder.Frequency)
                .SetIncrementPreDefined(frequencySpinnerValues)
                .SetReadonly(isReadOnly)
                .SetUnit(UnitType.MHz)
                .SetDecimalDigits(2)
                .BuildResult();
            
            // The serial number is always read-only, even when isReadOnly is false.
            _serialNumber = new B.ValuePropertyBuilder<string>()
                .SetSourceValue(_conventionalTransducerBuilder.UserDefinedIdentifier)
                .SetReadOnly(true)
                .BuildResult();

            // Side one is bound to the builder's ElementWidth.
            _sideOneLength = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalTransducerBuilder.ElementWidth)
                .SetReadonly(isReadOnly)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.mm, spinnerValues, 1, 2)
                .AddUnitParameters(UnitType.inch, spinnerValuesMmInch, 0.5, 3)
                .BuildResult();

            // Side two is bound to the builder's ElementLength.
            _sideTwoLength = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalTransducerBuilder.ElementLength)
                .SetReadonly(isReadOnly)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.mm, spinnerValues, 1, 2)
                .AddUnitParameters(UnitType.inch, spinnerValuesMmInch, 0.5, 3)
                .BuildResult();
            
            // Subscribing happens after every property exists, so a Changed raised by the builder
            // finds a fully built object.
            _conventionalTransducerBuilder.Changed += OnBuilderChanged;
        }

        /// <summary>
        /// The null-conditional invoke keeps a builder change from throwing when nothing is
        /// subscribed here.
        /// </summary>
        private void OnBuilderChanged()
        {
            Changed?.Invoke();
        }

        /// <summary>
        /// Converts the model enum back to the business enum before storing it on the builder's
        /// ElementShape.
        /// </summary>
        private void SetElementGeometry(GeometryType geometry)
        {
            _conventionalTransducerBuilder.ElementShape.Value = ModelEnumsConverter.Convert(geometry);
        }
    }
}
