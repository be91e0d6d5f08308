using System;
using System.Collections.Generic;
using UltrasoundFoundation;

namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// A sizing curve (DAC, TCG or DGS) that can only be read.
    /// </summary>
    public interface IReadOnlySizingCurve
    {
        /// <summary>
        /// Occurs when the curve changes.
        /// </summary>
        event Action Changed;

        /// <summary>
        /// Gets the points of the curve, by position.
        /// </summary>
        IReadOnlyList<IReadOnlySizingPoint> Points { get; }

        /// <summary>
        /// Interpolates the amplitude of the curve at a position.
        /// </summary>
        SizingCurveInterpolationResult Interpolate(double position, CurveType curveType, out double amplitude);
    }
}
