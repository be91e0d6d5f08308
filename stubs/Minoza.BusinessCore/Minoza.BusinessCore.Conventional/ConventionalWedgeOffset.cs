// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// The offset of a conventional wedge (its exit point from the wedge reference), in metres.
    /// </summary>
    public class ConventionalWedgeOffset
    {
        /// <summary>
        /// Primary offset of a wedge of no size (just behind its front).
        /// </summary>
        public const double DefaultPrimaryOffsetInMeter = -0.000001;

        /// <summary>
        /// Creates a zero offset.
        /// </summary>
        public ConventionalWedgeOffset()
        {
        }

        /// <summary>
        /// Creates a copy of an offset.
        /// </summary>
        public ConventionalWedgeOffset(ConventionalWedgeOffset other)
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
            return obj is ConventionalWedgeOffset other && Primary == other.Primary && Secondary == other.Secondary && Tertiary == other.Tertiary;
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
