// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The gains of a group, in dB: the total gain is the acquisition gain plus the soft gain plus the adjustment gain.
    /// </summary>
    internal sealed class GroupGain : IGroupGain
    {
        private readonly BoundedValue<double> _totalGain;
        private bool _updating;

        /// <summary>
        /// Creates the gains of a group.
        /// </summary>
        internal GroupGain(double acquisitionGain)
        {
            AcquisitionGain = ValueFactory.Bounded(acquisitionGain, 0.0, 80.0, 0.1, UnitType.Decibel);
            SoftGain = ValueFactory.Bounded(0.0, -20.0, 20.0, 0.1, UnitType.Decibel);
            AdjustmentGain = ValueFactory.Bounded(0.0, -20.0, 20.0, 0.1, UnitType.Decibel);
            ReferenceGain = ValueFactory.Bounded(0.0, 0.0, 80.0, 0.1, UnitType.Decibel);
            HasAReferenceGain = ValueFactory.Observable(false);
            _totalGain = ValueFactory.Bounded(acquisitionGain, -40.0, 120.0, 0.1, UnitType.Decibel);
            AcquisitionGain.ValueChanged += OnPartChanged;
            SoftGain.ValueChanged += OnPartChanged;
            AdjustmentGain.ValueChanged += OnPartChanged;
            _totalGain.ValueChanged += OnTotalGainChanged;
        }

        /// <inheritdoc />
        public IBoundedValue<double> AcquisitionGain { get; }

        /// <inheritdoc />
        public IBoundedValue<double> SoftGain { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ReferenceGain { get; }

        /// <inheritdoc />
        public IObservableValue<bool> HasAReferenceGain { get; }

        /// <inheritdoc />
        public IBoundedValue<double> AdjustmentGain { get; }

        /// <inheritdoc />
        public IBoundedValue<double> TotalGain => _totalGain;

        private void OnPartChanged(object sender, EventArgs e)
        {
            if (_updating)
            {
                return;
            }

            _updating = true;
            _totalGain.Value = AcquisitionGain.Value + SoftGain.Value + AdjustmentGain.Value;
            _updating = false;
        }

        private void OnTotalGainChanged(object sender, EventArgs e)
        {
            if (_updating)
            {
                return;
            }

            // A total gain asked for moves the acquisition gain.
            _updating = true;
            AcquisitionGain.Value = _totalGain.Value - SoftGain.Value - AdjustmentGain.Value;
            _totalGain.Value = AcquisitionGain.Value + SoftGain.Value + AdjustmentGain.Value;
            _updating = false;
        }
    }
}
