// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// An element of a phased array transducer.
    /// </summary>
    public interface IPhasedArrayElement
    {
        /// <summary>
        /// Number of the element (from 0).
        /// </summary>
        int Number { get; }

        /// <summary>
        /// Index of the element along the primary axis.
        /// </summary>
        int PrimaryIndex { get; }

        /// <summary>
        /// Index of the element along the secondary axis.
        /// </summary>
        int SecondaryIndex { get; }

        /// <summary>
        /// Whether the element fires and receives.
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// The solid of the element on its transducer, or null when the element has no transducer.
        /// </summary>
        EquipmentShape Shape { get; }
    }
}
