namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The kinds of group positions (saved form of the model's Position.PositionType).
    /// </summary>
    public enum PositionType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Gate0.</summary>
        Gate0,

        /// <summary>Gate1.</summary>
        Gate1,

        /// <summary>Current.</summary>
        Current,

        /// <summary>Offset Value.</summary>
        OffsetValue,

        /// <summary>Offset Zero.</summary>
        OffsetZero
    }
}
