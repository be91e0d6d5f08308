// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The acquisition settings: the rate asked for is applied as far as the pulse repetition frequency allows, each cycle
    /// firing every beam once (applied rate = min(rate, PRF / beams)); the PRF is the one the model sets.
    /// </summary>
    internal sealed class AcquisitionSettings : IAcquisitionSettings
    {
        private readonly Func<int> _pulsesPerCycle;

        /// <summary>
        /// Creates the settings; <paramref name="pulsesPerCycle"/> gives the number of beams a cycle fires.
        /// </summary>
        internal AcquisitionSettings(Func<int> pulsesPerCycle)
        {
            _pulsesPerCycle = pulsesPerCycle;
            Rate = ValueFactory.Bounded(60.0, 1.0, 10000.0, 1.0, UnitType.Hertz);
            AppliedRate = ValueFactory.Bounded(60.0, 1.0, 10000.0, 1.0, UnitType.Hertz);
            OfflineAppliedRate = ValueFactory.Bounded(60.0, 1.0, 10000.0, 1.0, UnitType.Hertz);
            PulseRepetitionFrequency = ValueFactory.Bounded(20000.0, 1.0, 20000.0, 1.0, UnitType.Hertz);
            InterleaveEnabled = ValueFactory.Observable(false);
            Rate.ValueChanged += (sender, e) => Update();
            PulseRepetitionFrequency.ValueChanged += (sender, e) => Update();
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

        /// <summary>
        /// Applies the rate again, with the beams the groups fire now.
        /// </summary>
        internal void Update()
        {
            double applied = Math.Min(Rate.Value, PulseRepetitionFrequency.Value / Math.Max(1, _pulsesPerCycle()));
            AppliedRate.Value = applied;
            OfflineAppliedRate.Value = applied;
        }
    }
}
