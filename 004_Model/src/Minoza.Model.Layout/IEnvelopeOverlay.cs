using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// The angular sector of an envelope drawn over a scan.
    /// </summary>
    public interface IEnvelopeOverlay
    {
        /// <summary>
        /// Gets the axis the overlay is drawn along.
        /// </summary>
        IAxis ReferenceAxis { get; }

        /// <summary>
        /// Gets whether the overlay is shown.
        /// </summary>
        IValueProperty<bool> IsVisible { get; }

        /// <summary>
        /// Gets the first angle of the envelope.
        /// </summary>
        double StartAngle { get; }

        /// <summary>
        /// Gets the last angle of the envelope.
        /// </summary>
        double EndAngle { get; }
    }
}
