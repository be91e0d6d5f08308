// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Builds a conventional probe from its transducer and wedge.
    /// </summary>
    public interface IConventionalProbeBuilder
    {
        /// <summary>
        /// Edits the transducer.
        /// </summary>
        IConventionalTransducerBuilder PulserTransducerBuilder { get; }

        /// <summary>
        /// Edits the wedge.
        /// </summary>
        IConventionalWedgeBuilder WedgeBuilder { get; }

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        IObservableValue<bool> IsIntegratedWedge { get; }

        /// <summary>
        /// Configuration the probe is used in.
        /// </summary>
        IObservableValue<ProbeConfigurationType> Type { get; }

        /// <summary>
        /// Puts the default probe back.
        /// </summary>
        void Reset();

        /// <summary>
        /// Takes the values of a probe.
        /// </summary>
        void Initialize(IConventionalProbe probe);

        /// <summary>
        /// Takes a transducer and a wedge.
        /// </summary>
        void Initialize(IConventionalTransducer pulser, IConventionalWedge wedge);

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        ConventionalProbe BuildResult();
    }
}
