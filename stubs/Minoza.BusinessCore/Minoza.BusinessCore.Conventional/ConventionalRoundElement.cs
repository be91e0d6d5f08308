// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// The round element of a conventional transducer, in metres.
    /// </summary>
    public class ConventionalRoundElement
    {
        /// <summary>
        /// Creates an element.
        /// </summary>
        public ConventionalRoundElement()
        {
        }

        /// <summary>
        /// Creates a copy of an element.
        /// </summary>
        public ConventionalRoundElement(ConventionalRoundElement other)
        {
            Diameter = other.Diameter;
            ElementX = other.ElementX;
            ElementY = other.ElementY;
            ElementThickness = other.ElementThickness;
        }

        /// <summary>
        /// Diameter of the element.
        /// </summary>
        public double Diameter { get; set; }

        /// <summary>
        /// Position of the element centre along the primary axis.
        /// </summary>
        public double ElementX { get; set; }

        /// <summary>
        /// Position of the element centre along the secondary axis.
        /// </summary>
        public double ElementY { get; set; }

        /// <summary>
        /// Thickness of the element.
        /// </summary>
        public double ElementThickness { get; set; }

        /// <summary>
        /// The solid of the element (its bounding box).
        /// </summary>
        public EquipmentShape Shape => EquipmentShape.CreateBox(ElementX - Diameter / 2, ElementY - Diameter / 2, 0, Diameter, Diameter, ElementThickness);

        /// <summary>
        /// Two elements are equal when their values are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ConventionalRoundElement other && Diameter == other.Diameter && ElementX == other.ElementX && ElementY == other.ElementY
                && ElementThickness == other.ElementThickness;
        }

        /// <summary>
        /// Hash of the element.
        /// </summary>
        public override int GetHashCode()
        {
            return Diameter.GetHashCode();
        }
    }
}
