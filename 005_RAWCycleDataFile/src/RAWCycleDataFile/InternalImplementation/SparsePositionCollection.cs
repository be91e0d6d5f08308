/*
 * Enumerates the positions a stream holds by walking a dense box of candidate positions and
 * skipping each one the stream does not contain. The box is either the stream's first-to-last
 * range or a caller's from-to range. The collection owns one forward and one reverse enumerator
 * and hands out these same objects instead of creating new ones. A direction therefore serves one
 * client at a time, and the next client can only start after the previous one has been disposed.
 */
using Minoza.DataComponent;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    /// <summary>
    /// if Dispose is called and another enumerator of the same type it is in use (i.e. [used concurrently]), that enumerator throws an exception at the next MoveNext call (i.e. [fail fast pattern]).  It works well with nested Foreach loop constructs.  For example:
    ///  
    /// using (SparsePositionCollection sparsePositions = ...)
    /// {
    ///     // iterate over patch (A)
    ///     foreach (Position A in sparsePositions)
    ///     {
    ///         // iterate over remaining patch (B) concurrently
    ///         foreach (Position B in sparsePositions)
    ///         {
    ///             // if Dispose called on enumerator (B), then B throws exception on next MoveNext 
    ///             if (collectionB.IndexOfColumn > 0)  break; // initiates exception 
    ///         }
    ///     }
    /// } // Calls Dispose which cleans up resources
    /// 
    /// This behavior has potential issues and would maintain the same behavior if implemented other ways.
    /// </summary>
    internal class SparsePositionCollection : IBidirectionalPositionCollection
    {
        /// <summary>
        /// The dense box of candidate positions. It may include positions missing from the stream,
        /// which the enumerators skip.
        /// </summary>
        private readonly SimplePositionCollection _allPositionsCollection;
        private readonly IStreamPositionsAccessor _stream;
        private readonly long _count;
        private readonly bool _collectionIsSubset;

        /// <summary>
        /// Points to either _forwardEnumerator or _reverseEnumerator, and is the one returned by
        /// GetEnumerator.
        /// </summary>
        private InternalPositionEnumerator _defaultEnumerator;
        private readonly InternalPositionEnumerator _forwardEnumerator;
        private readonly InternalPositionEnumerator _reverseEnumerator;

        public bool DefaultEnumeratorIsReversed
        {
            get { return  _defaultEnumerator == _reverseEnumerator; }
            // Swaps which shared enumerator GetEnumerator returns. It does not affect an
            // enumeration already in progress.
            set { if (value) Interlocked.Exchange(ref _defaultEnumerator, _reverseEnumerator); else Interlocked.Exchange(ref _defaultEnumerator, _forwardEnumerator);  }
        }

        public long LongCount()
        {
            return _count;
        }

        public int Count { get{ return (int)LongCount(); } }

        public bool CollectionIsSubset
        {
            get
            {
                return _collectionIsSubset;
            }
        }

        /// <summary>
        /// returns true if subset collection has gaps (i.e. can't enumerate Count items)  
        /// </summary>
        public bool CollectionContainsHoles
        {
            // For example, a box of 3 by 2 cells holding only 5 stored positions has a count of 5
            // against a box count of 6, so it has holes.
            get { return !(_count == _allPositionsCollection.Count); }
        }

        /// <summary>
        /// Create complete domain
        /// </summary>
        /// <param name="axisEnumerationOrder">Specfies order in which domain uniqueIndex calculated. If null, the Index[0] is the least significant</param>
        public SparsePositionCollection(IStreamPositionsAccessor stream, int[] axisEnumerationOrder = null)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _stream = stream;
            // The count comes from the stream, not from the box, which can be larger when
            // positions are missing.
            _count = _stream.PositionCountInFile;
            if (_count == 0)
            {
                _allPositionsCollection = new SimplePositionCollection(_stream.Dimension());
            }
            else
            {
                // The box runs from the stream's first to its last position, so every stored
                // position falls inside it.
                _allPositionsCollection = new SimplePositionCollection(_stream.GetFirstPosition(), _stream.GetLastPosition(), axisEnumerationOrder);
            }
            _collectionIsSubset = false;

            _forwardEnumerator = new SparseEnumerator(SparseEnumerator.EnumeratorType.ForwardEnumerator, _stream, _allPositionsCollection);
            _reverseEnumerator = new SparseEnumerator(SparseEnumerator.EnumeratorType.ReverseEnumerator, _stream, _allPositionsCollection);
            _defaultEnumerator = _forwardEnumerator;
        }

        /// <param name="axisEnumerationOrder">Specfies order in which domain uniqueIndex calculated. If null, the Index[0] is the least significant</param>
        public SparsePositionCollection(IStreamPositionsAccessor stream, Position from, Position to, int[] axisEnumerationOrder = null)
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }

            _stream = stream;

            // As in the other constructor, an empty stream skips all bound checks and yields an
            // empty box of the stream's dimension.
            long patchFileNumberOfGood = _stream.PositionCountInFile;
            if (patchFileNumberOfGood == 0)
            {
                _count = 0;
                _allPositionsCollection = new SimplePositionCollection(_stream.Dimension());
            }
            else
            {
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
                    throw new ArgumentException("Position from and to must be have dimension quantity");
                }
                if (from.Dimension != stream.Dimension())
                {
                    throw new ArgumentException(String.Format("Positions dimension should be {0}", stream.Dimension()));
                }
                _allPositionsCollection = new SimplePositionCollection(from, to, axisEnumerationOrder);

                // Counting asks the stream once for every cell of the box, so the cost grows with
                // the box size, not with the number of stored positions.
                _count = CalculateCountInSubset(_stream, _allPositionsCollection);
            }
            _collectionIsSubset = true;

            _forwardEnumerator = new SparseEnumerator(SparseEnumerator.EnumeratorType.ForwardEnumerator, _stream, _allPositionsCollection);
            _reverseEnumerator = new SparseEnumerator(SparseEnumerator.EnumeratorType.ReverseEnumerator, _stream, _allPositionsCollection);
            _defaultEnumerator = _forwardEnumerator;
        }

        public PositionDimension Dimension
        {
            get { return _allPositionsCollection.Dimension; }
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
            if (_collectionIsSubset && !_allPositionsCollection.Contains(position))
            {
                return false;
            }
            return _stream.StreamContainsPosition(position);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<Position> GetEnumerator()
        {
            // Throws NotSupportedException if this enumerator is already in use. The enumeration
            // must be disposed, for example by the end of a foreach, before the next GetEnumerator
            // call for the same direction. Forward and reverse are separate objects, so one of
            // each can be active at once.
            _defaultEnumerator.IncrementReferenceCount();
            return _defaultEnumerator;
        }

        public IEnumerator<Position> GetForwardEnumerator()
        {
            _forwardEnumerator.IncrementReferenceCount();
            return _forwardEnumerator;
        }

        public IEnumerator<Position> GetReverseEnumerator()
        {
            _reverseEnumerator.IncrementReferenceCount();
            return _reverseEnumerator;
        }

        private sealed class SparseEnumerator : InternalPositionEnumerator
        {
            internal enum EnumeratorType
            {
                ForwardEnumerator,
                ReverseEnumerator
            }
            private readonly EnumeratorType _enumeratorType;
            private readonly IBidirectionalPositionCollection _allPositionsCollection;
            private readonly IStreamPositionsAccessor _stream;

            private IEnumerator<Position> _enumerator;
            private Position _current;

            object IEnumerator.Current
            {
                get { return _current; }
            }

            public Position Current
            {
                get
                {
                    return _current;
                }
            }

            internal SparseEnumerator(EnumeratorType enumeratorType, IStreamPositionsAccessor stream, IBidirectionalPositionCollection collection)
            {
                _enumeratorType = enumeratorType;
                _allPositionsCollection = collection;
                _stream = stream;
            }

            public void Dispose()
            {
                DecrementReferenceCount();
            }

            public bool MoveNext()
            {
                // Requires an inner enumerator acquired through IncrementReferenceCount. Box
                // positions the stream lacks are skipped until a stored one is found or the box is
                // exhausted.
                bool status = _enumerator.MoveNext();
                while (status)
                {
                    _current = _enumerator.Current;
                    if (_stream.StreamContainsPosition(_current))
                    {
                        break;
                    }
                    status = _enumerator.MoveNext();
                };

                if (!status)
                {
                    // After the end, Current is null rather than the last stored position.
                    _current = null;
                }
                return status;
            }

            public void Reset()
            {
                _current = null;
                if (_enumerator != null)
                {
                    _enumerator.Reset();
                }
            }

            public bool IsInUse()
            {
                return _enumerator != null;
            }

            /// <exception cref="System.NotSupportedException">SimplePositionCollection enumerator supports only one client at a time.  Dispose previously used enumerator before calling again</exception>
            public void IncrementReferenceCount()
            {
                // Only one inner enumerator may exist at a time. A second acquisition before
                // DecrementReferenceCount throws NotSupportedException.
                if (IsInUse())
                {
                    throw new NotSupportedException("SimplePositionCollection enumerator supports only one client at a time.  Dispose previously used enumerator before calling again");
                }
                if (_enumerator == null)
                {
                    if (_enumeratorType == EnumeratorType.ForwardEnumerator)
                    {
                        _enumerator = _allPositionsCollection.GetForwardEnumerator();
                    }
                    else
                    {
                        _enumerator = _allPositionsCollection.GetReverseEnumerator();
                    }
                }
            }

            public void DecrementReferenceCount()
            {
                // Releases the inner enumerator, so the next IncrementReferenceCount takes a fresh
                // one from the box. Calling it again has no further effect.
                if (_enumerator != null)
                {
                    _enumerator.Dispose();
                }
                _enumerator = null;
            }
        }

        private static long CalculateCountInSubset(IStreamPositionsAccessor stream, SimplePositionCollection allPositionsCollection)
        {
            long countInSubset = 0;
            foreach (Position item in allPositionsCollection)
            {

                // Example: a box of 3 cells where the stream holds two of them gives a count of 2.
                if (stream.StreamContainsPosition(item))
                {
                    countInSubset++;
                }
            }
            return countInSubset;
        }

        public void Dispose()
        {
            // _defaultEnumerator is the same object as one of the two already disposed, so its
            // second Dispose finds no inner enumerator and does nothing more.
            if (_reverseEnumerator != null)
            {
                _reverseEnumerator.Dispose();
            }
            if (_forwardEnumerator != null)
            {
                _forwardEnumerator.Dispose();
            }
            if (_defaultEnumerator != null)
            {
                _defaultEnumerator.Dispose();
            }
            _defaultEnumerator = null;
        }
    }
}
