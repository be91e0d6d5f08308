// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.PhasedArray.Events
{
    /// <summary>
    /// A probe connected on a phased array connector.
    /// </summary>
    public class PhasedArrayConnectorProbeEventArgs : EventArgs
    {
        /// <summary>
        /// Creates the arguments for a probe.
        /// </summary>
        public PhasedArrayConnectorProbeEventArgs(IPhasedArrayProbe probe)
        {
            Probe = probe;
        }

        /// <summary>
        /// The connected probe.
        /// </summary>
        public IPhasedArrayProbe Probe { get; }
    }
}
