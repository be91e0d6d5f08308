namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The gate identifiers as the values of <see cref="IGate.ID"/>.
    /// </summary>
    internal static class GateIds
    {
        /// <summary>
        /// The identifier of the calibrations' gate I (<see cref="GateID.I"/>): gate A, the gate they measure the echo in.
        /// </summary>
        public const uint GateI = (uint)GateID.I;
    }
}
