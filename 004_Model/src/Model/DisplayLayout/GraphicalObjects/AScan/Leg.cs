/*
 * Represents one leg indicator: a line at a given position on a reference axis, with a label side
 * fixed at construction. Position, label text and both visibility flags are observable properties,
 * created through pooled builders and released in Dispose.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Diagnostic;
using System;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Layout
{
    internal class Leg : ILineIndicator, IDisposable
    {
        private readonly NumericProperty<double> _value;
        private readonly ValueProperty<bool> _isVisible;
        private readonly ValueProperty<bool> _isLabelVisible;
        private readonly ValueProperty<string> _labelText;

        public Orientation LineOrientation { get; }

        public IValueProperty<string> LabelText => _labelText;

        public LabelPosition LabelPosition { get; }

        public IAxis ReferenceAxis { get; }

        public INumericProperty<double> Value => _value;

        public IValueProperty<bool> IsVisible => _isVisible;

        public IValueProperty<bool> IsLabelVisible => _isLabelVisible;
        
        /// <summary>
        /// The position value is stored in the unit that the axis start has at construction time.
        /// </summary>
        public Leg(IAxis referenceAxis, Orientation lineOrientation, double value, LabelPosition labelPosition, string labelText)
        {
            ReferenceAxis = referenceAxis;
            LineOrientation = lineOrientation;
            LabelPosition = labelPosition;

            var propertyBuilderPool = PropertyBuilderPool.Instance;
            var valueBuilderPool = ValueBuilderPool.Instance;
            Action<string> propertyLogging = DiagnosticSingleton.HandlePropertyLogging;

            // One bool builder is fetched and reset once, then used for both visibility
            // properties. Each build sets the value and the read-only flag again, so the second
            // property does not take over settings from the first.
            var boolPropertyBuilder = propertyBuilderPool
                .GetValuePropertyBuilderInstance<bool>(propertyLogging)
                .Reset();
            var boolValueBuilder = valueBuilderPool
                .GetObservableValueBuilderInstance<bool>(propertyLogging)
                .Reset();

            _isVisible = boolPropertyBuilder
                .SetSourceValue(boolValueBuilder
                    .SetValue(true)
                    .SetReadOnly(false)
                    .BuildResult("IsVisible_Value"))
                .BuildResult("IsVisible_Property");

            _isLabelVisible = boolPropertyBuilder
                .SetSourceValue(boolValueBuilder
                    .SetValue(true)
                    .SetReadOnly(false)
                    .BuildResult("IsLabelVisible_Value"))
                .BuildResult("IsLabelVisible_Property");

            var numericPropertyBuilder = propertyBuilderPool
                .GetNumericPropertyBuilderInstance<double>(propertyLogging)
                .Reset();
            var boundedValueBuilder = valueBuilderPool
                .GetBoundedValueBuilderInstance<double>(propertyLogging)
                .Reset();

            // The bounds are delegated to double.MinValue and double.MaxValue, so the position is
            // effectively unbounded.
            _value = numericPropertyBuilder
                .SetSourceValue(boundedValueBuilder
                    .SetValue(value)
                    .SetUnitType(ReferenceAxis.Start.Unit)
                    .SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                    .BuildResult("Value_Value"))
                .BuildResult("Value_Property");

            var stringPropertyBuilder = propertyBuilderPool
                .GetValuePropertyBuilderInstance<string>(propertyLogging)
                .Reset();
            var stringValueBuilder = valueBuilderPool
                .GetObservableValueBuilderInstance<string>(propertyLogging)
                .Reset();

            // The label text is built with the same names that the position property was given
            // above.
            _labelText = stringPropertyBuilder
                .SetSourceValue(stringValueBuilder
                    .SetValue(labelText)
                    .BuildResult("Value_Value"))
                .BuildResult("Value_Property");
        }

        /// <summary>
        /// Releases all four properties; owners such as AScanLegsUpdater call this when they
        /// replace or clear legs.
        /// </summary>
        public void Dispose()
        {
            _value?.Dispose();
            _isVisible?.Dispose();
            _isLabelVisible?.Dispose();
            _labelText?.Dispose();
        }
    }
}
