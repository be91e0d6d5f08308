// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// The rectangular element of a conventional transducer, in metres.
    /// </summary>
    public class ConventionalRectangularElement
    {
        /// <summary>
        /// Creates an element.
        /// </summary>
        public ConventionalRectangularElement()
        {
        }

        /// <summary>
        /// Creates a copy of an element.
        /// </summary>
        public ConventionalRectangularElement(ConventionalRectangularElement other)
        {
            Length = other.Length;
            Width = other.Width;
        }

        /// <summary>
        /// Length of the element (along the primary axis).
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Width of the element (along the secondary axis).
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// The solid of the element.
        /// </summary>
        public EquipmentShape Shape => EquipmentShape.CreateBox(-Length / 2, -Width / 2, 0, Length, Width, 0.001);

        /// <summary>
        /// Two elements are equal when their sizes are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ConventionalRectangularElement other && Length == other.Length && Width == other.Width;
        }

        /// <summary>
        /// Hash of the element.
        /// </summary>
        public override int GetHashCode()
        {
            return Length.GetHashCode() ^ (Width.GetHashCode() * 397);
        }
    }
}
