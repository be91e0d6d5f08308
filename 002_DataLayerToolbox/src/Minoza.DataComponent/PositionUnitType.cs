namespace Minoza.DataComponent
{
    /// <summary>
    /// Unit of the coordinates of a <see cref="Position"/>. The files name the same unit, cell indexes, in several ways.
    /// </summary>
    public enum PositionUnitType
    {
        /// <summary>Cell indexes.</summary>
        Index = 0,

        /// <summary>Cell indexes, positive.</summary>
        PositiveStats = Index,

        /// <summary>Cell indexes, combined into a unique id.</summary>
        Polymerization = Index
    }
}
