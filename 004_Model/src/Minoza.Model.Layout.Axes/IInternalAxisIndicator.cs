using System;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// An axis indicator that its owner disposes.
    /// </summary>
    internal interface IInternalAxisIndicator : IAxisIndicator, IDisposable
    {
    }
}
