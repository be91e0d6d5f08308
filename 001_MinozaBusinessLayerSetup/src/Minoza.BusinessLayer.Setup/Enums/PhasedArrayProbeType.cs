using System;

namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Ultrasonic Phased Array probe type
    /// </summary>
    public enum PhasedArrayProbeType
    {
        /// <summary>
        /// Custom Phased Array probe
        /// </summary>
        Custom = 0,

        /// <summary>
        /// Integrated wedge probe
        /// </summary>
        IntegratedWedge = 1,

        /// <summary>
        /// Angle beam probe with angle 1
        /// </summary>
        AngleBeam1 = 2,

        /// <summary>
        /// Angle beam probe with angle 2
        /// </summary>
        AngleBeam2 = 3,

        /// <summary>
        /// Contact probe
        /// </summary>
        Contact = 4,

        /// <summary>
        /// Immersion probe with angle 1
        /// </summary>
        Immersion1 = 5,

        /// <summary>
        /// Immersion probe with angle 2
        /// </summary>
        Immersion2 = 6,

        /// <summary>
        /// Immersion probe with angle 3
        /// </summary>
        Immersion3 = 7,

        /// <summary>
        /// Dual probe
        /// </summary>
        Dual = 8,
        
        /// <summary>
        /// Spot weld probe
        /// </summary>
        SpotWeld = 9
    }
}
