// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// What a calibration computed, ready to be applied to its group.
    /// </summary>
    public interface ICalibrationResult
    {
        /// <summary>
        /// Whether the computation succeeded.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Applies the result to the contexts <paramref name="contextIds"/> (null for the contexts it was computed
        /// on), or to all the contexts of the group when <paramref name="applyToEverything"/> is set.
        /// </summary>
        void Apply(IEnumerable<uint> contextIds = null, bool applyToEverything = false);

        /// <summary>
        /// Brings back what <see cref="Apply"/> changed.
        /// </summary>
        void Cancel();
    }
}
