// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Builds a conventional probe without a wedge: its transducer on the "Contact" or "Water" coupling.
    /// </summary>
    public sealed class ConventionalCouplingProbeBuilder : IConventionalContactProbeBuilder, IConventionalWaterProbeBuilder
    {
        private readonly ConventionalProbeBuilder _probeBuilder;

        internal ConventionalCouplingProbeBuilder(string couplingModel, double couplingVelocity)
        {
            _probeBuilder = new ConventionalProbeBuilder(couplingModel, couplingVelocity);
        }

        /// <summary>
        /// Edits the coupling.
        /// </summary>
        public IConventionalWedgeBuilder WedgeBuilder => _probeBuilder.WedgeBuilder;

        /// <summary>
        /// Puts the default probe back.
        /// </summary>
        public void Reset()
        {
            _probeBuilder.Reset();
        }

        /// <summary>
        /// Takes the transducer and configuration of a probe (the coupling stays).
        /// </summary>
        public void Initialize(IConventionalProbe probe)
        {
            if (probe.Pulser != null)
            {
                _probeBuilder.PulserTransducerBuilder.Initialize(probe.Pulser);
            }

            _probeBuilder.Type.Value = probe.ProbeConfigurationType;
        }

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        public ConventionalProbe BuildResult()
        {
            return _probeBuilder.BuildResult();
        }
    }
}
