using System;

namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Sizing Type
    /// </summary>
    public enum SizingType
    {
        /// <summary>
        /// No sizing
        /// </summary>
        None,

        /// <summary>
        /// (OMNI Scan technique)
        /// </summary>
        TimeCorrectedGain,

        /// <summary>
        /// OmniPC Scan technique
        /// </summary>
        DistanceGainSizing = 3,

        /// <summary>
        /// Advanced OmniPC technique
        /// </summary>
        DistanceAttenuationCorrection = 2
    }
}
