// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The velocity a group uses for one wave type: starts at the material velocity; the offset and the custom state
    /// follow the difference between both.
    /// </summary>
    public sealed class GroupVelocity : IVelocity, IDisposable
    {
        private readonly IObservableValue<double> _materialVelocity;
        private readonly BoundedValue<double> _totalVelocity;
        private readonly BoundedValue<double> _offset;
        private readonly ObservableValue<bool> _isCustomVelocity;

        /// <summary>
        /// Creates the velocity of a group from the material velocity <paramref name="materialVelocity"/>.
        /// </summary>
        public GroupVelocity(IObservableValue<double> materialVelocity)
        {
            _materialVelocity = materialVelocity ?? throw new ArgumentNullException(nameof(materialVelocity));
            _totalVelocity = SpecimenValues.Create(materialVelocity.Value, 1.0, 20000.0, 0.01, UnitType.MeterPerSecond, nameof(TotalVelocity));
            _offset = SpecimenValues.CreateDelegated(() => _totalVelocity.Value - _materialVelocity.Value,
                value => _totalVelocity.Value = _materialVelocity.Value + value, -20000.0, 20000.0, UnitType.MeterPerSecond, nameof(Offset));
            _isCustomVelocity = new BaseUtil.Net.Value.Builder.ObservableValueBuilder<bool>(nameof(GroupVelocity))
                .SetValue(() => Math.Abs(_offset.Value) > 1e-9)
                .SetReadOnly(true)
                .BuildResult(nameof(IsCustomVelocity));
            _totalVelocity.ValueChanged += OnVelocityChanged;
            _materialVelocity.ValueChanged += OnVelocityChanged;
        }

        /// <inheritdoc/>
        public IBoundedValue<double> TotalVelocity => _totalVelocity;

        /// <inheritdoc/>
        public IBoundedValue<double> Offset => _offset;

        /// <inheritdoc/>
        public IObservableValue<bool> IsCustomVelocity => _isCustomVelocity;

        /// <inheritdoc/>
        public void Reset()
        {
            _totalVelocity.Value = _materialVelocity.Value;
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _materialVelocity.ValueChanged -= OnVelocityChanged;
            _totalVelocity.Dispose();
            _offset.Dispose();
            _isCustomVelocity.Dispose();
        }

        private void OnVelocityChanged(object sender, EventArgs e)
        {
            _offset.NotifyValuePropertyChanged();
            _isCustomVelocity.NotifyValuePropertyChanged();
        }
    }
}
