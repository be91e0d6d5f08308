namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The colors of the A-scan grid (saved form of the model's Display.Colors.AscanGridColorType).
    /// </summary>
    public enum AscanGridColorType
    {
        /// <summary>White.</summary>
        White,

        /// <summary>Blue.</summary>
        Blue,

        /// <summary>Green.</summary>
        Green,

        /// <summary>Red.</summary>
        Red,

        /// <summary>Yellow.</summary>
        Yellow
    }
}
