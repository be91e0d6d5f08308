// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The A-scan window of a group or of a context: start and range in depth and in time, points.
    /// </summary>
    public interface IAScanWindowSettings
    {
        /// <summary>Gets the start of the window in depth.</summary>
        IBoundedValue<double> StartInDepth { get; }

        /// <summary>Gets the range of the window in depth.</summary>
        IBoundedValue<double> RangeInDepth { get; }

        /// <summary>Gets the start programmed in the instrument, in depth.</summary>
        IBoundedValue<double> ProgrammedStartInDepth { get; }

        /// <summary>Gets the range programmed in the instrument, in depth.</summary>
        IBoundedValue<double> ProgrammedRangeInDepth { get; }

        /// <summary>Gets the start of the window in tenths of nanoseconds.</summary>
        IBoundedValue<long> StartInTime { get; }

        /// <summary>Gets the range of the window in tenths of nanoseconds.</summary>
        IBoundedValue<long> RangeInTime { get; }

        /// <summary>Gets the number of points of the A-scan.</summary>
        IBoundedValue<int> PointsQuantity { get; }

        /// <summary>Gets the compression factor of the A-scan.</summary>
        IValue<int> ScaleFactor { get; }

        /// <summary>Gets whether the window can be set.</summary>
        IObservableValue<bool> CanBeSet { get; }

        /// <summary>Gets how the window is programmed.</summary>
        IObservableValue<AscanWindowProgrammingStrategy> AscanWindowProgrammingStrategy { get; }

        /// <summary>Sets the window in time with a number of points.</summary>
        void SetInTime(long start, long range, int pointQuantity);

        /// <summary>Sets the window in true depth time (tenths of nanoseconds) at a refracted angle, with a number of points.</summary>
        void SetInTime(double start, double range, double referenceAngle, int pointQuantity);

        /// <summary>Sets the window in time, the number of points following the range.</summary>
        void SetInTimeWithAutoPointQuantity(long start, long range);

        /// <summary>Sets the window in true depth time (tenths of nanoseconds) at a refracted angle, the number of points following the range.</summary>
        void SetInTimeWithAutoPointQuantity(double start, double range, double referenceAngle);
    }
}
