using System;
using System.Collections.Generic;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A sizing curve (DAC, TCG, DGS) drawn on an A-scan, as ratios of its axes.
    /// </summary>
    public interface ISizingCurve : IDisposable
    {
        /// <summary>
        /// Raised when the curve changes.
        /// </summary>
        event EventHandler Changed;

        /// <summary>
        /// Gets whether the curve is shown.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Gets whether the curve is extended to the ends of the A-scan.
        /// </summary>
        bool NeedToExtendCurve { get; }

        /// <summary>
        /// Gets the horizontal positions of the points as ratios of the ultrasound axis.
        /// </summary>
        IReadOnlyList<double> RatioOfXAxisValues { get; }

        /// <summary>
        /// Gets the vertical positions of the points as ratios of the amplitude axis.
        /// </summary>
        IReadOnlyList<double> RatioOfYAxisValues { get; }

        /// <summary>
        /// Gets the compliance curves drawn around the curve.
        /// </summary>
        ICompliance Compliance { get; }

        /// <summary>
        /// Gets whether the points are drawn.
        /// </summary>
        bool DisplayPoints { get; }

        /// <summary>
        /// Gets the index of the selected point, or -1.
        /// </summary>
        int SelectedPointIndex { get; }

        /// <summary>
        /// Gets the kind of sizing.
        /// </summary>
        SizingType SizingType { get; }

        /// <summary>
        /// Gets whether the reference amplitude line is drawn.
        /// </summary>
        bool ShowReferenceAmplitudeLine { get; }

        /// <summary>
        /// Gets the horizontal positions of a compliance curve as ratios of the ultrasound axis.
        /// </summary>
        /// <param name="complianceOffsetIndex">The index of the compliance curve.</param>
        /// <returns>The ratios.</returns>
        IReadOnlyList<double> GetRatioOfXAxisComplianceValues(int complianceOffsetIndex);

        /// <summary>
        /// Gets the vertical positions of a compliance curve as ratios of the amplitude axis.
        /// </summary>
        /// <param name="complianceOffsetIndex">The index of the compliance curve.</param>
        /// <returns>The ratios.</returns>
        IReadOnlyList<double> GetRatioOfYAxisComplianceValues(int complianceOffsetIndex);

        /// <summary>
        /// Gets the reference amplitude as a ratio of the amplitude axis.
        /// </summary>
        /// <returns>The ratio.</returns>
        double GetRatioOfYAxisReferenceAmplitude();

        /// <summary>
        /// Gets the reference amplitude of a compliance curve as a ratio of the amplitude axis.
        /// </summary>
        /// <param name="complianceOffsetIndex">The index of the compliance curve.</param>
        /// <returns>The ratio.</returns>
        double GetRatioOfYAxisReferenceAmplitudeForCompliance(int complianceOffsetIndex);
    }
}
