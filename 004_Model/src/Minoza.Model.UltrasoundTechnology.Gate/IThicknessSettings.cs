using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The thickness settings of a group: the thickness source and its limits.
    /// </summary>
    public interface IThicknessSettings
    {
        /// <summary>
        /// Gets the thickness maximum.
        /// </summary>
        INumericProperty<double> ThicknessMaximum { get; }

        /// <summary>
        /// Gets the thickness minimum.
        /// </summary>
        INumericProperty<double> ThicknessMinimum { get; }
    }
}
