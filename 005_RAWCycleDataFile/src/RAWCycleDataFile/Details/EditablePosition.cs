using Minoza.DataAbstraction.RAWCycleDataFile.Extension;
using Minoza.DataComponent;
using System;
using System.Collections.Generic;

namespace Minoza.DataAbstraction.RAWCycleDataFile
{
    /// <summary>
    /// This class is the editable implementation of CoordinateSystem.Position
    /// Makes easy to create and/or edit positions
    /// </summary>
    public class EditablePosition : Position
    {
        /// <summary>
        /// The index must be resized first because CopyFrom rejects positions whose index counts
        /// differ.
        /// </summary>
        public EditablePosition(Position position) : base(position.Unit)
        {
            ResizeIndex(position.Index.Count);
            CopyFrom(position);
        }

        public EditablePosition() : base(default)
        {
        }

        public EditablePosition(PositionUnitType unit) : base(unit)
        {
        }

        public EditablePosition(IReadOnlyCollection<long> indexes, PositionUnitType unit = default) : base(indexes, unit)
        {
        }

        public void ResizeIndex(int indexSize)
        {
            // New slots are filled with long.MaxValue. Every change to the index rebuilds the hash
            // so the instance stays valid as a dictionary or set key.
            _index.Resize(indexSize, long.MaxValue);
            _hashCode = BuildHashCode();
        }

        public void ClearIndex()
        {
            _index.Clear();
            _hashCode = BuildHashCode();
        }

        public void CopyFrom(Position other)
        {
            if (Unit != other.Unit)
            {
                throw new ArgumentException("Comparison of incompatible positions units");
            }
            if (_index.Count != other.Index.Count)
            {
                throw new ArgumentException("Incompatible positions dimensions");
            }

            for (int i = 0; i < _index.Count; i++)
            {
                _index[i] = other.Index[i];
            }
            // The hash is taken from the other position rather than rebuilt, because the index now
            // matches it element by element.
            _hashCode = other.GetHashCode();
        }

        public void CopyTo(EditablePosition destination)
        {
            destination.CopyFrom(this);
        }

        /// <summary>
        /// Copies exactly _index.Count values, with no unit or dimension check. A shorter array
        /// throws IndexOutOfRangeException and extra values are ignored.
        /// </summary>
        public void CopyFrom(long[] values)
        {
            for (int i = 0; i < _index.Count; i++)
            {
                _index[i] = values[i];
            }
            _hashCode = BuildHashCode();
        }

        /// <summary>
        /// Element-wise maximum. For example, this {2,5} with other {4,1} becomes {4,5} and returns
        /// true. An uninitialized (Dimension0) position adopts the other's index. The hash is
        /// rebuilt only when a value changed.
        /// </summary>
        public bool Max(IPosition other)
        {
            if (Unit != other.Unit)
            {
                throw new ArgumentException("Comparison of incompatible positions units");
            }
            if (other.Dimension == PositionDimension.Dimension0)
            {
                throw new ArgumentException("Other position not initialized");
            }
            if (this.Dimension == PositionDimension.Dimension0)
            {
                // A new list is created so later edits here never alter the other position's
                // index.
                _index = new List<long>(other.Index);
                _hashCode = other.GetHashCode();
                return true;
            }
            if (this.Dimension != other.Dimension)
            {
                throw new ArgumentException("Comparison of incompatible positions dimensions.  Descriptors has changed and Process.Initialise() was not called?");
            }
            bool changed = false;
            for (int i = 0; i < _index.Count; i++)
            {
                if (other.Index[i] > _index[i])
                {
                    changed = true;
                    _index[i] = other.Index[i];
                }
            }
            if (changed)
            {
                _hashCode = BuildHashCode();
            }
            return changed;
        }

        /// <summary>
        /// Element-wise minimum, mirroring Max. For example, this {2,5} with other {4,1} becomes
        /// {2,1} and returns true.
        /// </summary>
        public bool Min(IPosition other)
        {
            if (Unit != other.Unit)
            {
                throw new ArgumentException("Comparison of incompatible positions units");
            }
            if (other.Dimension == PositionDimension.Dimension0)
            {
                throw new ArgumentException("Other position not initialized");
            }
            if (this.Dimension == PositionDimension.Dimension0)
            {
                _index = new List<long>(other.Index);
                _hashCode = other.GetHashCode();
                return true;
            }
            if (this.Dimension != other.Dimension)
            {
                throw new ArgumentException("Comparison of incompatible positions dimensions.  Descriptors has changed and Process.Initialise() was not called?");
            }
            bool changed = false;
            for (int i = 0; i < _index.Count; i++)
            {
                if (other.Index[i] < _index[i])
                {
                    changed = true;
                    _index[i] = other.Index[i];
                }
            }
            if (changed)
            {
                _hashCode = BuildHashCode();
            }
            return changed;
        }

        /// <summary>
        /// This method is intended to be used by advanced user only, allowing them to update value in the index
        /// after calling this method, the IPosition.GetHashCode method will break, which will impact the proper
        /// behavior of this class instance if added to dictionary or sets.
        /// To get back a valid state after using this method, you have to call DangerousReleaseAccessToIndex()
        /// </summary>
        /// <returns>the ownership of the index list</returns>
        public List<long> DangerousGetAccessToIndex()
        {
            // The caller gets the live list, not a copy; the cached hash is stale until
            // DangerousReleaseAccessToIndex is called.
            return _index;
        }

        /// <summary>
        /// This method is intended to be used after having called DangerousGetAccessToIndex()
        /// this will re-compute a valid hash for this position instance, and will validate back the
        /// other methods of IPosition interface.
        /// </summary>
        public void DangerousReleaseAccessToIndex()
        {
            _hashCode = BuildHashCode();
        }
    }
}
