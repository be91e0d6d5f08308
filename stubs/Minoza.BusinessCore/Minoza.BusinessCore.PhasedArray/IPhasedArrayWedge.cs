// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array wedge (distances in metres, angle in degrees, velocity in metres per second).
    /// </summary>
    public interface IPhasedArrayWedge
    {
        /// <summary>
        /// Serie of the wedge.
        /// </summary>
        string Serie { get; }

        /// <summary>
        /// Model of the wedge.
        /// </summary>
        string Model { get; }

        /// <summary>
        /// Identifier the user gives to the wedge (its serial number).
        /// </summary>
        string UserDefinedIdentifier { get; }

        /// <summary>
        /// Angle of the wedge.
        /// </summary>
        double Angle { get; }

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        double Velocity { get; }

        /// <summary>
        /// Height of the wedge.
        /// </summary>
        double Height { get; }

        /// <summary>
        /// Length of the wedge.
        /// </summary>
        double Length { get; }

        /// <summary>
        /// Width of the wedge.
        /// </summary>
        double Width { get; }

        /// <summary>
        /// Depth of the transducer pocket.
        /// </summary>
        double PocketDepth { get; }

        /// <summary>
        /// Offset of the first element.
        /// </summary>
        PhasedArrayWedgeOffset Offset { get; }

        /// <summary>
        /// The solid of the wedge.
        /// </summary>
        EquipmentShape Shape { get; }

        /// <summary>
        /// The wedge seen from the top.
        /// </summary>
        EquipmentContour TopContour { get; }

        /// <summary>
        /// The wedge seen from the side.
        /// </summary>
        EquipmentContour SideContour { get; }
    }
}
