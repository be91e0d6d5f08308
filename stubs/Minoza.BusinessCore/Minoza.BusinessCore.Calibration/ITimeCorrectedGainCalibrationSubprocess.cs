// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Data;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A time corrected gain calibration under way: the gains and the curves being built.
    /// </summary>
    public interface ITimeCorrectedGainCalibrationSubprocess
    {
        /// <summary>
        /// The gain the curve adds, in decibels.
        /// </summary>
        IBoundedValue<double> TCGGain { get; }

        /// <summary>
        /// The gain under the curve, in decibels.
        /// </summary>
        IBoundedValue<double> BaseGain { get; }

        /// <summary>
        /// The curves as calibrated so far.
        /// </summary>
        IObservableValue<ITimeCorrectedGainCalibrationResult> CurrentResult { get; }

        /// <summary>
        /// Adds to the curves of <paramref name="contextIds"/> the points that bring the echoes of the envelopes to
        /// the reference amplitude; <paramref name="closestPointIndex"/> is the index of the point added.
        /// </summary>
        TimeCorrectedGainAddPointStatus AddPoint(ICScanDataCollectionByContext firstEnvelope, ICScanDataCollectionByContext secondEnvelope,
            out int closestPointIndex, IReadOnlyList<uint> contextIds, double synchronizedPositionOffset);

        /// <summary>
        /// Replaces the curves of the contexts of <paramref name="curves"/> (by context identifier) with copies of them.
        /// </summary>
        void SetCurves(Dictionary<uint, IReadOnlySizingCurve> curves);
    }
}
