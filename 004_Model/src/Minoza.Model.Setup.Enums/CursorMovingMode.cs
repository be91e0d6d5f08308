namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// How the cursors move (saved form of the model's Data.CursorMovingMode).
    /// </summary>
    public enum CursorMovingMode
    {
        /// <summary>Jump.</summary>
        Jump,

        /// <summary>Step.</summary>
        Step,

        /// <summary>Measure.</summary>
        Measure,

        /// <summary>Reference.</summary>
        Reference,

        /// <summary>Difference Moves Source.</summary>
        DifferenceMovesSource,

        /// <summary>Difference Moves Indication.</summary>
        DifferenceMovesIndication
    }
}
