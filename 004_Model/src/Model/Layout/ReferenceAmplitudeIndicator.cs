/*
 * Models a horizontal reference line tied to a given axis, with its label placed inside the plot.
 * The constructor stores the caller's axis and numeric value as given, and builds its own label
 * text and visibility properties from the shared builder pool. Dispose releases only those built
 * properties.
 */
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout
{
    internal sealed class ReferenceAmplitudeIndicator : ILineIndicator
    {
        private readonly ValueProperty<string> _labelText;
        private readonly ValueProperty<bool> _isVisible;
        private readonly ValueProperty<bool> _isLabelVisible;

        public IAxis ReferenceAxis { get; }
        public Orientation LineOrientation => Orientation.Horizontal;
        public LabelPosition LabelPosition => LabelPosition.Inside;
        /// <summary>
        /// Settable after construction and never disposed here, so the numeric property stays owned
        /// by whoever supplies it.
        /// </summary>
        public INumericProperty<double> Value { get; set; }
        public IValueProperty<string> LabelText => _labelText;
        public IValueProperty<bool> IsVisible => _isVisible;
        public IValueProperty<bool> IsLabelVisible => _isLabelVisible;

        public ReferenceAmplitudeIndicator(IAxis referenceAxis,
                                    INumericProperty<double> value,
                                    string labelText,
                                    bool isVisible)
        {
            ReferenceAxis = referenceAxis;
            Value = value;

            // Each property takes its own builder from the pool, is seeded with its initial value,
            // then built.
            _isVisible = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>()
                .SetValue(isVisible)
                .BuildResult();

            _isLabelVisible = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>()
                .SetValue(isVisible)
                .BuildResult();

            _labelText = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<string>()
                .SetValue(labelText)
                .BuildResult();
        }

        /// <summary>
        /// Leaves the axis and value alone, since the constructor only received them rather than
        /// building them.
        /// </summary>
        public void Dispose()
        {
            _labelText.Dispose();
            _isVisible.Dispose();
            _isLabelVisible.Dispose();
        }
    }
}
