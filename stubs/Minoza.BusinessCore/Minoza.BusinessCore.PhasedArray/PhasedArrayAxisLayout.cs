// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// The element layout of a phased array transducer along one axis, in metres.
    /// </summary>
    public class PhasedArrayAxisLayout
    {
        /// <summary>
        /// Creates an empty layout.
        /// </summary>
        public PhasedArrayAxisLayout()
        {
        }

        /// <summary>
        /// Creates a copy of a layout.
        /// </summary>
        public PhasedArrayAxisLayout(PhasedArrayAxisLayout other)
        {
            Type = other.Type;
            CasingLength = other.CasingLength;
            ElementGap = other.ElementGap;
            ElementLength = other.ElementLength;
            ElementQuantity = other.ElementQuantity;
            ReferencePoint = other.ReferencePoint;
        }

        /// <summary>
        /// The axis of the layout.
        /// </summary>
        public PhasedArrayAxisLayoutType Type { get; set; }

        /// <summary>
        /// Length of the casing along the axis.
        /// </summary>
        public double CasingLength { get; set; }

        /// <summary>
        /// Gap between two elements.
        /// </summary>
        public double ElementGap { get; set; }

        /// <summary>
        /// Length of an element.
        /// </summary>
        public double ElementLength { get; set; }

        /// <summary>
        /// Number of elements along the axis.
        /// </summary>
        public int ElementQuantity { get; set; }

        /// <summary>
        /// Distance from the casing reference to the first element.
        /// </summary>
        public double ReferencePoint { get; set; }

        /// <summary>
        /// Distance between the centres of two neighbour elements.
        /// </summary>
        internal double Pitch => ElementLength + ElementGap;

        /// <summary>
        /// Two layouts are equal when all their values are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PhasedArrayAxisLayout other && Type == other.Type && CasingLength == other.CasingLength && ElementGap == other.ElementGap
                && ElementLength == other.ElementLength && ElementQuantity == other.ElementQuantity && ReferencePoint == other.ReferencePoint;
        }

        /// <summary>
        /// Hash of the layout.
        /// </summary>
        public override int GetHashCode()
        {
            return ElementQuantity ^ (ElementLength.GetHashCode() * 397) ^ (ElementGap.GetHashCode() * 7919);
        }
    }
}
