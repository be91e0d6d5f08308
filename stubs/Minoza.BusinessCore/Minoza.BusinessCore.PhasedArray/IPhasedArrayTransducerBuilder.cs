// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits a phased array transducer (distances in metres, frequency in hertz).
    /// </summary>
    public interface IPhasedArrayTransducerBuilder
    {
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
        /// Layout along the primary axis.
        /// </summary>
        PhasedArrayAxisLayoutBuilder PrimaryAxisBuilder { get; }

        /// <summary>
        /// Layout along the secondary axis.
        /// </summary>
        PhasedArrayAxisLayoutBuilder SecondaryAxisBuilder { get; }

        /// <summary>
        /// Number of elements on both axes (setting it sets the primary quantity).
        /// </summary>
        IBoundedValue<int> TotalElementQuantity { get; }
    }
}
