using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout
{
    /// <summary>
    ///   Key for DisplayAxisLink
    /// </summary>
    internal sealed class DisplayAxisLinkKey
    {
        #region Construction

        /// <summary>
        /// Creates a new instance of the DisplayAxisLinkKey class
        /// </summary>
        public DisplayAxisLinkKey(ScanType? scanType = null, AxisType? axisType = null, PaletteType? paletteType = null, int? groupId = null)
        {
            ScanType = scanType;
            AxisType = axisType;
            PaletteType = paletteType;
            GroupId = groupId;
        }

        #endregion Construction

        #region Public properties

        /// <summary>
        /// Gets the scan type
        /// </summary>
        public ScanType? ScanType { get; }

        /// <summary>
        /// Gets the axis type
        /// </summary>
        public AxisType? AxisType { get; }

        /// <summary>
        /// Gets the palette type
        /// </summary>
        public PaletteType? PaletteType { get; }

        /// <summary>
        /// Gets the group ID
        /// </summary>
        public int? GroupId { get; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Checks whether the supplied key is linked with this one
        /// </summary>
        /// <param name="other"> Other key to check </param>
        /// <returns> True, if the keys are linked, correspondingly false </returns>
        public bool IsLinkedWith(DisplayAxisLinkKey other)
        {
            // All four parts must match. Two unset parts match each other, so a key built with
            // only some values links only with keys that leave the same parts unset.
            return ScanType == other.ScanType &&
                   AxisType == other.AxisType &&
                   PaletteType == other.PaletteType &&
                   GroupId == other.GroupId;
        }

        #endregion Public methods
    }
}
