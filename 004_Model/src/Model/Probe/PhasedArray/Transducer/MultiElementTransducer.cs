/*
 * Exposes a phased array transducer builder's values as presentation properties for a view to
 * edit. Each property is bound to a value in the builder and gets the caller's read-only flag, a
 * unit and increment settings. The serial number is always read-only and is taken from the
 * builder's UserDefinedIdentifier. The element quantity shown depends on the secondary axis: a
 * secondary axis of one element shows the primary axis quantity, and any other size shows the
 * total.
 */
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.PhasedArray.Transducer
{
    public class MultiElementTransducer : IMultiElementTransducer
    {
        private readonly ValueProperty<string> _serialNumber;
        private readonly NumericProperty<double> _frequency;
        private readonly NumericProperty<double> _referencePoint;
        private readonly NumericProperty<int> _elementQuantity;
        private readonly NumericProperty<double> _elementLength;
        /// <summary>
        /// Held so the properties can be bound to its values during construction.
        /// </summary>
        private readonly IPhasedArrayTransducerBuilder _phasedArrayTransducerBuilder;

        public IValueProperty<string> SerialNumber => _serialNumber;

        public INumericProperty<double> Frequency => _frequency;

        public INumericProperty<double> ReferencePoint => _referencePoint;

        public INumericProperty<int> ElementQuantity => _elementQuantity;

        public INumericProperty<double> ElementLength => _elementLength;

        public MultiElementTransducer(IPhasedArrayTransducerBuilder phasedArrayTransducerBuilder, bool isReadOnly)
        {
            _phasedArrayTransducerBuilder = phasedArrayTransducerBuilder;
            // Reference point and element length share these arrays: millimetres use
            // lengthIncrements and inches use lengthDecimals.
            var lengthIncrements = new[] { 0.01, 0.1, 1, 10 };
            var lengthDecimals = new[] { 0.001, 0.05, 0.5, 1 };
            var frequencyPredefineIncrement = new PredefinedStrategy<double>(new double[] { 1, 10, 20 });
            // One builder is reused for all double properties, and Reset is called before each
            // property is configured.
            var doubleValuePropertyBuilder = new NumericPropertyBuilder<double>();

            // Read-only regardless of isReadOnly, and bound to UserDefinedIdentifier rather than a
            // serial field.
            _serialNumber = new ValuePropertyBuilder<string>()
                .SetSourceValue(_phasedArrayTransducerBuilder.UserDefinedIdentifier)
                .SetReadOnly(true)
                .BuildResult();

            _frequency = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(_phasedArrayTransducerBuilder.Frequency)
                .SetIncrementPreDefined(frequencyPredefineIncrement)
                .SetReadonly(isReadOnly)
                .SetUnit(BaseUtil.Net.Unit.UnitType.FREQUENCY)
                .BuildResult();

            _referencePoint = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(_phasedArrayTransducerBuilder.PrimaryAxisBuilder.ReferencePoint)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();

            // For example, 16 primary by 1 secondary shows the primary quantity, 16, while 16 by 2
            // shows the total. The cast gives both branches the IBoundedValue<int> type.
            var elementQuantity = _phasedArrayTransducerBuilder.SecondaryAxisBuilder.ElementQuantity.Value == 1
                ? _phasedArrayTransducerBuilder.PrimaryAxisBuilder.ElementQuantity as IBoundedValue<int>
                : _phasedArrayTransducerBuilder.TotalElementQuantity;
            // Needs its own int builder because the shared builder only handles doubles.
            _elementQuantity = new NumericPropertyBuilder<int>()
                .SetSourceValue(elementQuantity)
                .SetIncrementPreDefined(new PredefinedStrategy<int>(new int[] { 1, 10, 20 }))
                .SetReadonly(isReadOnly)
                .BuildResult();

            _elementLength = doubleValuePropertyBuilder.Reset()
                .SetSourceValue(_phasedArrayTransducerBuilder.PrimaryAxisBuilder.ElementLength)
                .SetReadonly(isReadOnly)
                .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_MM, lengthIncrements, 1, 2)
                .AddUnitParameters(BaseUtil.Net.Unit.UnitType.DISTANCE_INCH, lengthDecimals, 0.5, 3)
                .BuildResult();
        }
    }
}
