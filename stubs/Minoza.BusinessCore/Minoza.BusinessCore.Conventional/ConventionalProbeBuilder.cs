// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Builds a conventional probe, starting from an "Unknown" transducer on a wedge of the given model.
    /// </summary>
    public sealed class ConventionalProbeBuilder : IConventionalProbeBuilder
    {
        private readonly string _defaultWedgeModel;
        private readonly double _defaultWedgeVelocity;
        private readonly ConventionalTransducerBuilder _pulserTransducerBuilder = new ConventionalTransducerBuilder();
        private readonly ConventionalWedgeBuilder _wedgeBuilder = new ConventionalWedgeBuilder();
        private readonly ObservableValue<bool> _isIntegratedWedge = EquipmentValues.Observable(false, nameof(IsIntegratedWedge));
        private readonly ObservableValue<ProbeConfigurationType> _type = EquipmentValues.Observable(ProbeConfigurationType.PulseEchoSingleElement, nameof(Type));

        internal ConventionalProbeBuilder(string defaultWedgeModel, double defaultWedgeVelocity)
        {
            _defaultWedgeModel = defaultWedgeModel;
            _defaultWedgeVelocity = defaultWedgeVelocity;
            Reset();
        }

        /// <summary>
        /// Edits the transducer.
        /// </summary>
        public IConventionalTransducerBuilder PulserTransducerBuilder => _pulserTransducerBuilder;

        /// <summary>
        /// Edits the wedge.
        /// </summary>
        public IConventionalWedgeBuilder WedgeBuilder => _wedgeBuilder;

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        public IObservableValue<bool> IsIntegratedWedge => _isIntegratedWedge;

        /// <summary>
        /// Configuration the probe is used in.
        /// </summary>
        public IObservableValue<ProbeConfigurationType> Type => _type;

        /// <summary>
        /// Puts the default probe back: an "Unknown" 5 MHz pulse-echo transducer with a 6 mm round element on the default wedge.
        /// </summary>
        public void Reset()
        {
            _pulserTransducerBuilder.Initialize(new ConventionalTransducer
            {
                Serie = "Default",
                Model = "Unknown",
                UserDefinedIdentifier = string.Empty,
                Frequency = 5e6,
                RoundElement = new ConventionalRoundElement { Diameter = 0.006 }
            });
            _wedgeBuilder.Initialize(new ConventionalWedge
            {
                Serie = "Default",
                Model = _defaultWedgeModel,
                UserDefinedIdentifier = string.Empty,
                Velocity = _defaultWedgeVelocity,
                WaveType = WaveType.Longitudinal,
                Offset = new ConventionalWedgeOffset { Primary = ConventionalWedgeOffset.DefaultPrimaryOffsetInMeter }
            });
            _isIntegratedWedge.SetValue(false);
            _type.SetValue(ProbeConfigurationType.PulseEchoSingleElement);
        }

        /// <summary>
        /// Takes the values of a probe (its missing parts keep the current values).
        /// </summary>
        public void Initialize(IConventionalProbe probe)
        {
            if (probe.Pulser != null)
            {
                _pulserTransducerBuilder.Initialize(probe.Pulser);
            }

            if (probe.Wedge != null)
            {
                _wedgeBuilder.Initialize(probe.Wedge);
            }

            _isIntegratedWedge.SetValue(probe.IsIntegratedWedge);
            _type.SetValue(probe.ProbeConfigurationType);
        }

        /// <summary>
        /// Takes a transducer and a wedge.
        /// </summary>
        public void Initialize(IConventionalTransducer pulser, IConventionalWedge wedge)
        {
            _pulserTransducerBuilder.Initialize(pulser);
            _wedgeBuilder.Initialize(wedge);
        }

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        public ConventionalProbe BuildResult()
        {
            return new ConventionalProbe
            {
                Pulser = _pulserTransducerBuilder.BuildResult(),
                Wedge = _wedgeBuilder.BuildResult(),
                IsIntegratedWedge = _isIntegratedWedge.Value,
                ProbeConfigurationType = _type.Value
            };
        }
    }
}
