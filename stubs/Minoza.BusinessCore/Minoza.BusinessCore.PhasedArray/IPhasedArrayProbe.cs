// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array probe: pulser and receiver transducers with a wedge or a dual wedge.
    /// </summary>
    public interface IPhasedArrayProbe
    {
        /// <summary>
        /// The pulsing transducer.
        /// </summary>
        IPhasedArrayTransducer Pulser { get; }

        /// <summary>
        /// The receiving transducer (the pulser itself on a pulse-echo probe).
        /// </summary>
        IPhasedArrayTransducer Receiver { get; }

        /// <summary>
        /// The wedge, or null on a dual wedge probe.
        /// </summary>
        IPhasedArrayWedge Wedge { get; }

        /// <summary>
        /// The dual wedge, or null on a single wedge probe.
        /// </summary>
        IPhasedArrayDualWedge DualWedge { get; }

        /// <summary>
        /// Orientation of the transducer on the wedge.
        /// </summary>
        ProbeOrientation Orientation { get; }

        /// <summary>
        /// Type of the probe.
        /// </summary>
        ProbeType ProbeType { get; }

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        bool IsIntegratedWedge { get; }

        /// <summary>
        /// Configuration the probe is used in.
        /// </summary>
        ProbeConfigurationType ProbeConfigurationType { get; }

        /// <summary>
        /// The solid of the probe.
        /// </summary>
        EquipmentShape Shape { get; }
    }
}
