using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The gates a scan draws, by key, and the selected one.
    /// </summary>
    /// <typeparam name="TKey">The key of a gate.</typeparam>
    public interface ILayoutGateCollection<TKey>
    {
        /// <summary>
        /// Gets the key of the selected gate.
        /// </summary>
        IChoiceProperty<TKey> Selected { get; }

        /// <summary>
        /// Gets the gates by key.
        /// </summary>
        IObservableDictionary<TKey, IValueProperty<IGate>> Gates { get; }
    }
}
