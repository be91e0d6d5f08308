// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits a phased array dual wedge (distances in metres, angles in degrees, velocity in metres per second).
    /// </summary>
    public interface IPhasedArrayDualWedgeBuilder
    {
        /// <summary>
        /// Serie of the wedge.
        /// </summary>
        IObservableValue<string> Serie { get; }

        /// <summary>
        /// Model of the wedge.
        /// </summary>
        IObservableValue<string> Model { get; }

        /// <summary>
        /// Identifier the user gives to the wedge (its serial number).
        /// </summary>
        IObservableValue<string> UserDefinedIdentifier { get; }

        /// <summary>
        /// Angle of the wedge.
        /// </summary>
        IBoundedValue<double> Angle { get; }

        /// <summary>
        /// Roof angle.
        /// </summary>
        IBoundedValue<double> RoofAngle { get; }

        /// <summary>
        /// Squint angle.
        /// </summary>
        IBoundedValue<double> SquintAngle { get; }

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        IBoundedValue<double> Velocity { get; }

        /// <summary>
        /// Height of the wedge.
        /// </summary>
        IBoundedValue<double> Height { get; }

        /// <summary>
        /// Length of the wedge.
        /// </summary>
        IBoundedValue<double> Length { get; }

        /// <summary>
        /// Width of the wedge.
        /// </summary>
        IBoundedValue<double> Width { get; }

        /// <summary>
        /// Distance between the pulser and the receiver.
        /// </summary>
        IBoundedValue<double> TransducerSeparation { get; }

        /// <summary>
        /// Whether the wedge is damped.
        /// </summary>
        IObservableValue<bool> Damping { get; }

        /// <summary>
        /// Offset of the first element.
        /// </summary>
        PhasedArrayWedgeOffsetBuilder OffsetBuilder { get; }

        /// <summary>
        /// Takes the values of a dual wedge.
        /// </summary>
        void Initialize(IPhasedArrayDualWedge dualWedge);
    }
}
