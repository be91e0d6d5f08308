namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The gates (saved form of the model's UltrasoundTechnology.Gate.GateID).
    /// </summary>
    public enum GateID
    {
        /// <summary>Gate I.</summary>
        GateI,

        /// <summary>Gate A.</summary>
        GateA,

        /// <summary>Gate B.</summary>
        GateB
    }
}
