// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Edits a conventional wedge (angles in degrees, delay in seconds, velocity in metres per second).
    /// </summary>
    public interface IConventionalWedgeBuilder
    {
        /// <summary>
        /// Raised when a value of the wedge changes.
        /// </summary>
        event Action Changed;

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
        /// Refracted angle in the part.
        /// </summary>
        IBoundedValue<double> Angle { get; }

        /// <summary>
        /// Angle of the wedge itself.
        /// </summary>
        IBoundedValue<double> WedgeAngle { get; }

        /// <summary>
        /// Time of flight through the wedge.
        /// </summary>
        IBoundedValue<double> Delay { get; }

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        IBoundedValue<double> Velocity { get; }

        /// <summary>
        /// Wave type in the part.
        /// </summary>
        IObservableValue<WaveType> WaveType { get; }

        /// <summary>
        /// Offset of the exit point.
        /// </summary>
        ConventionalWedgeOffsetBuilder OffsetBuilder { get; }

        /// <summary>
        /// Takes the values of a wedge.
        /// </summary>
        void Initialize(IConventionalWedge wedge);

        /// <summary>
        /// The wedge from the current values.
        /// </summary>
        ConventionalWedge BuildResult();
    }
}
