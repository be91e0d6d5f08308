// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array transducer: its element layout along the primary and secondary axes (distances in metres,
    /// frequency in hertz).
    /// </summary>
    public interface IPhasedArrayTransducer
    {
        /// <summary>
        /// Serie of the transducer.
        /// </summary>
        string Serie { get; }

        /// <summary>
        /// Model of the transducer.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Identifier the user gives to the transducer (its serial number).
        /// </summary>
        string UserDefinedIdentifier { get; }

        /// <summary>
        /// Housing of the transducer.
        /// </summary>
        string Housing { get; }

        /// <summary>
        /// Nominal frequency.
        /// </summary>
        double Frequency { get; }

        /// <summary>
        /// Elevation (element width across the primary axis).
        /// </summary>
        double Elevation { get; }

        /// <summary>
        /// Layout along the primary axis.
        /// </summary>
        PhasedArrayAxisLayout PrimaryAxis { get; }

        /// <summary>
        /// Layout along the secondary axis.
        /// </summary>
        PhasedArrayAxisLayout SecondaryAxis { get; }

        /// <summary>
        /// Configuration the transducer is used in.
        /// </summary>
        ProbeConfigurationType ProbeConfigurationType { get; }

        /// <summary>
        /// The elements.
        /// </summary>
        IReadOnlyList<IPhasedArrayElement> Elements { get; }

        /// <summary>
        /// The solid of the transducer.
        /// </summary>
        EquipmentShape Shape { get; }

        /// <summary>
        /// The transducer seen from the top.
        /// </summary>
        EquipmentContour TopContour { get; }

        /// <summary>
        /// The transducer seen from the side.
        /// </summary>
        EquipmentContour SideContour { get; }
    }
}
