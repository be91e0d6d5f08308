// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A distance amplitude correction calibration from the acquired envelope.
    /// </summary>
    public interface IDacCalibration
    {
        /// <summary>
        /// Gets the points taken so far: the time of the echo (milliseconds of full path, as the sizing readings read the curves) and
        /// its amplitude as a ratio of the reference amplitude.
        /// </summary>
        IReadOnlyList<IReadOnlySizingPoint> Points { get; }

        /// <summary>
        /// Takes a point from the echo the envelopes grabbed.
        /// </summary>
        /// <returns>True when an echo was detected.</returns>
        bool AddPoint();

        /// <summary>
        /// Gives the curve of the points to the contexts of the group.
        /// </summary>
        void Accept();
    }
}
