// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Edits a conventional transducer (distances in metres, frequency in hertz).
    /// </summary>
    public interface IConventionalTransducerBuilder
    {
        /// <summary>
        /// Raised when a value of the transducer changes.
        /// </summary>
        event Action Changed;

        /// <summary>
        /// Serie of the transducer.
        /// </summary>
        IObservableValue<string> Serie { get; }

        /// <summary>
        /// Model of the transducer.
        /// </summary>
        IObservableValue<string> Model { get; }

        /// <summary>
        /// Identifier the user gives to the transducer (its serial number).
        /// </summary>
        IObservableValue<string> UserDefinedIdentifier { get; }

        /// <summary>
        /// Nominal frequency.
        /// </summary>
        IBoundedValue<double> Frequency { get; }

        /// <summary>
        /// Shape of the element.
        /// </summary>
        IObservableValue<Shape> ElementShape { get; }

        /// <summary>
        /// Diameter of a round element.
        /// </summary>
        IBoundedValue<double> ElementDiameter { get; }

        /// <summary>
        /// Length of a rectangular element.
        /// </summary>
        IBoundedValue<double> ElementLength { get; }

        /// <summary>
        /// Width of a rectangular element.
        /// </summary>
        IBoundedValue<double> ElementWidth { get; }

        /// <summary>
        /// Takes the values of a transducer.
        /// </summary>
        void Initialize(IConventionalTransducer transducer);
    }
}
