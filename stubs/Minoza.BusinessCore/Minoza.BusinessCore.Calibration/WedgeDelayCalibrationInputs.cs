// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The inputs of a wedge delay calibration: the group, the echo measured and where it should be.
    /// </summary>
    public class WedgeDelayCalibrationInputs
    {
        private const double MillimetersPerMeter = 1000.0;

        /// <summary>
        /// Gets or sets the group calibrated.
        /// </summary>
        public IPhasedArrayConventionalContextGroup TargetContextGroup { get; set; }

        /// <summary>
        /// Gets or sets the contexts calibrated (null for all).
        /// </summary>
        public IEnumerable<uint> ContextIds { get; set; }

        /// <summary>
        /// Gets or sets the echo position envelope, one datum per context: the true depth of its echo, in metres.
        /// </summary>
        public ICScanDataCollectionByContext PositionEnvelope { get; set; }

        /// <summary>
        /// The echo time measured by <see cref="SetTarget"/>, in seconds, when no envelope is used.
        /// </summary>
        public double? MeasuredEchoTime { get; private set; }

        /// <summary>
        /// The half sound path the echo should be at, in millimetres.
        /// </summary>
        public double TargetHalfPathInMillimeters { get; private set; }

        /// <summary>
        /// Whether the target was given as a true depth rather than a half sound path.
        /// </summary>
        public bool IsTargetTrueDepth { get; private set; }

        /// <summary>
        /// Sets the target as a half sound path <paramref name="targetEcho"/> in <paramref name="unit"/>.
        /// </summary>
        public void SetTargetDistancesFromHalfPath(double targetEcho, UnitType unit)
        {
            TargetHalfPathInMillimeters = UnitUtils.Convert(targetEcho, unit, UnitType.Millimeter);
            IsTargetTrueDepth = false;
        }

        /// <summary>
        /// Sets the target as a true depth <paramref name="targetEcho"/> in <paramref name="unit"/>.
        /// </summary>
        public void SetTargetDistancesFromTrueDepth(double targetEcho, UnitType unit)
        {
            TargetHalfPathInMillimeters = UnitUtils.Convert(targetEcho, unit, UnitType.Millimeter);
            IsTargetTrueDepth = true;
        }

        /// <summary>
        /// Sets the echo time measured, in seconds, and the full sound path it should be at, in metres (there and back).
        /// </summary>
        public void SetTarget(double measuredEchoTime, double targetEcho)
        {
            MeasuredEchoTime = measuredEchoTime;
            TargetHalfPathInMillimeters = targetEcho / 2.0 * MillimetersPerMeter;
            IsTargetTrueDepth = false;
        }
    }
}
