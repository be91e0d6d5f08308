// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional (single element) transducer (distances in metres).
    /// </summary>
    public class ConventionalTransducer : IConventionalTransducer
    {
        private const double CasingHeight = 0.01;
        private const double CasingMargin = 0.002;

        /// <summary>
        /// Creates an empty transducer.
        /// </summary>
        public ConventionalTransducer()
        {
        }

        /// <summary>
        /// Creates a copy of a transducer.
        /// </summary>
        public ConventionalTransducer(IConventionalTransducer other)
        {
            Serie = other.Serie;
            Model = other.Model;
            UserDefinedIdentifier = other.UserDefinedIdentifier;
            Frequency = other.Frequency;
            RoundElement = other.RoundElement == null ? null : new ConventionalRoundElement(other.RoundElement);
            RectangularElement = other.RectangularElement == null ? null : new ConventionalRectangularElement(other.RectangularElement);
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
        /// Nominal frequency.
        /// </summary>
        public double Frequency { get; set; }

        /// <summary>
        /// The round element, or null.
        /// </summary>
        public ConventionalRoundElement RoundElement { get; set; }

        /// <summary>
        /// The rectangular element, or null.
        /// </summary>
        public ConventionalRectangularElement RectangularElement { get; set; }

        /// <summary>
        /// The solid of the transducer: its casing around the element.
        /// </summary>
        public EquipmentShape Shape => EquipmentShape.CreateBox(-CasingLength / 2, -CasingWidth / 2, 0, CasingLength, CasingWidth, CasingHeight);

        /// <summary>
        /// The transducer seen from the top.
        /// </summary>
        public EquipmentContour TopContour => EquipmentContour.CreateRectangle(CasingLength, CasingWidth);

        /// <summary>
        /// The transducer seen from the side.
        /// </summary>
        public EquipmentContour SideContour => EquipmentContour.CreateRectangle(CasingLength, CasingHeight);

        private double CasingLength => (RoundElement?.Diameter ?? RectangularElement?.Length ?? 0) + 2 * CasingMargin;

        private double CasingWidth => (RoundElement?.Diameter ?? RectangularElement?.Width ?? 0) + 2 * CasingMargin;

        /// <summary>
        /// Whether this is the "Unknown" transducer a connector starts with.
        /// </summary>
        public bool IsUnknown()
        {
            return Model == "Unknown";
        }

        /// <summary>
        /// Two transducers are equal when their identity, frequency and element are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ConventionalTransducer other && Serie == other.Serie && Model == other.Model && UserDefinedIdentifier == other.UserDefinedIdentifier
                && Frequency == other.Frequency && Equals(RoundElement, other.RoundElement) && Equals(RectangularElement, other.RectangularElement);
        }

        /// <summary>
        /// Hash of the transducer identity.
        /// </summary>
        public override int GetHashCode()
        {
            return (Model ?? string.Empty).GetHashCode() ^ ((Serie ?? string.Empty).GetHashCode() * 397);
        }
    }
}
