/*
 * Holds an angular range, from a start angle to an end angle, measured against a reference axis,
 * together with a visibility flag. The axis and both angles are fixed at construction. Only the
 * visibility property can change: it starts as true, stays writable, and is owned and released by
 * this object.
 */
using System;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout
{
    public class EnvelopeOverlay : IEnvelopeOverlay, IDisposable
    {
        private readonly ValueProperty<bool> _isVisible;

        public IAxis ReferenceAxis
        {
            get;
        }

        public IValueProperty<bool> IsVisible
        {
            get { return _isVisible; }
        }

        public double StartAngle
        {
            get;
        }

        public double EndAngle
        {
            get;
        }

        public EnvelopeOverlay(IAxis referenceAxis, double startAngle, double endAngle)
        {
            ReferenceAxis = referenceAxis;
            StartAngle = startAngle;
            EndAngle = endAngle;

            // Builds the visibility property from pooled builders: an inner observable value set
            // to true and not read-only becomes the source of the exposed property.
            _isVisible = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                .Reset()
                .SetSourceValue(
                    ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor")
                        .Reset().SetValue(true).SetReadOnly(false).BuildResult("IsVisible_Value"))
                .BuildResult("IsVisible_Property");
        }

        public void Dispose()
        {
            // The null-conditional call lets Dispose run even if construction failed before the
            // property was built.
            _isVisible?.Dispose();
        }
    }
}
