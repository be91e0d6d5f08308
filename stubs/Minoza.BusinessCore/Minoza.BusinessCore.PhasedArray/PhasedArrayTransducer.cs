// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array transducer (distances in metres, frequency in hertz).
    /// </summary>
    public class PhasedArrayTransducer : IPhasedArrayTransducer
    {
        private const double CasingHeight = 0.01;
        private const double ElementThickness = 0.001;
        private IReadOnlyList<PhasedArrayElement> _elements = new List<PhasedArrayElement>();

        /// <summary>
        /// Creates an empty transducer.
        /// </summary>
        public PhasedArrayTransducer()
        {
            PrimaryAxis = new PhasedArrayAxisLayout { Type = PhasedArrayAxisLayoutType.Primary };
            SecondaryAxis = new PhasedArrayAxisLayout { Type = PhasedArrayAxisLayoutType.Secondary, ElementQuantity = 1 };
        }

        /// <summary>
        /// Creates a copy of a transducer.
        /// </summary>
        public PhasedArrayTransducer(IPhasedArrayTransducer other)
        {
            Serie = other.Serie;
            Model = other.Model;
            UserDefinedIdentifier = other.UserDefinedIdentifier;
            Housing = other.Housing;
            Frequency = other.Frequency;
            Elevation = other.Elevation;
            PrimaryAxis = other.PrimaryAxis == null ? null : new PhasedArrayAxisLayout(other.PrimaryAxis);
            SecondaryAxis = other.SecondaryAxis == null ? null : new PhasedArrayAxisLayout(other.SecondaryAxis);
            ProbeConfigurationType = other.ProbeConfigurationType;
            Elements = other.Elements?.Select(element => new PhasedArrayElement(element)).ToList();
            ProgrammationDate = (other as PhasedArrayTransducer)?.ProgrammationDate ?? DateTime.MinValue;
        }

        /// <summary>
        /// Serie of the transducer.
        /// </summary>
        public string Serie { get; set; }

        /// <summary>
        /// Model of the transducer.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Identifier the user gives to the transducer (its serial number).
        /// </summary>
        public string UserDefinedIdentifier { get; set; }

        /// <summary>
        /// Housing of the transducer.
        /// </summary>
        public string Housing { get; set; }

        /// <summary>
        /// Nominal frequency.
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// Elevation (element width across the primary axis).
        /// </summary>
        public double Elevation { get; set; }

        /// <summary>
        /// Layout along the primary axis.
        /// </summary>
        public PhasedArrayAxisLayout PrimaryAxis { get; set; }

        /// <summary>
        /// Layout along the secondary axis.
        /// </summary>
        public PhasedArrayAxisLayout SecondaryAxis { get; set; }

        /// <summary>
        /// Configuration the transducer is used in.
        /// </summary>
        public ProbeConfigurationType ProbeConfigurationType { get; set; }

        /// <summary>
        /// Date the transducer memory of a smart probe was last programmed.
        /// </summary>
        public DateTime ProgrammationDate { get; set; }

        /// <summary>
        /// The elements.
        /// </summary>
        public IReadOnlyList<PhasedArrayElement> Elements
        {
            get
            {
                return _elements;
            }
            set
            {
                _elements = value ?? new List<PhasedArrayElement>();
                foreach (PhasedArrayElement element in _elements)
                {
                    element.Owner = this;
                }
            }
        }

        IReadOnlyList<IPhasedArrayElement> IPhasedArrayTransducer.Elements => Elements;

        /// <summary>
        /// The solid of the transducer: its casing.
        /// </summary>
        public EquipmentShape Shape => EquipmentShape.CreateBox(0, 0, 0, CasingLength, CasingWidth, CasingHeight);

        /// <summary>
        /// The transducer seen from the top.
        /// </summary>
        public EquipmentContour TopContour => EquipmentContour.CreateRectangle(CasingLength, CasingWidth);

        /// <summary>
        /// The transducer seen from the side.
        /// </summary>
        public EquipmentContour SideContour => EquipmentContour.CreateRectangle(CasingLength, CasingHeight);

        private double CasingLength => PrimaryAxis == null ? 0 : Math.Max(PrimaryAxis.CasingLength, PrimaryAxis.ElementQuantity * PrimaryAxis.Pitch);

        private double CasingWidth => SecondaryAxis == null || SecondaryAxis.ElementQuantity <= 1 ? Elevation : SecondaryAxis.ElementQuantity * SecondaryAxis.Pitch;

        /// <summary>
        /// Two transducers are equal when their identity, layout and elements are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PhasedArrayTransducer other && Serie == other.Serie && Model == other.Model && UserDefinedIdentifier == other.UserDefinedIdentifier
                && Housing == other.Housing && Frequency == other.Frequency && Elevation == other.Elevation && Equals(PrimaryAxis, other.PrimaryAxis)
                && Equals(SecondaryAxis, other.SecondaryAxis) && ProbeConfigurationType == other.ProbeConfigurationType && Elements.SequenceEqual(other.Elements);
        }

        /// <summary>
        /// Hash of the transducer identity.
        /// </summary>
        public override int GetHashCode()
        {
            return (Model ?? string.Empty).GetHashCode() ^ ((Serie ?? string.Empty).GetHashCode() * 397);
        }

        /// <summary>
        /// The solid of an element of this transducer, placed by the layout.
        /// </summary>
        internal EquipmentShape CreateElementShape(PhasedArrayElement element)
        {
            if (PrimaryAxis == null)
            {
                return null;
            }

            double secondaryPitch = SecondaryAxis == null || SecondaryAxis.ElementQuantity <= 1 ? Elevation : SecondaryAxis.Pitch;
            double secondaryLength = SecondaryAxis == null || SecondaryAxis.ElementQuantity <= 1 ? Elevation : SecondaryAxis.ElementLength;
            return EquipmentShape.CreateBox(PrimaryAxis.ReferencePoint + element.PrimaryIndex * PrimaryAxis.Pitch, element.SecondaryIndex * secondaryPitch, 0,
                PrimaryAxis.ElementLength, secondaryLength, ElementThickness);
        }
    }
}
