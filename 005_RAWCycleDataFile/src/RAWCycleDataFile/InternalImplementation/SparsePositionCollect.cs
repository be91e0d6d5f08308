/*
 * Lists the positions a stream holds, in the stream's natural order, optionally keeping only those
 * inside a from-to box. All matching positions are copied into a list at construction, so
 * enumeration never goes back to the stream. Contains still asks the stream, after a cheap
 * rejection by the box.
 */
using Minoza.DataComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    /// <summary>
    /// Static algorithm to just return the unique positions required.
    /// Does not require a history so works well for the Series of raw Cycle Data
    /// </summary>
    internal class NaturalOrderSparsePositionCollection : IPositionCollection
    {
        // sub region(s) of complete position domain
        private PositionExtrema _subsetExtrema;
        private List<Position> _positions;
        private PositionDimension _dimension;
        private IStreamPositionsAccessor _stream;
        private long _count;

        public long LongCount()
        {
            return _count;
        }

        /// <summary>
        /// The long count is cast to int and wraps for counts above int.MaxValue.
        /// </summary>
        public int Count { get { return (int)LongCount(); } }

        public NaturalOrderSparsePositionCollection(IStreamPositionsAccessor stream)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            _positions = new List<Position>();
            _stream = stream;
            _dimension = stream.Dimension();
            // Without a box every stream position is kept, so no bounds are needed.
            _positions.AddRange(_stream.GetAllPositionsInNaturalOrder());
            _count = _positions.LongCount();
        }

        public NaturalOrderSparsePositionCollection(IStreamPositionsAccessor stream, Position from, Position to)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _positions = new List<Position>();
            _stream = stream;
            _dimension = stream.Dimension();

            // An empty stream returns before from and to are checked, so null bounds are accepted
            // in that case and the box stays null.
            long patchFileNumberOfGood = _stream.PositionCountInFile;
            if (patchFileNumberOfGood == 0)
            {
                _count = 0;
                return;
            }

            if (from == null)
            {
                throw new ArgumentNullException("Position from");
            }
            if (to == null)
            {
                throw new ArgumentNullException("Position to");
            }
            if (from.Dimension != to.Dimension)
            {
                throw new ArgumentException("Position \"from\" and \"to\" must be have dimension quantity");
            }
            if (from.Dimension != stream.Dimension())
            {
                throw new ArgumentException(String.Format("Positions dimension should be {0}", stream.Dimension()));
            }
            // load all positions in stream
            ICollection<Position> allPositionsInPatchInOrder = stream.GetAllPositionsInNaturalOrder();

            // identify matrix range for filter
            _subsetExtrema = new PositionExtrema(from, to);
            int countOfInterestAsManaged = _subsetExtrema.PositionsCount();

            // The filter is skipped only when the stream count equals the number of cells in the
            // box and every stored position lies inside it. For example, a box of 3 by 2 cells
            // over a stream holding exactly those 6 positions.
            if (patchFileNumberOfGood == countOfInterestAsManaged && allPositionsInPatchInOrder.All(x => _subsetExtrema.IsPositionInside(x)))
            {
                _count = patchFileNumberOfGood;
                _positions.AddRange(allPositionsInPatchInOrder);
            }
            else
            {
                // Otherwise only the positions inside the box are kept, still in the stream's
                // order, and the count is taken from the filtered list.
                _positions.AddRange(allPositionsInPatchInOrder.Where(x=>_subsetExtrema.IsPositionInside(x)));
                _count = _positions.LongCount();
            }
        }

        public PositionDimension Dimension
        {
            get { return _dimension; }
        }

        public bool Contains(Position position)
        {
            if (position == null)
            {
                throw new ArgumentNullException("position");
            }
            if (Count == 0)
            {
                return false;
            }
            // _subsetExtrema is null when no box was given or the stream was empty. In those cases
            // the stream alone decides.
            if (_subsetExtrema != null && !_subsetExtrema.IsPositionInside(position))
            {
                return false;
            }
            return _stream.StreamContainsPosition(position);
        }

        public IEnumerator<Position> GetEnumerator()
        {
            return _positions.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
