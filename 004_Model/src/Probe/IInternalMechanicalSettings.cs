/*
 * Extends the mechanical settings with a read-write probe positioning. It adds setters for index
 * offset, scan offset and skew angle, and one call that sets receiver presence and centring
 * together.
 */
using Minoza.BusinessCore.Mechanical;

namespace Minoza.Model.Probe
{
    internal interface IInternalMechanicalSettings : IMechanicalSettings
    {
        IProbePositioning ProbePositioning { get; set; }

        void SetIndexOffset(double value);

        void SetScanOffset(double value);

        void SetSkewAngle(double value);

        void SetProbeAssemblyState(bool hasReceiver, bool isCentered);
    }
}
