// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// An element of a phased array transducer.
    /// </summary>
    public class PhasedArrayElement : IPhasedArrayElement
    {
        /// <summary>
        /// Creates an element.
        /// </summary>
        public PhasedArrayElement()
        {
        }

        /// <summary>
        /// Creates a copy of an element.
        /// </summary>
        public PhasedArrayElement(IPhasedArrayElement other)
        {
            Number = other.Number;
            PrimaryIndex = other.PrimaryIndex;
            SecondaryIndex = other.SecondaryIndex;
            Enabled = other.Enabled;
        }

        /// <summary>
        /// Number of the element (from 0).
        /// </summary>
        public int Number { get; set; }

        /// <summary>
        /// Index of the element along the primary axis.
        /// </summary>
        public int PrimaryIndex { get; set; }

        /// <summary>
        /// Index of the element along the secondary axis.
        /// </summary>
        public int SecondaryIndex { get; set; }

        /// <summary>
        /// Whether the element fires and receives.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// The solid of the element, placed by its transducer's layout.
        /// </summary>
        public EquipmentShape Shape => Owner?.CreateElementShape(this);

        /// <summary>
        /// The transducer holding the element.
        /// </summary>
        internal PhasedArrayTransducer Owner { get; set; }

        /// <summary>
        /// Two elements are equal when their number, indexes and state are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PhasedArrayElement other && Number == other.Number && PrimaryIndex == other.PrimaryIndex && SecondaryIndex == other.SecondaryIndex
                && Enabled == other.Enabled;
        }

        /// <summary>
        /// Hash of the element.
        /// </summary>
        public override int GetHashCode()
        {
            return Number;
        }
    }
}
