// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional (single element) transducer: a round or a rectangular element (distances in metres).
    /// </summary>
    public interface IConventionalTransducer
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
        /// Nominal frequency.
        /// </summary>
        double Frequency { get; }

        /// <summary>
        /// The round element, or null.
        /// </summary>
        ConventionalRoundElement RoundElement { get; }

        /// <summary>
        /// The rectangular element, or null.
        /// </summary>
        ConventionalRectangularElement RectangularElement { get; }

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

        /// <summary>
        /// Whether this is the "Unknown" transducer a connector starts with.
        /// </summary>
        bool IsUnknown();
    }
}
