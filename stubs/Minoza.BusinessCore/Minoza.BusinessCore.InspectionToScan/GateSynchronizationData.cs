// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The gate windows of a cycle; the stand-in has no interface gate, so nothing is synchronized on an interface crossing.
    /// </summary>
    public sealed class GateSynchronizationData : IGateSynchronization
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="GateSynchronizationData"/> class.
        /// </summary>
        /// <param name="gateWindows">The gate windows.</param>
        /// <param name="aScanStart">The A-scan start, in seconds.</param>
        /// <param name="aScanRange">The A-scan range, in seconds.</param>
        public GateSynchronizationData(IReadOnlyList<IGateWindow> gateWindows, double aScanStart, double aScanRange)
        {
            GateWindows = gateWindows;
            AbsoluteAscanStartInSeconds = (float)aScanStart;
            AbsoluteAscanRangeInSeconds = (float)aScanRange;
        }

        /// <inheritdoc />
        public IReadOnlyList<IGateWindow> GateWindows { get; }

        /// <inheritdoc />
        public float AbsoluteICrossingPosition => 0f;

        /// <inheritdoc />
        public float AbsoluteICrossingPositionInSeconds => 0f;

        /// <inheritdoc />
        public float AbsoluteIStartPositionInSeconds => 0f;

        /// <inheritdoc />
        public float AbsoluteIRangeInSeconds => 0f;

        /// <inheritdoc />
        public float AbsoluteAscanStartInSeconds { get; }

        /// <inheritdoc />
        public float AbsoluteAscanRangeInSeconds { get; }
    }
}
