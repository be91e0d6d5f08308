/*
 * Plain holder pairing a probe assembly and its connector identifier with the callbacks for
 * changes to its pulser, receiver and wedge pulser and receiver.
 */
using System;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology
{
    internal class ProbeAssemblyInformation
    {
        public ProbeAssembly ProbeAssembly;
        public ConnectorIdentifier ConnectorIdentifier;
        public Action OnPulserChangedHandler;
        public Action OnReceiverChangedHandler;
        public Action OnWedgePulserChangedHandler;
        public Action OnWedgeReceiverChangedHandler;
    }
}
