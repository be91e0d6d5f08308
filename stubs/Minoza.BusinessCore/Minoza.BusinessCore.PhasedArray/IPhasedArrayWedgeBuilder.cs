// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits a phased array wedge (distances in metres, angle in degrees, velocity in metres per second).
    /// </summary>
    public interface IPhasedArrayWedgeBuilder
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
        /// Offset of the first element.
        /// </summary>
        PhasedArrayWedgeOffsetBuilder OffsetBuilder { get; }

        /// <summary>
        /// Takes the values of a wedge.
        /// </summary>
        void Initialize(IPhasedArrayWedge wedge);
    }
}
