// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional probe: a transducer with its wedge.
    /// </summary>
    public class ConventionalProbe : IConventionalProbe
    {
        /// <summary>
        /// Creates an empty probe.
        /// </summary>
        public ConventionalProbe()
        {
        }

        /// <summary>
        /// Creates a copy of a probe.
        /// </summary>
        public ConventionalProbe(IConventionalProbe other)
        {
            Pulser = other.Pulser == null ? null : new ConventionalTransducer(other.Pulser);
            Wedge = other.Wedge == null ? null : new ConventionalWedge(other.Wedge);
            IsIntegratedWedge = other.IsIntegratedWedge;
            ProbeConfigurationType = other.ProbeConfigurationType;
        }

        /// <summary>
        /// The transducer, or null on a wedge alone.
        /// </summary>
        public ConventionalTransducer Pulser { get; set; }

        /// <summary>
        /// The wedge, or null on a transducer alone.
        /// </summary>
        public ConventionalWedge Wedge { get; set; }

        /// <summary>
        /// Whether the wedge is part of the probe.
        /// </summary>
        public bool IsIntegratedWedge { get; set; }

        /// <summary>
        /// Configuration the probe is used in.
        /// </summary>
        public ProbeConfigurationType ProbeConfigurationType { get; set; }

        /// <summary>
        /// The solid of the probe: its wedge, or its transducer when it has no wedge.
        /// </summary>
        public EquipmentShape Shape => Wedge?.Shape ?? Pulser?.Shape ?? EquipmentShape.CreateBox(0, 0, 0, 0, 0, 0);

        IConventionalTransducer IConventionalProbe.Pulser => Pulser;

        IConventionalWedge IConventionalProbe.Wedge => Wedge;

        /// <summary>
        /// Two probes are equal when their parts and settings are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ConventionalProbe other && Equals(Pulser, other.Pulser) && Equals(Wedge, other.Wedge) && IsIntegratedWedge == other.IsIntegratedWedge
                && ProbeConfigurationType == other.ProbeConfigurationType;
        }

        /// <summary>
        /// Hash of the probe parts.
        /// </summary>
        public override int GetHashCode()
        {
            return (Pulser?.GetHashCode() ?? 0) ^ ((Wedge?.GetHashCode() ?? 0) * 397);
        }
    }
}
