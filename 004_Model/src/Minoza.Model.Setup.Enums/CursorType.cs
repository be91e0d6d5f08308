namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The kinds of cursors of a layout axis (saved form of the model's Data.CursorUsage).
    /// </summary>
    public enum CursorType
    {
        /// <summary>Index.</summary>
        Index,

        /// <summary>Selection.</summary>
        Selection,

        /// <summary>Selector.</summary>
        Selector,

        /// <summary>Layout.</summary>
        Layout,

        /// <summary>Gate.</summary>
        Gate,

        /// <summary>AScan.</summary>
        AScan
    }
}
