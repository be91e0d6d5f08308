// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array dual wedge: pulser and receiver side by side (distances in metres, angles in degrees, velocity
    /// in metres per second).
    /// </summary>
    public interface IPhasedArrayDualWedge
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
        /// Configuration of the pulser and receiver paths.
        /// </summary>
        ProbeConfigurationType ConfigurationType { get; }

        /// <summary>
        /// Angle of the wedge.
        /// </summary>
        double Angle { get; }

        /// <summary>
        /// Roof angle.
        /// </summary>
        double RoofAngle { get; }

        /// <summary>
        /// Squint angle.
        /// </summary>
        double SquintAngle { get; }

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
        /// Distance between the pulser and the receiver.
        /// </summary>
        double TransducerSeparation { get; }

        /// <summary>
        /// Whether the wedge is damped.
        /// </summary>
        bool Damping { get; }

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
