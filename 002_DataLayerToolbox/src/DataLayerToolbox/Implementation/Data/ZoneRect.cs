/*
 * Describes a rectangle over columns and points with half-open bounds. Counts are Last minus
 * First, a zero or negative span is empty, and rectangles that only touch at an edge do not
 * intersect. Normalize, OffsetColumn and Inflate change an instance in place, while equality and
 * hashing compare all four bounds by value.
 */
using System;
using System.Collections.Generic;
namespace Minoza.DataLayerToolbox.Data
{
    /// <summary>
    /// This type represents a rectangular subset 'MemoryZone' of a Memory
    /// </summary>
    public class ZoneRect :  IEquatable<ZoneRect>
    {
        public int FirstColumn { get; set; }
        public int LastColumn { get; set; } 
        public int FirstPoint { get; set; }
        public int LastPoint { get; set; }

        public int ColumnCount => LastColumn - FirstColumn;
        public int PointCount => LastPoint - FirstPoint;
        public ZoneRect(int left, int right, int top, int bottom)
        {
            FirstColumn = left;
            LastColumn = right;
            FirstPoint = top;
            LastPoint = bottom;
        }

        /// <summary>
        /// Intersection returns this one shared instance, so mutating that result changes Empty for
        /// every user.
        /// </summary>
        public static readonly ZoneRect Empty = new ZoneRect(0, 0, 0, 0);
        public bool IsEmpty => FirstColumn >= LastColumn || FirstPoint >= LastPoint;

        /// <summary>
        /// Swaps reversed bounds so First is not above Last, e.g. (5,2,0,3) becomes (2,5,0,3).
        /// </summary>
        public void Normalize()
        {
            if (LastColumn < FirstColumn)
            {
                var value = FirstColumn;
                FirstColumn = LastColumn;
                LastColumn = value;
            }

            if (LastPoint < FirstPoint)
            {
                var value = FirstPoint;
                FirstPoint = LastPoint;
                LastPoint = value;
            }
        }

        public bool IntersectsWith(ZoneRect rect)
        {
            if (IsEmpty || rect.IsEmpty)
            {
                return false;
            }

            return (rect.FirstColumn < LastColumn)
                   && (rect.LastColumn > FirstColumn)
                   && (rect.FirstPoint < LastPoint)
                   && (rect.LastPoint > FirstPoint);
        }

        /// <summary>
        /// The result's bounds are the inner edges of both rectangles, e.g. (0,10,0,10) and
        /// (5,15,2,8) give (5,10,2,8). Touching rectangles give a zero-width rect that IsEmpty
        /// reports as empty but that does not equal Empty.
        /// </summary>
        public ZoneRect Intersection(ZoneRect b)
        {
            int xLeft = Math.Max(FirstColumn, b.FirstColumn);
            int xRight = Math.Min(LastColumn, b.LastColumn);

            int yTop = Math.Max(FirstPoint, b.FirstPoint);
            int yBottom = Math.Min(LastPoint, b.LastPoint);

            if (xRight >= xLeft && yBottom >= yTop)
            {
                return new ZoneRect(xLeft, xRight, yTop, yBottom);
            }

            return Empty;
        }

        public void OffsetColumn(int offset)
        {
            FirstColumn += offset;
            LastColumn += offset;
        }
        /// <summary>
        /// Positive values move each side outward and negative values move it inward, e.g.
        /// (2,5,0,3) inflated by 1 on every side becomes (1,6,-1,4).
        /// </summary>
        public void Inflate(int left, int right, int top, int bottom)
        {
            FirstColumn -= left;
            LastColumn += right;
            FirstPoint -= top;
            LastPoint += bottom;
        }

        public override string ToString()
        {
            return $"({FirstColumn},{LastColumn},{FirstPoint},{LastPoint})";
        }
        //-------------------------- IEquatable --------------------------------
        public override bool Equals(object obj)
        {
            return Equals(obj as ZoneRect);
        }

        public bool Equals(ZoneRect other)
        {
            // The null test goes through operator != and the default comparer, which settles a
            // null argument without calling back into this method, so a null other yields false.
            return other != default(ZoneRect) &&
                   FirstColumn == other.FirstColumn &&
                   LastColumn == other.LastColumn &&
                   FirstPoint == other.FirstPoint &&
                   LastPoint == other.LastPoint
                   ;
        }

        /// <summary>
        /// All four bounds are settable, so changing a rect after it is stored in a hashed
        /// collection leaves it under a stale hash.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = -31235232;
            hashCode = hashCode * -1521134295 + FirstColumn.GetHashCode();
            hashCode = hashCode * -1521134295 + LastColumn.GetHashCode();
            hashCode = hashCode * -1521134295 + FirstPoint.GetHashCode();
            hashCode = hashCode * -1521134295 + LastPoint.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(ZoneRect left, ZoneRect right)
        {
            return EqualityComparer<ZoneRect>.Default.Equals(left, right);
        }

        public static bool operator !=(ZoneRect left, ZoneRect right)
        {
            return !(left == right);
        }
    }
}
