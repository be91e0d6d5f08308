namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The events a gate measures (saved form of the model's UltrasoundTechnology.Gate.GateEventType).
    /// </summary>
    public enum GateEventType
    {
        /// <summary>Crossing.</summary>
        Crossing,

        /// <summary>Flank.</summary>
        Flank,

        /// <summary>Between two echoes, from peak to peak; read back as Flank.</summary>
        EchoEcho = Flank
    }
}
