using System;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Identifies a zoom and pan state: the group and either the axis type or the palette type it zooms.
    /// </summary>
    public struct ZoomPanIdentifier : IEquatable<ZoomPanIdentifier>
    {
        private ZoomPanIdentifier(uint groupIdentifier, AxisType? axisType, PaletteType? paletteType)
        {
            GroupIdentifier = groupIdentifier;
            AxisType = axisType;
            PaletteType = paletteType;
        }

        /// <summary>
        /// Gets the identifier of the group.
        /// </summary>
        public uint GroupIdentifier { get; }

        /// <summary>
        /// Gets the axis type, when the state zooms an axis.
        /// </summary>
        public AxisType? AxisType { get; }

        /// <summary>
        /// Gets the palette type, when the state zooms a palette.
        /// </summary>
        public PaletteType? PaletteType { get; }

        /// <summary>
        /// Creates the identifier of the zoom and pan of an axis of a group.
        /// </summary>
        public static ZoomPanIdentifier Create(uint groupIdentifier, AxisType axisType)
        {
            return new ZoomPanIdentifier(groupIdentifier, axisType, null);
        }

        /// <summary>
        /// Creates the identifier of the zoom and pan of a palette of a group.
        /// </summary>
        public static ZoomPanIdentifier Create(uint groupIdentifier, PaletteType paletteType)
        {
            return new ZoomPanIdentifier(groupIdentifier, null, paletteType);
        }

        /// <summary>
        /// Throws when the identifier names neither an axis type nor a palette type (a default value).
        /// </summary>
        public void EnsureValid()
        {
            if (AxisType.HasValue == PaletteType.HasValue)
            {
                throw new InvalidOperationException("A zoom and pan identifier names either an axis type or a palette type.");
            }
        }

        /// <inheritdoc />
        public bool Equals(ZoomPanIdentifier other)
        {
            return GroupIdentifier == other.GroupIdentifier && Nullable.Equals(AxisType, other.AxisType) && Nullable.Equals(PaletteType, other.PaletteType);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is ZoomPanIdentifier other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = (int)GroupIdentifier;
                hash = (hash * 397) ^ (AxisType.HasValue ? (int)AxisType.Value + 1 : 0);
                hash = (hash * 397) ^ (PaletteType.HasValue ? (int)PaletteType.Value + 1 : 0);
                return hash;
            }
        }
    }
}
