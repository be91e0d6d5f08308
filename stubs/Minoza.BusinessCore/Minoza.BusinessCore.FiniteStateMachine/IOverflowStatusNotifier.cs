// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Pipeline;

namespace Minoza.BusinessCore.FiniteStateMachine
{
    /// <summary>
    /// Tells when the acquired data overflow the pipeline, and clears the overflow.
    /// </summary>
    public interface IOverflowStatusNotifier
    {
        /// <summary>Raised when the overflow status changes.</summary>
        event DataOverflowEventHandler OverflowStatusChanged;

        /// <summary>Clears the overflow status.</summary>
        void ClearOverflowStatus();
    }
}
