using Minoza.BusinessCore.Calibration;

namespace Minoza.Model
{
    /// <summary>
    /// A calibration, or a part of one, that can be left before it ends.
    /// </summary>
    public interface ILeavable
    {
        /// <summary>
        /// Raised once it has been left.
        /// </summary>
        event LeavedEventHandler Leaved;

        /// <summary>
        /// Leaves it, restoring what it changed.
        /// </summary>
        void Leave();
    }
}
