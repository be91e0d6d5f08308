using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The gates from which C-scans are made, by key.
    /// </summary>
    public interface ICScanGateCollection<TKey> : IObservableReadOnlyGateCollection<TKey>
    {
        /// <summary>
        /// Gets the selector.
        /// </summary>
        IChoiceProperty<IGate> Selector { get; }

        /// <summary>
        /// Selects the gate of a key.
        /// </summary>
        void SetSelection(TKey key);
    }
}
