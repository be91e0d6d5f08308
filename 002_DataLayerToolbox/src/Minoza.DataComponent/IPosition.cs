using System.Collections.Generic;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A position in a RAW cycle file: one coordinate per axis.
    /// </summary>
    public interface IPosition
    {
        /// <summary>Unit of the coordinates.</summary>
        PositionUnitType Unit { get; }

        /// <summary>The coordinates, scan axis first.</summary>
        IReadOnlyList<long> Index { get; }

        /// <summary>Number of coordinates.</summary>
        PositionDimension Dimension { get; }

        /// <summary>True when the position has coordinates.</summary>
        bool IsValid { get; }

        /// <summary>A copy of the position.</summary>
        IPosition Clone();
    }
}
