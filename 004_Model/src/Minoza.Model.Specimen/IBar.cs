using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A solid round bar.
    /// </summary>
    public interface IBar
    {
        /// <summary>
        /// Gets the radius.
        /// </summary>
        INumericProperty<double> Radius { get; }

        /// <summary>
        /// Gets the diameter.
        /// </summary>
        INumericProperty<double> Diameter { get; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        INumericProperty<double> Length { get; }

        /// <summary>
        /// Gets the direction the probe scans the bar.
        /// </summary>
        IChoiceProperty<ScanOrientation> ScanOrientation { get; }
    }
}
