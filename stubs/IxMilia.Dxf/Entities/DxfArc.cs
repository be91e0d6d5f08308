// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// An arc of circle, counter-clockwise from <see cref="StartAngle"/> to <see cref="EndAngle"/>.
    /// </summary>
    public class DxfArc : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.Arc;

        /// <summary>The centre.</summary>
        public DxfPoint Center { get; set; }

        /// <summary>The radius.</summary>
        public double Radius { get; set; }

        /// <summary>The start angle, in degrees from the x axis.</summary>
        public double StartAngle { get; set; }

        /// <summary>The end angle, in degrees from the x axis.</summary>
        public double EndAngle { get; set; }
    }
}
