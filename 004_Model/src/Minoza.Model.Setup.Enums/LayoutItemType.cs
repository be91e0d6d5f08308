namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The kinds of layout nodes (saved form of the model's Layout.NodeType).
    /// </summary>
    public enum LayoutItemType
    {
        /// <summary>Scan.</summary>
        Scan,

        /// <summary>Ruler.</summary>
        Ruler
    }
}
