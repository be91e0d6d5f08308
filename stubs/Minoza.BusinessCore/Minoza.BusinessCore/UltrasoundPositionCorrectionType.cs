// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How positions along the ultrasound axis are corrected in C-scan data.
    /// </summary>
    public enum UltrasoundPositionCorrectionType
    {
        /// <summary>No correction: time of flight.</summary>
        Time,

        /// <summary>Same as <see cref="Time"/> (the model's name).</summary>
        None = Time,

        /// <summary>Converted to distance with the velocity.</summary>
        Velocity,

        /// <summary>Same as <see cref="Velocity"/>: the total sound path (the model's name).</summary>
        Total = Velocity,

        /// <summary>Converted to distance with the velocity and the refracted angle.</summary>
        Incidence,

        /// <summary>Same as <see cref="Incidence"/>: the true depth (the model's name).</summary>
        Depth = Incidence,

        /// <summary>Corrected by beam, mixed in the group.</summary>
        Mixed,

        /// <summary>Projected on the surface.</summary>
        Surface,

        /// <summary>Same as <see cref="Surface"/>: projected with the beam skew (the model's name).</summary>
        BeamSkew = Surface,

        /// <summary>Where the beam insonifies the specimen.</summary>
        Isonified
    }
}
