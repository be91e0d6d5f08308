/*
 * Builds a labelled line indicator at a numeric value on a reference axis, backing each observable
 * member with a property made from the shared builder pools. Visibility and label visibility start
 * true and writable. The value property takes its unit from the axis Start and has delegated
 * bounds spanning the whole double range. The label text is fixed by the constructor argument.
 * Dispose releases the four properties the constructor built.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout
{
    internal class GainReferenceOverlay : ILineIndicator, IDisposable
    {
        private readonly NumericProperty<double> _value;
        private readonly ValueProperty<bool> _isVisible;
        private readonly ValueProperty<bool> _isLabelVisible;
        private readonly ValueProperty<string> _labelText;

        public IAxis ReferenceAxis { get; }

        public Orientation LineOrientation { get; }

        public LabelPosition LabelPosition { get; }

        public IValueProperty<string> LabelText => _labelText;

        public INumericProperty<double> Value => _value;

        public IValueProperty<bool> IsVisible => _isVisible;

        public IValueProperty<bool> IsLabelVisible => _isLabelVisible;

        public GainReferenceOverlay(IAxis referenceAxis, Orientation lineOrientation, double value, LabelPosition labelPosition, string labelText)
        {
            ReferenceAxis = referenceAxis;
            LineOrientation = lineOrientation;
            LabelPosition = labelPosition;

            var propertyBuilderPool = PropertyBuilderPool.Instance;
            var valueBuilderPool = ValueBuilderPool.Instance;
            Action<string> propertyLogging = DiagnosticSingleton.HandlePropertyLogging;

            // Both bool properties come from this one builder pair, which is reset once; each
            // chain below sets the value and read-only flag again before building.
            var boolPropertyBuilder = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(propertyLogging).Reset();
            var boolValueBuilder = valueBuilderPool.GetObservableValueBuilderInstance<bool>(propertyLogging).Reset();

            _isVisible = boolPropertyBuilder
                               .SetSourceValue(boolValueBuilder
                                   .SetValue(true)
                                   .SetReadOnly(false)
                                   .BuildResult(@"IsVisible_Value"))
                               .BuildResult(@"IsVisible_Property");

            _isLabelVisible = boolPropertyBuilder
                               .SetSourceValue(boolValueBuilder
                                   .SetValue(true)
                                   .SetReadOnly(false)
                                   .BuildResult(@"IsLabelVisible_Value"))
                               .BuildResult(@"IsLabelVisible_Property");

            // Using the unit of ReferenceAxis.Start keeps the line value in the same unit as the
            // axis it is drawn against; the bounds from double.MinValue to double.MaxValue leave
            // the value unconstrained.
            _value = propertyBuilderPool.GetNumericPropertyBuilderInstance<double>(propertyLogging)
                               .Reset()
                               .SetSourceValue(valueBuilderPool.GetBoundedValueBuilderInstance<double>(propertyLogging)
                                  .Reset()
                                  .SetValue(value)
                                  .SetUnitType(ReferenceAxis.Start.Unit)
                                  .SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                                  .BuildResult("Value_Value"))
                               .BuildResult(@"Value_Property");

            // The label text property is built from its own pooled builders, reset first, and
            // starts with the text passed in.
            _labelText = propertyBuilderPool.GetValuePropertyBuilderInstance<string>(propertyLogging)
                               .Reset()
                               .SetSourceValue(valueBuilderPool.GetObservableValueBuilderInstance<string>(propertyLogging)
                                   .Reset()
                                   .SetValue(labelText)
                                   .BuildResult(@"Value_Value"))
                               .BuildResult(@"Value_Property");
        }

        /// <summary>
        /// Each property is released separately; the null checks let Dispose run even if a field
        /// was never assigned.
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
