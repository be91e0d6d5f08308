using System;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Display a vertical or a horizontal line on a chart while interacting with mouse.
    /// </summary>
    internal sealed class PositionIndicator : ILineIndicator, IDisposable
    {
        #region Private variables

        /// <summary>
        /// These are created and owned by this instance and are exposed only through read-only
        /// interfaces.
        /// </summary>
        private readonly ValueProperty<string> _labelText;
        private readonly ValueProperty<bool> _isVisible;
        private readonly ValueProperty<bool> _isLabelVisible;

        #endregion

        #region Properties

        /// <summary>
        /// Get the axis which is used to position the <see cref="ILineIndicator"/>.
        /// </summary>
        public IAxis ReferenceAxis { get; }

        /// <summary>
        /// Get the visual <see cref="Orientation"/> of the line.
        /// </summary>
        public Orientation LineOrientation { get; }

        /// <summary>
        /// Get information about the visual position of the <see cref="ILineIndicator.LabelText"/>.
        /// </summary>
        public LabelPosition LabelPosition => LabelPosition.AfterValue;

        /// <summary>
        /// Get or set the mouse position.
        /// </summary>
        public INumericProperty<double> Value { get; set; }

        /// <summary>
        /// Get the <see cref="IValueProperty{T}"/> that provides the text displayed near the <see cref="INumericProperty{T}"/>.
        /// </summary>
        public IValueProperty<string> LabelText => _labelText;

        /// <summary>
        /// Get whether the <see cref="ILineIndicator"/> is visible or not.
        /// </summary>
        public IValueProperty<bool> IsVisible => _isVisible;

        /// <summary>
        /// Get whether the text related to the <see cref="ILineIndicator"/> is visible or not.
        /// </summary>
        public IValueProperty<bool> IsLabelVisible => _isLabelVisible;
        #endregion

        #region Constructor
        /// <summary>
        /// Construct a new instance of <see cref="PositionIndicator"/>.
        /// </summary>
        /// <param name="referenceAxis">The <see cref="IAxis"/> used to compute the vertical/horizontal position.</param>
        /// <param name="lineOrientation">The orientation of the line.</param>
        /// <param name="value">The position property of the line.</param>
        /// <param name="labelText">The text displayed near the <see cref="ILineIndicator"/>.</param>
        /// <param name="isVisible"><see langword="true"/> if the element is visible.</param>
        public PositionIndicator(IAxis referenceAxis, Orientation lineOrientation, INumericProperty<double> value, string labelText, Boolean isVisible)
        {
            ReferenceAxis = referenceAxis;
            LineOrientation = lineOrientation;
            // Value is not created here and is not disposed by Dispose.
            Value = value;
            _labelText = CreateLabelTextProperty(labelText);
            // Both properties start from the same value but are separate objects, so the label can
            // be hidden independently of the line. The names become "IsVisible_Value" and
            // "IsVisible_Property".
            _isVisible = CreateVisibilityProperty(isVisible, "IsVisible");
            _isLabelVisible = CreateVisibilityProperty(isVisible, "IsLabelVisible");
        }
        #endregion

        #region Methods
        /// <summary>
        /// Must be called when the element is removed from a layout.
        /// </summary>
        public void Dispose()
        {
            // Only the three properties created by this instance are disposed. Value and
            // ReferenceAxis stay with the caller.
            _labelText.Dispose();
            _isVisible.Dispose();
            _isLabelVisible.Dispose();
        }

        /// <summary>
        /// Create a boolean <see cref="ValueProperty{T}"/> from a given value.
        /// </summary>
        /// <param name="isVisible">The value of the property.</param>
        /// <param name="propertyName">The property name.</param>
        /// <returns>The newly created <see cref="ValueProperty{T}"/>.</returns>
        private static ValueProperty<bool> CreateVisibilityProperty(bool isVisible, string propertyName)
        {
            // The value is made writable so that visibility can be toggled after construction.
            ObservableValue<bool> isVisibleValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null, nameof(CreateVisibilityProperty))
                .SetValue(isVisible)
                .SetReadOnly(false)
                .BuildResult(propertyName + "_Value");

            // The property wraps the observable value and routes logging through
            // DiagnosticSingleton.
            ValueProperty<bool> isVisibleProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, nameof(CreateVisibilityProperty))
                .SetSourceValue(isVisibleValue)
                .BuildResult(propertyName + "_Property");
            return isVisibleProperty;
        }

        /// <summary>
        /// Create a string <see cref="ValueProperty{T}"/> from a given value.
        /// </summary>
        /// <param name="labelText">The value of the property.</param>
        /// <returns>The newly created <see cref="ValueProperty{T}"/>.</returns>
        private static ValueProperty<string> CreateLabelTextProperty(string labelText)
        {
            // This observable value holds the label text, not a visibility flag.
            ObservableValue<string> isVisibleValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(null, nameof(CreateLabelTextProperty))
                .SetValue(labelText)
                .BuildResult("LabelText_Value");

            ValueProperty<string> labelProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, nameof(CreateLabelTextProperty))
                .SetSourceValue(isVisibleValue)
                .BuildResult("LabelText_Property");
            return labelProperty;
        }
        #endregion
    }
}
