using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value;

namespace Minoza.Model.Tool
{
    class ObservableValueRestorer<T> : IStateRestorer
    {
        private readonly IObservableValue<T> _sourceValue;
        private bool _shouldRestore;
        private T _originalValue;

        /// <summary>
        /// Initializes a new instance of the <see cref="ObservableValueRestorer{T}"/> class.
        /// </summary>
        /// <param name="sourceValue">The observable value the state of which we want to save.</param>
        /// <remarks>Automatically backs up the current <see cref="IObservableValue{T}.Value">value</see> of
        /// the provided <paramref name="sourceValue"/>.</remarks>
        public ObservableValueRestorer(IObservableValue<T> sourceValue)
        {
            _sourceValue = sourceValue;

            // Read-only values are never backed up, so Restore does nothing for them.
            if (!_sourceValue.IsReadOnly)
            {
                Backup();
            }
        }

        public void Restore()
        {
            if (!_shouldRestore)
            {
                return;
            }
            // The saved value is written back even if the current value already equals it.
            _sourceValue.Value = _originalValue;
        }

        private void Backup()
        {
            _shouldRestore = true;
            _originalValue = _sourceValue.Value;
        }
    }
}
