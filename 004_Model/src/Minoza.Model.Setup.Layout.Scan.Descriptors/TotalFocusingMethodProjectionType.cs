namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The projections of a total focusing method scrolling scan (saved form of the model's
    /// Layout.Scans.TotalFocusingMethodProjectionType).
    /// </summary>
    public enum TotalFocusingMethodProjectionType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Top.</summary>
        Top,

        /// <summary>Side.</summary>
        Side,

        /// <summary>End.</summary>
        End,

        /// <summary>Deepest.</summary>
        Deepest,

        /// <summary>Cross.</summary>
        Cross
    }
}
