// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional probe: a transducer with its wedge.
    /// </summary>
    public interface IConventionalProbe
    {
        /// <summary>
        /// The transducer, or null on a wedge alone.
        /// </summary>
        IConventionalTransducer Pulser { get; }

        /// <summary>
        /// The wedge, or null on a transducer alone.
        /// </summary>
        IConventionalWedge Wedge { get; }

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
