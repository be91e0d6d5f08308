using System.Collections.Generic;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// A line of colored points (palette indices) between two points of a scan.
    /// </summary>
    public interface ITwoDimensionalLineWithPalette
    {
        /// <summary>
        /// Gets the identifier of the line.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the number of points.
        /// </summary>
        int PointCount { get; }

        /// <summary>
        /// Gets the horizontal value where the line starts.
        /// </summary>
        float AbsoluteStartX { get; }

        /// <summary>
        /// Gets the horizontal value where the line ends.
        /// </summary>
        float AbsoluteEndX { get; }

        /// <summary>
        /// Gets the vertical value where the line starts.
        /// </summary>
        float AbsoluteStartY { get; }

        /// <summary>
        /// Gets the vertical value where the line ends.
        /// </summary>
        float AbsoluteEndY { get; }

        /// <summary>
        /// Gets the palette index of each point.
        /// </summary>
        IReadOnlyList<int> PaletteIndices { get; }

        /// <summary>
        /// Gets the amplitude of a point.
        /// </summary>
        /// <param name="index">The index of the point.</param>
        /// <returns>The amplitude.</returns>
        float AmplitudeAt(int index);
    }
}
