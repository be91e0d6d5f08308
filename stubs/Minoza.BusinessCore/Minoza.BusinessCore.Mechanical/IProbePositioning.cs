// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// Where a probe sits on the part: its offsets from the part origin and its skew.
    /// </summary>
    public interface IProbePositioning
    {
        /// <summary>
        /// The skew angle, in degrees.
        /// </summary>
        IBoundedValue<double> Skew { get; }

        /// <summary>
        /// The offset along the scan axis, in millimetres.
        /// </summary>
        IBoundedValue<double> ScanOffset { get; }

        /// <summary>
        /// The offset along the index axis, in millimetres.
        /// </summary>
        IBoundedValue<double> IndexOffset { get; }

        /// <summary>
        /// Notifies the offsets and skew again, so that what shows the probe position reads it anew.
        /// </summary>
        void Update();
    }
}
