// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array probe: pulser and receiver transducers with a wedge or a dual wedge.
    /// </summary>
    public class PhasedArrayProbe : IPhasedArrayProbe
    {
        /// <summary>
        /// Creates an empty probe.
        /// </summary>
        public PhasedArrayProbe()
        {
        }

        /// <summary>
        /// Creates a copy of a probe (a pulse-echo probe keeps one transducer for pulser and receiver).
        /// </summary>
        public PhasedArrayProbe(IPhasedArrayProbe other)
        {
            Pulser = other.Pulser == null ? null : new PhasedArrayTransducer(other.Pulser);
            Receiver = ReferenceEquals(other.Receiver, other.Pulser) ? Pulser : other.Receiver == null ? null : new PhasedArrayTransducer(other.Receiver);
            Wedge = other.Wedge == null ? null : new PhasedArrayWedge(other.Wedge);
            DualWedge = other.DualWedge == null ? null : new PhasedArrayDualWedge(other.DualWedge);
            Orientation = other.Orientation;
            ProbeType = other.ProbeType;
            IsIntegratedWedge = other.IsIntegratedWedge;
        }

        /// <summary>
        /// The pulsing transducer.
        /// </summary>
        public PhasedArrayTransducer Pulser { get; set; }

        /// <summary>
        /// The receiving transducer (the pulser itself on a pulse-echo probe).
        /// </summary>
        public PhasedArrayTransducer Receiver { get; set; }

        /// <summary>
        /// The wedge, or null on a dual wedge probe.
        /// </summary>
        public PhasedArrayWedge Wedge { get; set; }

        /// <summary>
        /// The dual wedge, or null on a single wedge probe.
        /// </summary>
        public PhasedArrayDualWedge DualWedge { get; set; }

        /// <summary>
        /// Orientation of the transducer on the wedge.
        /// </summary>
        public ProbeOrientation Orientation { get; set; }

        /// <summary>
        /// Type of the probe.
        /// </summary>
        public ProbeType ProbeType { get; set; }

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        public bool IsIntegratedWedge { get; set; }

        /// <summary>
        /// Configuration the probe is used in: its pulser's, or its dual wedge's when it has no pulser.
        /// </summary>
        public ProbeConfigurationType ProbeConfigurationType => Pulser?.ProbeConfigurationType ?? DualWedge?.ConfigurationType ?? default(ProbeConfigurationType);

        /// <summary>
        /// The solid of the probe: its wedge, or its pulser when it has no wedge.
        /// </summary>
        public EquipmentShape Shape => Wedge?.Shape ?? DualWedge?.Shape ?? Pulser?.Shape ?? EquipmentShape.CreateBox(0, 0, 0, 0, 0, 0);

        IPhasedArrayTransducer IPhasedArrayProbe.Pulser => Pulser;

        IPhasedArrayTransducer IPhasedArrayProbe.Receiver => Receiver;

        IPhasedArrayWedge IPhasedArrayProbe.Wedge => Wedge;

        IPhasedArrayDualWedge IPhasedArrayProbe.DualWedge => DualWedge;

        /// <summary>
        /// Two probes are equal when their parts and settings are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PhasedArrayProbe other && Equals(Pulser, other.Pulser) && Equals(Receiver, other.Receiver) && Equals(Wedge, other.Wedge)
                && Equals(DualWedge, other.DualWedge) && Orientation == other.Orientation && ProbeType == other.ProbeType
                && IsIntegratedWedge == other.IsIntegratedWedge;
        }

        /// <summary>
        /// Hash of the probe parts.
        /// </summary>
        public override int GetHashCode()
        {
            return (Pulser?.GetHashCode() ?? 0) ^ ((Wedge?.GetHashCode() ?? DualWedge?.GetHashCode() ?? 0) * 397);
        }
    }
}
