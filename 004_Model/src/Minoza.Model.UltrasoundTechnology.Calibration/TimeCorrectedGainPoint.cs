using System;
using System.ComponentModel;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// A point of a time corrected gain curve being edited: its position along the beam, its gain and whether it is
    /// selected to be deleted.
    /// </summary>
    internal sealed class TimeCorrectedGainPoint : ISizingPointEditor, IDisposable
    {
        private readonly BoundedValue<double> _position;
        private readonly BoundedValue<double> _gain;
        private readonly ObservableValue<bool> _isSelectedForDeletion;
        private readonly NumericProperty<double> _positionProperty;
        private readonly NumericProperty<double> _gainProperty;
        private readonly ValueProperty<bool> _isSelectedForDeletionProperty;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeCorrectedGainPoint"/> class.
        /// </summary>
        /// <param name="position">The position, in the units of the engine.</param>
        /// <param name="gain">The gain, in dB.</param>
        /// <param name="positionConverter">Converts the position from the units of the engine to the units shown.</param>
        /// <param name="isReadOnly">Whether the point can only be read.</param>
        public TimeCorrectedGainPoint(double position, double gain, IUnitConverter<double> positionConverter, bool isReadOnly = false)
        {
            _position = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetUnlimitedBoundary().SetValue(position).BuildResult(nameof(Position));
            _gain = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetUnlimitedBoundary().SetValue(gain).BuildResult(nameof(Value));
            _isSelectedForDeletion = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().SetValue(false).BuildResult(nameof(IsSelectedForDeletion));

            _positionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(_position).SetUnitConverter(positionConverter).SetReadonly(isReadOnly).BuildResult(nameof(Position));
            _gainProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(_gain).SetReadonly(isReadOnly).BuildResult(nameof(Value));
            _isSelectedForDeletionProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().SetSourceValue(_isSelectedForDeletion).SetReadOnly(isReadOnly).BuildResult(nameof(IsSelectedForDeletion));

            _position.ValueChanged += OnPositionChanged;
            _gain.ValueChanged += OnGainChanged;
            _isSelectedForDeletion.ValueChanged += OnIsSelectedForDeletionChanged;
        }

        /// <summary>
        /// Occurs when the position, the gain or the deletion selection of the point changes; the property name is
        /// the one of the point property that changed.
        /// </summary>
        public event PropertyChangedEventHandler PointPropertiesChanged;

        /// <inheritdoc />
        public INumericProperty<double> Position => _positionProperty;

        /// <inheritdoc />
        public INumericProperty<double> Value => _gainProperty;

        /// <inheritdoc />
        public IValueProperty<bool> IsSelectedForDeletion => _isSelectedForDeletionProperty;

        /// <summary>
        /// Sets the position, in the units of the engine, and the converter to the units shown.
        /// </summary>
        public void SetSource(double position, double gain, IUnitConverter<double> positionConverter)
        {
            _positionProperty.Swap(_position, positionConverter);
            _position.SetValue(position);
            _gain.SetValue(gain);
        }

        /// <inheritdoc />
        public void Dispose()
        {
            _position.ValueChanged -= OnPositionChanged;
            _gain.ValueChanged -= OnGainChanged;
            _isSelectedForDeletion.ValueChanged -= OnIsSelectedForDeletionChanged;
            _positionProperty.Dispose();
            _gainProperty.Dispose();
            _isSelectedForDeletionProperty.Dispose();
        }

        private void OnPositionChanged(object sender, EventArgs e)
        {
            PointPropertiesChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Position)));
        }

        private void OnGainChanged(object sender, EventArgs e)
        {
            PointPropertiesChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
        }

        private void OnIsSelectedForDeletionChanged(object sender, EventArgs e)
        {
            PointPropertiesChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsSelectedForDeletion)));
        }
    }
}
