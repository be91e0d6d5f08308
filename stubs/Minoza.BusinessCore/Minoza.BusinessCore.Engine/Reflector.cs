// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A reflector of a <see cref="CalibrationBlock"/>: a radius (at the same sound path from every beam) or a hole at a depth
    /// (at the depth divided by the cosine of the refracted angle of each beam), echoing at an amplitude.
    /// </summary>
    public sealed class Reflector
    {
        /// <summary>
        /// Creates a reflector.
        /// </summary>
        /// <param name="distance">Its sound path, or its depth, in metres.</param>
        /// <param name="isDepth">Whether <paramref name="distance"/> is a depth.</param>
        /// <param name="amplitude">The amplitude of its echo at a gain of 0 dB, in percent of the full screen height.</param>
        public Reflector(double distance, bool isDepth, double amplitude)
        {
            Distance = distance;
            IsDepth = isDepth;
            Amplitude = amplitude;
        }

        /// <summary>Gets its sound path, or its depth, in metres.</summary>
        public double Distance { get; }

        /// <summary>Gets whether <see cref="Distance"/> is a depth.</summary>
        public bool IsDepth { get; }

        /// <summary>Gets the amplitude of its echo at a gain of 0 dB, in percent of the full screen height.</summary>
        public double Amplitude { get; }

        /// <summary>
        /// Gets the sound path from a beam of a refracted angle.
        /// </summary>
        /// <param name="refractedAngle">The refracted angle, in radians.</param>
        /// <returns>The sound path, in metres.</returns>
        public double GetSoundPath(double refractedAngle)
        {
            return IsDepth ? Distance / Math.Max(0.05, Math.Cos(refractedAngle)) : Distance;
        }
    }
}
