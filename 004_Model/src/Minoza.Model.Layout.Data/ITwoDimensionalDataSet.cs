using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// A curve of a two-dimensional cycle: its points as values and as ratios of the axes.
    /// </summary>
    public interface ITwoDimensionalDataSet
    {
        /// <summary>
        /// Gets the identifier of the curve.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the number of points.
        /// </summary>
        int PointCount { get; }

        /// <summary>
        /// Gets the horizontal values of the points.
        /// </summary>
        IReadOnlyList<float> AbsoluteXValues { get; }

        /// <summary>
        /// Gets the vertical values of the points.
        /// </summary>
        IReadOnlyList<float> AbsoluteYValues { get; }

        /// <summary>
        /// Gets the horizontal positions of the points as ratios of the horizontal axis.
        /// </summary>
        IReadOnlyList<float> RatioOfXAxisValues { get; }

        /// <summary>
        /// Gets the vertical positions of the points as ratios of the vertical axis.
        /// </summary>
        IReadOnlyList<float> RatioOfYAxisValues { get; }

        /// <summary>
        /// Gets the color of the curve.
        /// </summary>
        Color DisplayColor { get; }

        /// <summary>
        /// Gets the horizontal ratio of a point.
        /// </summary>
        /// <param name="index">The index of the point.</param>
        /// <returns>The ratio of the horizontal axis.</returns>
        float RelativeXPositionAt(int index);

        /// <summary>
        /// Gets the vertical ratio of a point.
        /// </summary>
        /// <param name="index">The index of the point.</param>
        /// <returns>The ratio of the vertical axis.</returns>
        float RelativeYPositionAt(int index);

        /// <summary>
        /// Gets the amplitude of a point.
        /// </summary>
        /// <param name="index">The index of the point.</param>
        /// <returns>The amplitude.</returns>
        float AmplitudeAt(int index);
    }
}
