/*
 * Describes an axis indicator as a fixed color plus an observable numeric position that starts at
 * 0 and is limited to plus or minus one million. Disposing the indicator disposes that position
 * property.
 */
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Math;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Axes
{
    internal sealed class AxisIndicator : IInternalAxisIndicator
    {
        private const float MinPosition = -1000000;
        private const float MaxPosition = 1000000;

        public Color Color { get; }
        public INumericProperty<double> Position => _position;

        private readonly NumericProperty<double> _position;

        public AxisIndicator(Color color)
        {
            Color = color;
            _position = PropertiesUtils.CreateNumericProperty(0.0d, MinPosition, MaxPosition);
        }

        public void Dispose()
        {
            _position.Dispose();
        }
    }
}
