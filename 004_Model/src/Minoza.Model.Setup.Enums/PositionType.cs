namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The kinds of group positions (saved form of the model's Position.PositionType).
    /// </summary>
    public enum PositionType
    {
        /// <summary>None.</summary>
        None,

        /// <summary>Same as <see cref="None"/> (the reference positions, as the default group setup names them).</summary>
        OffsetValue = None,

        /// <summary>Gate0.</summary>
        Gate0,

        /// <summary>Same as <see cref="Gate0"/> (the measure positions, as the default group setup names them).</summary>
        Current = Gate0,

        /// <summary>Gate1.</summary>
        Gate1,

        /// <summary>Same as <see cref="Gate1"/> (the data positions, as the default group setup names them).</summary>
        OffsetZero = Gate1
    }
}
