using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// A phased array (multi-element) wedge.
    /// </summary>
    public interface IMultiElementWedge
    {
        /// <summary>
        /// Gets the serial number.
        /// </summary>
        IValueProperty<string> SerialNumber { get; }

        /// <summary>
        /// Gets the angle.
        /// </summary>
        INumericProperty<double> Angle { get; }

        /// <summary>
        /// Gets the velocity in the wedge.
        /// </summary>
        INumericProperty<double> Velocity { get; }

        /// <summary>
        /// Gets the height.
        /// </summary>
        INumericProperty<double> Height { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        INumericProperty<double> Width { get; }

        /// <summary>
        /// Gets the length.
        /// </summary>
        INumericProperty<double> Length { get; }

        /// <summary>
        /// Gets the primary offset.
        /// </summary>
        INumericProperty<double> PrimaryOffset { get; }

        /// <summary>
        /// Gets the secondary offset.
        /// </summary>
        INumericProperty<double> SecondaryOffset { get; }

        /// <summary>
        /// Gets the tertiary offset.
        /// </summary>
        INumericProperty<double> TertiaryOffset { get; }
    }
}
