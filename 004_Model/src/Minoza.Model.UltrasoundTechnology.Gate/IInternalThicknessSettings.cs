using BaseUtil.Net.Value;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The thickness settings of a group, with what the model needs inside.
    /// </summary>
    internal interface IInternalThicknessSettings
    {
        /// <summary>
        /// Gets the maximum thickness value.
        /// </summary>
        IBoundedValue<double> MaximumThicknessValue { get; }

        /// <summary>
        /// Gets the minimum thickness value.
        /// </summary>
        IBoundedValue<double> MinimumThicknessValue { get; }
    }
}
