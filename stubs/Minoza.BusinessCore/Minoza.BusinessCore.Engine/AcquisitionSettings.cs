// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The acquisition settings: the rate asked for is the rate applied.
    /// </summary>
    internal sealed class AcquisitionSettings : IAcquisitionSettings
    {
        /// <summary>
        /// Creates the settings.
        /// </summary>
        internal AcquisitionSettings()
        {
            Rate = ValueFactory.Bounded(60.0, 1.0, 10000.0, 1.0, UnitType.Hertz);
            AppliedRate = ValueFactory.Bounded(60.0, 1.0, 10000.0, 1.0, UnitType.Hertz);
            OfflineAppliedRate = ValueFactory.Bounded(60.0, 1.0, 10000.0, 1.0, UnitType.Hertz);
            PulseRepetitionFrequency = ValueFactory.Bounded(60.0, 1.0, 20000.0, 1.0, UnitType.Hertz);
            InterleaveEnabled = ValueFactory.Observable(false);
            Rate.ValueChanged += (sender, e) =>
            {
                AppliedRate.Value = Rate.Value;
                OfflineAppliedRate.Value = Rate.Value;
                PulseRepetitionFrequency.Value = Rate.Value;
            };
        }

        /// <inheritdoc />
        public IBoundedValue<double> Rate { get; }

        /// <inheritdoc />
        public IBoundedValue<double> AppliedRate { get; }

        /// <inheritdoc />
        public IBoundedValue<double> OfflineAppliedRate { get; }

        /// <inheritdoc />
        public IBoundedValue<double> PulseRepetitionFrequency { get; }

        /// <inheritdoc />
        public IObservableValue<bool> InterleaveEnabled { get; }
    }
}
