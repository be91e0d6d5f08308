// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// The offset of a phased array wedge (its first element from the wedge reference), in metres.
    /// </summary>
    public class PhasedArrayWedgeOffset
    {
        /// <summary>
        /// Creates a zero offset.
        /// </summary>
        public PhasedArrayWedgeOffset()
        {
        }

        /// <summary>
        /// Creates a copy of an offset.
        /// </summary>
        public PhasedArrayWedgeOffset(PhasedArrayWedgeOffset other)
        {
            Primary = other.Primary;
            Secondary = other.Secondary;
            Tertiary = other.Tertiary;
        }

        /// <summary>
        /// Offset along the primary axis.
        /// </summary>
        public double Primary { get; set; }

        /// <summary>
        /// Offset along the secondary axis.
        /// </summary>
        public double Secondary { get; set; }

        /// <summary>
        /// Offset along the tertiary (height) axis.
        /// </summary>
        public double Tertiary { get; set; }

        /// <summary>
        /// Two offsets are equal when their three components are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PhasedArrayWedgeOffset other && Primary == other.Primary && Secondary == other.Secondary && Tertiary == other.Tertiary;
        }

        /// <summary>
        /// Hash of the three components.
        /// </summary>
        public override int GetHashCode()
        {
            return Primary.GetHashCode() ^ (Secondary.GetHashCode() * 397) ^ (Tertiary.GetHashCode() * 7919);
        }
    }
}
