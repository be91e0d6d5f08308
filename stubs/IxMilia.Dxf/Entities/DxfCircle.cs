// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A circle.
    /// </summary>
    public class DxfCircle : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.Circle;

        /// <summary>The centre.</summary>
        public DxfPoint Center { get; set; }

        /// <summary>The radius.</summary>
        public double Radius { get; set; }
    }
}
