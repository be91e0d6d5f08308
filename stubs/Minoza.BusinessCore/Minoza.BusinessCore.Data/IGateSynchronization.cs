// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The gate windows of a cycle and the synchronization (interface crossing) they depend on.
    /// </summary>
    public interface IGateSynchronization
    {
        /// <summary>Gets the gate windows.</summary>
        IReadOnlyList<IGateWindow> GateWindows { get; }

        /// <summary>Gets the interface crossing position on the A-scan position axis.</summary>
        float AbsoluteICrossingPosition { get; }

        /// <summary>Gets the interface crossing position, in seconds from the pulse.</summary>
        float AbsoluteICrossingPositionInSeconds { get; }

        /// <summary>Gets the start of the interface gate, in seconds from the pulse.</summary>
        float AbsoluteIStartPositionInSeconds { get; }

        /// <summary>Gets the range of the interface gate, in seconds.</summary>
        float AbsoluteIRangeInSeconds { get; }

        /// <summary>Gets the A-scan start, in seconds from the pulse.</summary>
        float AbsoluteAscanStartInSeconds { get; }

        /// <summary>Gets the A-scan range, in seconds.</summary>
        float AbsoluteAscanRangeInSeconds { get; }
    }
}
