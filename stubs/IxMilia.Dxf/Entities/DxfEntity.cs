// Stand-in for IxMilia.Dxf, a DXF library not served here: a small working replacement for the entities DxfFileHelper reads.
namespace IxMilia.Dxf.Entities
{
    /// <summary>
    /// An entity of a drawing.
    /// </summary>
    public abstract class DxfEntity
    {
        /// <summary>The kind of entity.</summary>
        public abstract DxfEntityType EntityType { get; }

        /// <summary>Whether the entity is shown (group code 60 is 0 or absent).</summary>
        public bool IsVisible { get; set; } = true;
    }
}
