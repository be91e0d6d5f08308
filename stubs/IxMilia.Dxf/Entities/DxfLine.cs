// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// A straight line from <see cref="P1"/> to <see cref="P2"/>.
    /// </summary>
    public class DxfLine : DxfEntity
    {
        /// <inheritdoc/>
        public override DxfEntityType EntityType => DxfEntityType.Line;

        /// <summary>The start point.</summary>
        public DxfPoint P1 { get; set; }

        /// <summary>The end point.</summary>
        public DxfPoint P2 { get; set; }
    }
}
