// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Hands the calibrations the envelope the acquisition gathered.
    /// </summary>
    public interface ICalibrationEnvelopeGrabber
    {
        /// <summary>
        /// A copy of the last envelope, one C-scan datum per context.
        /// </summary>
        ICScanDataCollectionByContext GrabEnvelope();

        /// <summary>
        /// A copy of the last second envelope (the distances of the echoes), one C-scan datum per context.
        /// </summary>
        ICScanDataCollectionByContext GrabSecondEnvelope();
    }
}
