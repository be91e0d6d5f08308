// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// Data of the event raised when the patch was resized to fit the storage capacity.
    /// </summary>
    public sealed class PatchResizedEventArgs : EventArgs
    {
    }
}
