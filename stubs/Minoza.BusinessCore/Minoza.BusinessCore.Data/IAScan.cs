// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Data;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The samples of one A-scan with their positions.
    /// </summary>
    public interface IAScan
    {
        /// <summary>Gets the number of samples.</summary>
        int PointCount { get; }

        /// <summary>Gets whether the A-scan holds no data.</summary>
        bool IsNoData { get; }

        /// <summary>Gets the correction applied to the positions.</summary>
        UltrasoundPositionCorrectionLevel CorrectionLevel { get; }

        /// <summary>Gets the refracted angle of the beam, in radians.</summary>
        double RefractedAngle { get; }

        /// <summary>Gets the amplitude axis.</summary>
        IReadOnlyAxis AmplitudeAxis { get; }

        /// <summary>Gets the sound path time axis.</summary>
        IReadOnlyAxis SoundPathTimeAxis { get; }

        /// <summary>Gets the half path distance axis.</summary>
        IReadOnlyAxis HalfPathDistanceAxis { get; }

        /// <summary>Gets the angle corrected depth axis.</summary>
        IReadOnlyAxis AngleCorrectedDepthAxis { get; }

        /// <summary>Gets the volume depth axis.</summary>
        IReadOnlyAxis VolumeDepthAxis { get; }

        /// <summary>Gets the legs of the sound path in the volume.</summary>
        IReadOnlyList<IAScanLeg> VolumetricLegs { get; }

        /// <summary>
        /// Gets the amplitude of a sample.
        /// </summary>
        /// <param name="index">The index of the sample.</param>
        /// <returns>The amplitude, on the amplitude axis.</returns>
        float AmplitudeAt(int index);

        /// <summary>
        /// Gets the positions of a sample.
        /// </summary>
        /// <param name="index">The index of the sample.</param>
        /// <returns>The positions.</returns>
        Positions PositionAt(int index);
    }
}
