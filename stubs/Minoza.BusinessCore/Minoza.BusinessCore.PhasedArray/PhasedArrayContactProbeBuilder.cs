// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Builds a phased array probe in contact with the part: a transducer on a "Contact" wedge of no size.
    /// </summary>
    public sealed class PhasedArrayContactProbeBuilder : IPhasedArrayContactProbeBuilder
    {
        private readonly PhasedArrayProbeBuilder _probeBuilder;

        internal PhasedArrayContactProbeBuilder(ProbeConfigurationType configurationType)
        {
            _probeBuilder = new PhasedArrayProbeBuilder(configurationType, "Contact", 0.0, ProbeType.Contact);
        }

        /// <summary>
        /// Edits the contact wedge.
        /// </summary>
        public IPhasedArrayWedgeBuilder WedgeBuilder => _probeBuilder.WedgeBuilder;

        /// <summary>
        /// Puts the default probe back.
        /// </summary>
        public void Reset()
        {
            _probeBuilder.Reset();
        }

        /// <summary>
        /// Takes the transducer of a probe (the wedge stays the contact wedge).
        /// </summary>
        public void Initialize(IPhasedArrayProbe probe)
        {
            IPhasedArrayWedgeBuilder contactWedge = _probeBuilder.WedgeBuilder;
            var wedge = new PhasedArrayWedge
            {
                Serie = contactWedge.Serie.Value,
                Model = contactWedge.Model.Value,
                UserDefinedIdentifier = contactWedge.UserDefinedIdentifier.Value,
                Angle = contactWedge.Angle.Value,
                Velocity = contactWedge.Velocity.Value
            };
            _probeBuilder.Initialize(probe.Pulser, wedge);
            _probeBuilder.Orientation.Value = probe.Orientation;
            _probeBuilder.Type.Value = probe.ProbeType;
        }

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        public PhasedArrayProbe BuildResult()
        {
            return _probeBuilder.BuildResult();
        }
    }
}
