using System.Windows;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A scan that draws data over a surface (B-scan, C-scan, S-scan, end view...).
    /// </summary>
    public interface ISurfaceScan : IScan
    {
        /// <summary>
        /// Gets how the scan compresses its data.
        /// </summary>
        ICompression Compression { get; }

        /// <summary>
        /// Gets the palette of the scan.
        /// </summary>
        IValueProperty<IPalette> Palette { get; }

        /// <summary>
        /// Gets the part of the scan axis shown.
        /// </summary>
        IScanDisplayOffset ScanDisplayOffset { get; }

        /// <summary>
        /// Gets whether the ruler of the palette is shown.
        /// </summary>
        bool ShowPaletteRuler { get; }

        /// <summary>
        /// Gets the number of positions of the scan axis.
        /// </summary>
        int ScanDataCount { get; }

        /// <summary>
        /// Makes the scan the selected one.
        /// </summary>
        void SelectScan();

        /// <summary>
        /// Moves the cursors of a usage to a point of the scan.
        /// </summary>
        /// <param name="usage">The usage of the cursors moved.</param>
        /// <param name="pointPosition">The point, in axis values.</param>
        void MoveAllCursorsAt(CursorUsage usage, Point pointPosition);

        /// <summary>
        /// Moves a two-dimensional cursor to a point of the scan.
        /// </summary>
        /// <param name="cursor">The cursor moved.</param>
        /// <param name="pointPosition">The point, in axis values.</param>
        void MoveCursorAt(ITwoDimensionalCursor cursor, Point pointPosition);
    }
}
