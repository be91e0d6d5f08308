// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections;
using System.Collections.Generic;

namespace BaseUtil.Net.Disposable
{
    /// <summary>
    /// Holds disposables and disposes them together. It stays usable after <see cref="Dispose"/>: disposing or
    /// clearing it disposes what it holds and empties it.
    /// </summary>
    public class DisposableComposite : IDisposable, ICollection<IDisposable>
    {
        private readonly List<IDisposable> _items = new List<IDisposable>();

        /// <summary>
        /// The number of disposables held.
        /// </summary>
        public int Count => _items.Count;

        /// <summary>
        /// Always false: disposables can be added and removed.
        /// </summary>
        public bool IsReadOnly => false;

        /// <summary>
        /// Holds <paramref name="item"/> (null is ignored).
        /// </summary>
        public void Add(IDisposable item)
        {
            if (item != null)
            {
                _items.Add(item);
            }
        }

        /// <summary>
        /// Disposes <paramref name="item"/> and stops holding it; false when it was not held.
        /// </summary>
        public bool Remove(IDisposable item)
        {
            if (item == null || !_items.Remove(item))
            {
                return false;
            }

            item.Dispose();
            return true;
        }

        /// <summary>
        /// Whether <paramref name="item"/> is held.
        /// </summary>
        public bool Contains(IDisposable item) => _items.Contains(item);

        /// <summary>
        /// Copies the disposables held into <paramref name="array"/> from <paramref name="arrayIndex"/>.
        /// </summary>
        public void CopyTo(IDisposable[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);

        /// <summary>
        /// Disposes what is held, in the order it was added, and empties the composite.
        /// </summary>
        public void Clear()
        {
            var items = _items.ToArray();
            _items.Clear();
            foreach (var item in items)
            {
                item.Dispose();
            }
        }

        /// <summary>
        /// Same as <see cref="Clear"/>.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        /// Enumerates the disposables held.
        /// </summary>
        public IEnumerator<IDisposable> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
