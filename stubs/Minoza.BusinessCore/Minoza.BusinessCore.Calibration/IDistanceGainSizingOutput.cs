// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A distance gain sizing curve computed, to preview and accept.
    /// </summary>
    public interface IDistanceGainSizingOutput
    {
        /// <summary>
        /// The outcome of the computation.
        /// </summary>
        DistanceGainSizingStatus Status { get; }

        /// <summary>
        /// Whether the computation failed.
        /// </summary>
        bool HasError();

        /// <summary>
        /// Shows the curve without keeping it.
        /// </summary>
        void Preview();

        /// <summary>
        /// Keeps the curve: the group becomes calibrated.
        /// </summary>
        void Accept();
    }
}
