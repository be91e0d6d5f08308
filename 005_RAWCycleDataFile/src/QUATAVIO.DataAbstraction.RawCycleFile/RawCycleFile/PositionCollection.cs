/*
 * Wraps a read-only list of positions as an IPositionCollection. Count, enumeration and Contains
 * go straight to the list, and the dimension is taken from the first position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.DataAbstraction.RawCycleFile
{
    /// <summary>
    /// "PositionCollection" class
    /// </summary>
    public class PositionCollection : DataComponent.IPositionCollection
    {
        private IReadOnlyList<DataComponent.Position> _positions;

        /// <summary>
        /// Keeps a reference to the given list, so the collection reflects that list's current
        /// contents.
        /// </summary>
        internal PositionCollection(IReadOnlyList<DataComponent.Position> positions)
        {
            _positions = positions;
        }

        public DataComponent.PositionDimension Dimension
        {
            get
            {
                // An empty list has no first element, so Unknown is returned. Otherwise the first
                // position is assumed to speak for all of them.
                if (_positions.Count == 0)
                {
                    return DataComponent.PositionDimension.Unknown;
                }

                return _positions.First().Dimension;
            }
        }

        public bool Contains(DataComponent.Position position)
        {
            // Linear search that uses Position's equality.
            return _positions.Contains(position);
        }

        #region [IReadOnlyCollection]

        public int Count => _positions.Count;

        public IEnumerator<DataComponent.Position> GetEnumerator()
        {
            return _positions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion [IReadOnlyCollection]
    }
}
