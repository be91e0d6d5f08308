/*
 * Picks which depth axis of an A-scan to use according to its ultrasound position correction
 * level.
 */
using BaseUtil.Net.Data;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Extensions
{
    internal static class BusinessAScanDataExtension
    {
        public static IReadOnlyAxis GetAxisFromCorrectionLevel(this IAScan ascan)
        {
            // Each correction level maps to exactly one axis, and any level not listed here throws
            // ArgumentException.
            switch (ascan.CorrectionLevel)
            {
                case UltrasoundPositionCorrectionLevel.SoundPath:
                    return ascan.VolumeDepthAxis;
                case UltrasoundPositionCorrectionLevel.Angle:
                    return ascan.AngleCorrectedDepthAxis;
                case UltrasoundPositionCorrectionLevel.HalfPath:
                    return ascan.HalfPathDistanceAxis;
                default:
                    throw new System.ArgumentException("Unknown correction level.");
            }
        }
    }
}
