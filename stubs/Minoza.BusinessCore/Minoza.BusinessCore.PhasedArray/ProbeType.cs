// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Type of a phased array probe.
    /// </summary>
    public enum ProbeType
    {
        /// <summary>
        /// Contact probe.
        /// </summary>
        Contact,

        /// <summary>
        /// Wedge alone.
        /// </summary>
        Wedge,

        /// <summary>
        /// Dual wedge alone.
        /// </summary>
        DualWedge,

        /// <summary>
        /// Immersion probe.
        /// </summary>
        Immersion,

        /// <summary>
        /// Immersion probe with an integrated wedge.
        /// </summary>
        ImmersionIntegratedWedge,

        /// <summary>
        /// Immersion line probe.
        /// </summary>
        ImmersionLine,

        /// <summary>
        /// Dual linear probe.
        /// </summary>
        LinearDual,

        /// <summary>
        /// Dual linear phased array probe.
        /// </summary>
        DualLinearPhasedArray,

        /// <summary>
        /// Dual matrix probe.
        /// </summary>
        DualMatrix,

        /// <summary>
        /// Matrix probe.
        /// </summary>
        Matrix,

        /// <summary>
        /// Transmit-receive longitudinal probe.
        /// </summary>
        TRL,

        /// <summary>
        /// Tire structure probe.
        /// </summary>
        TireStructure,

        /// <summary>
        /// Second tire structure probe.
        /// </summary>
        TireStructure2,

        /// <summary>
        /// Zero degree probe.
        /// </summary>
        ZeroDegree
    }
}
