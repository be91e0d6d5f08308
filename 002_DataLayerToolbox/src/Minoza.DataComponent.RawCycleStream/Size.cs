using System.Linq;

namespace Minoza.DataComponent.RawCycleStream
{
    /// <summary>
    /// Size of the patch of a RAW file: cells on the scan axis, and on the index axis for a 2-D patch.
    /// </summary>
    public class Size
    {
        private readonly long[] _cells;

        /// <summary>A patch of no dimension.</summary>
        public static readonly Size Invalid = new Size();

        private Size(params long[] cells)
        {
            _cells = cells;
        }

        /// <summary>A 1-D patch of <paramref name="scanCells"/> cells.</summary>
        public Size(long scanCells) : this(new[] { scanCells })
        {
        }

        /// <summary>A 2-D patch of <paramref name="scanCells"/> by <paramref name="indexCells"/> cells.</summary>
        public Size(long scanCells, long indexCells) : this(new[] { scanCells, indexCells })
        {
        }

        /// <summary>Cells on axis <paramref name="axis"/>.</summary>
        public long this[int axis] => _cells[axis];

        /// <summary>Number of axes.</summary>
        public PositionDimension Dimension => (PositionDimension)_cells.Length;

        /// <summary>Cells in the patch.</summary>
        public long TotalCount()
        {
            return _cells.Length == 0 ? 0 : _cells.Aggregate(1L, (total, cells) => total * cells);
        }

        /// <summary>True when the patch holds no cell.</summary>
        public bool IsEmpty()
        {
            return TotalCount() <= 0;
        }

        public override string ToString()
        {
            return string.Join(" x ", _cells);
        }
    }
}
