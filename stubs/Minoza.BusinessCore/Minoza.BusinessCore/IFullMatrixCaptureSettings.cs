// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using Minoza.BusinessCore.FullMatrixCapture;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The acquisition settings of a full matrix capture group.
    /// </summary>
    public interface IFullMatrixCaptureSettings
    {
        /// <summary>Gets the pulser frequency.</summary>
        IBoundedValue<double> PulserFrequency { get; }

        /// <summary>Gets the pulse width.</summary>
        IBoundedValue<double> PulseWidth { get; }

        /// <summary>Gets the filter of the receiver.</summary>
        IChoiceValue<Filter.FilterInfo> Filter { get; }

        /// <summary>Gets whether the TFM envelope is computed.</summary>
        IObservableValue<bool> TFMEnvelopeEnabled { get; }

        /// <summary>Gets the sparsity of the transmission matrix.</summary>
        IChoiceValue<TxMatrixSparsityType> TxMatrixSparsity { get; }
    }
}
