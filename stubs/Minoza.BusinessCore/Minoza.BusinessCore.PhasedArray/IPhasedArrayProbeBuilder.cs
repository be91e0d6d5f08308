// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Builds a phased array probe from its transducers and wedge or dual wedge.
    /// </summary>
    public interface IPhasedArrayProbeBuilder
    {
        /// <summary>
        /// Edits the pulsing transducer.
        /// </summary>
        IPhasedArrayTransducerBuilder TransducerBuilder { get; }

        /// <summary>
        /// Edits the wedge.
        /// </summary>
        IPhasedArrayWedgeBuilder WedgeBuilder { get; }

        /// <summary>
        /// Edits the dual wedge.
        /// </summary>
        IPhasedArrayDualWedgeBuilder DualWedgeBuilder { get; }

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        IObservableValue<bool> IsIntegratedWedge { get; }

        /// <summary>
        /// Whether the probe is built on the dual wedge rather than the wedge.
        /// </summary>
        IObservableValue<bool> IsDualWedge { get; }

        /// <summary>
        /// Orientation of the transducer on the wedge.
        /// </summary>
        IObservableValue<ProbeOrientation> Orientation { get; }

        /// <summary>
        /// Type of the probe.
        /// </summary>
        IObservableValue<ProbeType> Type { get; }

        /// <summary>
        /// Puts the default probe back.
        /// </summary>
        void Reset();

        /// <summary>
        /// Takes the values of a probe; its dimensions stay editable when <paramref name="isEditable"/> is set.
        /// </summary>
        void Initialize(IPhasedArrayProbe probe, bool isEditable = false);

        /// <summary>
        /// Takes a transducer (pulser and receiver) and a wedge.
        /// </summary>
        void Initialize(IPhasedArrayTransducer pulser, IPhasedArrayWedge wedge);

        /// <summary>
        /// Takes a pulser, a receiver and a dual wedge.
        /// </summary>
        void Initialize(IPhasedArrayTransducer pulser, IPhasedArrayTransducer receiver, IPhasedArrayDualWedge dualWedge);

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        PhasedArrayProbe BuildResult();
    }
}
