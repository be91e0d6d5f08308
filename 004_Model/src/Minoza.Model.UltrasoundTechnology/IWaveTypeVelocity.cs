using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The sound velocity of a wave type.
    /// </summary>
    public interface IWaveTypeVelocity
    {
        /// <summary>
        /// Gets the total velocity.
        /// </summary>
        INumericProperty<double> TotalVelocity { get; }
    }
}
