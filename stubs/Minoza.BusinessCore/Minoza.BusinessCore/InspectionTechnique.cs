// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The inspection technique of a conventional group.
    /// </summary>
    public enum InspectionTechnique
    {
        /// <summary>Pulse echo.</summary>
        PulseEcho,

        /// <summary>Time of flight diffraction.</summary>
        TOFD,

        /// <summary>The same as <see cref="TOFD"/>.</summary>
        Tofd = TOFD
    }
}
