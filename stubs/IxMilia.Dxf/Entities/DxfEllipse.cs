// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// An ellipse, or an elliptical arc from <see cref="StartParameter"/> to <see cref="EndParameter"/>.
    /// </summary>
    public class DxfEllipse : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.Ellipse;

        /// <summary>The centre.</summary>
        public DxfPoint Center { get; set; }

        /// <summary>The end of the major axis, relative to the centre.</summary>
        public DxfVector MajorAxis { get; set; }

        /// <summary>The length of the minor axis over that of the major axis.</summary>
        public double MinorAxisRatio { get; set; }

        /// <summary>The parameter (radians) where the ellipse starts.</summary>
        public double StartParameter { get; set; }

        /// <summary>The parameter (radians) where the ellipse ends.</summary>
        public double EndParameter { get; set; }
    }
}
