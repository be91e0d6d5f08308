// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.FullMatrixCapture;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The acquisition settings of a full matrix capture group.
    /// </summary>
    internal sealed class FullMatrixCaptureSettings : IFullMatrixCaptureSettings
    {
        /// <summary>
        /// Creates the settings for a probe of a frequency, in hertz.
        /// </summary>
        internal FullMatrixCaptureSettings(double frequency)
        {
            PulserFrequency = ValueFactory.Bounded(frequency, 0.5e6, 20e6, 0.01e6, UnitType.Hertz);
            PulseWidth = ValueFactory.Bounded(Math.Round(0.5 / frequency * 1e9 / 2.5) * 2.5, 25.0, 500.0, 2.5, UnitType.Nanosecond);
            Filter = ValueFactory.Choice(Filters.None, Filters.All);
            TFMEnvelopeEnabled = ValueFactory.Observable(true);
            TxMatrixSparsity = ValueFactory.Choice(default(TxMatrixSparsityType), (TxMatrixSparsityType[])Enum.GetValues(typeof(TxMatrixSparsityType)));
        }

        /// <inheritdoc />
        public IBoundedValue<double> PulserFrequency { get; }

        /// <inheritdoc />
        public IBoundedValue<double> PulseWidth { get; }

        /// <inheritdoc />
        public IChoiceValue<Filter.FilterInfo> Filter { get; }

        /// <inheritdoc />
        public IObservableValue<bool> TFMEnvelopeEnabled { get; }

        /// <inheritdoc />
        public IChoiceValue<TxMatrixSparsityType> TxMatrixSparsity { get; }
    }
}
