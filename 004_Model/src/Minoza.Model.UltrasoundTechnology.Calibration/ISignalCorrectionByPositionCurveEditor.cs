using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// An editor of a curve that corrects the signal by position (TCG): its points, added from the echoes grabbed in the gate A.
    /// </summary>
    public interface ISignalCorrectionByPositionCurveEditor
    {
        /// <summary>
        /// Gets the points of the curve of the beam selected.
        /// </summary>
        ISignalCorrectionByPositionCurve CurveData { get; }

        /// <summary>
        /// Gets the layout the calibration shows.
        /// </summary>
        ILayout LayoutDisplayed { get; }

        /// <summary>
        /// Gets the selector of the first beam the curve is edited on.
        /// </summary>
        IContextSelector FirstContext { get; }

        /// <summary>
        /// Gets the start of the gate A.
        /// </summary>
        INumericProperty<double> GateAStart { get; }

        /// <summary>
        /// Gets the width of the gate A.
        /// </summary>
        INumericProperty<double> GateAWidth { get; }

        /// <summary>
        /// Gets whether the time corrected gain of the group is calibrated.
        /// </summary>
        IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Adds a point on each beam from the echo envelope grabbed in the gate A, and tries the curves out.
        /// </summary>
        /// <param name="isPointsAdded">Whether points were added.</param>
        /// <returns>The outcome.</returns>
        SignalCorrectionByPositionAddPointResult TryAddPointUsingEnvelope(out bool isPointsAdded);

        /// <summary>
        /// Clears the echo envelopes grabbed so far.
        /// </summary>
        void ClearEnvelope();

        /// <summary>
        /// Keeps the curves.
        /// </summary>
        void AcceptCalibration();
    }
}
