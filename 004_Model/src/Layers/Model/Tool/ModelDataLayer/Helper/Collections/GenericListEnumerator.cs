/*
 * Reusable enumerator over a read-only list. Initialize attaches or replaces the list and rewinds,
 * and MoveNext then walks indexes 0 through Count-1.
 */
using System.Collections;
using System.Collections.Generic;

namespace Minoza.Model.Tool
{
    internal sealed class GenericListEnumerator<T> : IEnumerator<T>
    {
        #region Private Members

        private bool IsEnumerating => _list != null && _index > -1;

        private IReadOnlyList<T> _list;
        private int _index;
        /// <summary>
        /// Captured at Reset, so items added to the list afterwards are not reached until the next
        /// Reset or Initialize.
        /// </summary>
        private int _count;

        #endregion

        #region IEnumerator<T> Support

        public T Current => _list[_index];
        object IEnumerator.Current => _list[_index];

        #endregion

        #region Public Methods

        /// <summary>
        ///     NB: Also used to Reinitialize!
        /// </summary>
        /// <param name="list"></param>
        public void Initialize(IReadOnlyList<T> list)
        {
            _list = list;
            Reset();
        }

        #endregion

        #region IDisposable Support

        /// <summary>
        /// Reset runs before the list is cleared because Reset reads the list's Count.
        /// </summary>
        public void Dispose()
        {
            Reset();
            _list = null;
        }

        #endregion

        #region IEnumerator Support

        public bool MoveNext()
        {
            // Because the index starts at -1, the first call lands on 0. With three items, the
            // calls return true, true, true, then false.
            _index++; //depends on use of index = -1!
            return _index < _count;
        }

        public void Reset()
        {
            _index = -1;
            _count = _list.Count;
        }

        #endregion
    }
}
