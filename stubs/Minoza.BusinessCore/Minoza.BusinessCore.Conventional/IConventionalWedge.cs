// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional wedge (distances in metres, angles in degrees, delay in seconds, velocity in metres per second).
    /// </summary>
    public interface IConventionalWedge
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
        /// Refracted angle in the part.
        /// </summary>
        double Angle { get; }

        /// <summary>
        /// Angle of the wedge itself.
        /// </summary>
        double WedgeAngle { get; }

        /// <summary>
        /// Time of flight through the wedge.
        /// </summary>
        double Delay { get; }

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        double Velocity { get; }

        /// <summary>
        /// Wave type in the part.
        /// </summary>
        WaveType WaveType { get; }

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
        /// Depth of the element in the wedge.
        /// </summary>
        double Inset { get; }

        /// <summary>
        /// Offset of the exit point.
        /// </summary>
        ConventionalWedgeOffset Offset { get; }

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

        /// <summary>
        /// Whether this is the "Unknown" wedge a connector starts with.
        /// </summary>
        bool IsUnknown();
    }
}
