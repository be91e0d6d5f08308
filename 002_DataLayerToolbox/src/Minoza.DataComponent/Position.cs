using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A position in a RAW cycle file: one coordinate per axis. Equal positions have equal units and coordinates.
    /// </summary>
    public class Position : IPosition, IEquatable<Position>
    {
        /// <summary>The coordinates.</summary>
        protected List<long> _index;

        /// <summary>Hash of the coordinates, kept up to date by whoever changes them.</summary>
        protected int _hashCode;

        /// <summary>A position of the given coordinates, in cell indexes.</summary>
        [OverloadResolutionPriority(1)]
        public Position(params long[] index) : this(index, PositionUnitType.Index)
        {
        }

        /// <summary>A position without coordinates.</summary>
        public Position(PositionUnitType unit) : this(null, unit)
        {
        }

        /// <summary>A position on one axis.</summary>
        public Position(long index0, PositionUnitType unit) : this(new[] { index0 }, unit)
        {
        }

        /// <summary>A position on two axes.</summary>
        public Position(long index0, long index1, PositionUnitType unit) : this(new[] { index0, index1 }, unit)
        {
        }

        /// <summary>A position of the given coordinates.</summary>
        public Position(IReadOnlyCollection<long> index, PositionUnitType unit)
        {
            _index = index == null ? new List<long>() : new List<long>(index);
            Unit = unit;
            _hashCode = BuildHashCode();
        }

        public PositionUnitType Unit { get; }

        public IReadOnlyList<long> Index => _index;

        public PositionDimension Dimension => (PositionDimension)_index.Count;

        public bool IsValid => _index.Count > 0;

        /// <summary>A copy of the position.</summary>
        public Position Clone()
        {
            return new Position(_index, Unit);
        }

        IPosition IPosition.Clone()
        {
            return Clone();
        }

        /// <summary>Computes the hash of the current coordinates.</summary>
        protected int BuildHashCode()
        {
            unchecked
            {
                int hash = (int)Unit;
                foreach (var value in _index)
                {
                    hash = hash * 397 ^ value.GetHashCode();
                }
                return hash;
            }
        }

        public override int GetHashCode()
        {
            return _hashCode;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as Position);
        }

        public bool Equals(Position other)
        {
            return other != null && Unit == other.Unit && _index.SequenceEqual(other._index);
        }

        public override string ToString()
        {
            return "(" + string.Join(", ", _index) + ")";
        }
    }
}
