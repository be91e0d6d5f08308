namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The gate identifiers as the values of <see cref="IGate.ID"/>.
    /// </summary>
    internal static class GateIds
    {
        /// <summary>
        /// The identifier of gate I.
        /// </summary>
        public const uint GateI = (uint)GateID.GateI;
    }
}
