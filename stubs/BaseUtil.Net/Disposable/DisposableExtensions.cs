// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Disposable
{
    /// <summary>
    /// Extensions putting disposables into a <see cref="DisposableComposite"/>.
    /// </summary>
    public static class DisposableExtensions
    {
        /// <summary>
        /// Adds <paramref name="disposable"/> to <paramref name="composite"/> and returns it.
        /// </summary>
        public static T AddTo<T>(this T disposable, DisposableComposite composite) where T : IDisposable
        {
            composite.Add(disposable);
            return disposable;
        }
    }
}
