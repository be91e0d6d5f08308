using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Event arguments for formation type changed
    /// </summary>
    internal class FormationTypeEventArgs : EventArgs
    {
		#region Ctor

		/// <summary>
        /// Initializes a new instance of the <see cref="FormationTypeEventArgs"/> class.
        /// </summary>
        /// <param name="newFormationType">The new formation type.</param>
        /// <param name="oldFormationType">The old formation type.</param>
        public FormationTypeEventArgs(FormationType newFormationType, FormationType oldFormationType)
        {
            NewFormationType = newFormationType;
            OldFormationType = oldFormationType;
        }
		#endregion
		/// <summary>
        /// Gets the new formation type.
        /// </summary>
        /// <value>The new formation type.</value>
        public FormationType NewFormationType
        {
            get;
        }

        /// <summary>
        /// Gets the old formation type.
        /// </summary>
        /// <value>The old formation type.</value>
        public FormationType OldFormationType
        {
            get;
        }
    }

    /// <summary>
    /// The business distance cursor presenter.
    /// </summary>
    public sealed class DataCursor : ICursor, IDisposable
	{
		#region Properties
		/// <summary>
		/// Gets the position.
		/// </summary>
		/// <value>The position.</value>
		public INumericProperty<double> Position
		{
			get { return _position; }
		}
		#endregion
		#region Ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="DataCursor"/> class.
		/// </summary>
		/// <param name="inspectionEncoderPosition">
		/// The inspection encoder properties.
		/// </param>
		/// <param name="distanceDataCursor">
		/// Distance data Cursor.
		/// </param>
		/// <param name="probeOffset">
		/// The Probe offset.
		/// </param>
		public DataCursor(INumericProperty<double> inspectionEncoderPosition, IBoundedValue<double> distanceDataCursor, IObservableValue<double> probeOffset)
		{
			if (inspectionEncoderPosition == null)
			{
				throw new ArgumentNullException(nameof(inspectionEncoderPosition));
			}

			if (distanceDataCursor == null)
			{
				throw new ArgumentNullException(nameof(distanceDataCursor));
			}

			if (probeOffset == null)
			{
				throw new ArgumentNullException(nameof(probeOffset));
			}

			// The factor is taken once, from the unit probeOffset has at construction. It scales
			// the offset into CommonMetric.
			_offsetMeterConversionFactor = UnitUtils.GetConversionFactor(probeOffset.Unit, UnitType.CommonMetric);
			_inspectionEncoderPosition = inspectionEncoderPosition;
			_distanceCursorPositionValue = distanceDataCursor;
			_probeOffsetValue = probeOffset;

			// Set the numeric properties for the distance cursor
			InitializeDistanceCursorPosition(out _distanceCursorPositionProperty, out _unitConverter);

			// Until a state machine is given, Position follows the distance cursor property.
			// SwapCursorPositionSource chooses the source later.
			_position = new Tool.Property.NumericPropertyDecorator<double>(_distanceCursorPositionProperty);
			// A change of offset alters the converter's result, so it must trigger a converter
			// change.
			_probeOffsetValue.ValueChanged += OnProbeScanOffsetValueChanged;
		}
		/// <summary>
		///     Releases all resources used.
		/// </summary>
		public void Dispose()
		{
			// _stateMachine is null when SetStateMachine was never called with a non-null value.
			if (_stateMachine != null)
			{
				_stateMachine.StateChanged -= OnStateChanged;
			}

			_position?.Dispose();
            _distanceCursorPositionProperty?.Dispose();
			_probeOffsetValue.ValueChanged -= OnProbeScanOffsetValueChanged;
		}
		#endregion
		/// <summary>
		/// Set the State Machine
		/// </summary>
		/// <param name="stateMachine">State machine</param>
		public void SetStateMachine(IInternalStateMachine stateMachine)
		{
			// A null argument is ignored and keeps any state machine set earlier.
			if (stateMachine == null)
			{
				return;
			}
			_stateMachine = stateMachine;
			_stateMachine.StateChanged += OnStateChanged;
			SwapCursorPositionSource();
		}

		/// <summary>
		/// Change the Position source base on the probe offset value
		/// </summary>
		public void SwapCursorPositionSource()
		{
			if (_stateMachine == null)
			{
				return;
			}
			// In Acquisition, an encoder in DistanceFromFeedbackDevice is used directly and any
			// other encoder unit uses the distance cursor. Every other state uses the encoder
			// position.
			if (_stateMachine.CurrentState == State.Acquisition)
			{
				if (_inspectionEncoderPosition.Unit == UnitType.DistanceFromFeedbackDevice)
				{
					_position.SwapSource(_inspectionEncoderPosition);
					return;
				}
				_position.SwapSource(_distanceCursorPositionProperty);
				return;
			}
			_position.SwapSource(_inspectionEncoderPosition);
		}
		/// <summary>
		/// Initializes Cursor Position.
		/// </summary>
		/// <param name="dataCursorPosition">
		/// Updated Position.
		/// </param>
		/// <param name="unitConverter">
		/// The unit converter.
		/// </param>
		private void InitializeDistanceCursorPosition(out NumericProperty<double> dataCursorPosition, out CustomUnitConverter<double> unitConverter)
		{
			// The converter links the selected display distance unit to CommonMetric and applies
			// the probe offset in the two delegates.
			unitConverter = new CustomUnitConverter<double>(
				Tool.Units.Instance.DistanceUnitType.ChoiceValue.Value,
				UnitType.CommonMetric,
				ConvertInspectionCursorToGroupCursor,
				ConvertGroupCursorToInspectionCursor);

			// The distance cursor value is the source, with unit options for CommonMetricShort and
			// US. Values pass through the offset converter.
			dataCursorPosition = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(_distanceCursorPositionValue)
				.SetReadonly(false)
				.SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.CommonMetricShort, new[] { 0.01, 0.1, 1.0, 10.0 }, 1.0, 2)
				.AddUnitParameters(UnitType.US, new[] { 0.001, 0.05, 0.5, 1.0 }, 0.5, 3)
				.SetUnitConverter(unitConverter)
				.BuildResult("DataCursorPosition");

			dataCursorPosition.UpdateDebugInformation(GetType().FullName, "InitializeDistanceCursorPosition");
		}

		/// <summary>
		/// Converter for inspection cursor.
		/// </summary>
		/// <param name="valueInMeter">Value converted</param>
		/// <returns>result</returns>
		private double ConvertInspectionCursorToGroupCursor(double valueInMeter)
		{
			// A DistanceFromFeedbackDevice encoder takes no offset. Otherwise the offset in
			// CommonMetric is added. For example, 0.100 with an offset of 5 and a factor of 0.001
			// gives 0.105.
			if (_inspectionEncoderPosition.Unit == UnitType.DistanceFromFeedbackDevice)
			{
				return valueInMeter;
			}

			return valueInMeter + _probeOffsetValue.Value * _offsetMeterConversionFactor;
		}

		/// <summary>
		/// Converter for group cursor.
		/// </summary>
		/// <param name="valueInMeter">Value converted</param>
		/// <returns>result</returns>
		private double ConvertGroupCursorToInspectionCursor(double valueInMeter)
		{
			if (_inspectionEncoderPosition.Unit == UnitType.DistanceFromFeedbackDevice)
			{
				return valueInMeter;
			}

			// This subtracts the same term that ConvertInspectionCursorToGroupCursor adds, so
			// converting there and back returns the input.
			return valueInMeter - _probeOffsetValue.Value * _offsetMeterConversionFactor;
		}

		/// <summary>
		/// Called when the probe scan offset value changed.
		/// </summary>
		/// <param name="sender">Sender of the event.</param>
		/// <param name="args">Arguments.</param>
		private void OnProbeScanOffsetValueChanged(object sender, EventArgs args)
		{
			// The input value has not changed, so the change must be forced for displayed values
			// to pick up the new offset.
			_unitConverter.ForceRaiseChanged();
		}
		/// <summary>
		/// Sent by the internal state machine, detect state related change
		/// </summary>
		private void OnStateChanged()
		{
			SwapCursorPositionSource();
		}

		/// <summary>
		/// Cursor inspection position.
		/// </summary>
		private readonly INumericProperty<double> _inspectionEncoderPosition;

		/// <summary>
		/// Distance data Cursor Value.
		/// </summary>
		private readonly IBoundedValue<double> _distanceCursorPositionValue;

		/// <summary>
		/// Probe offset value
		/// </summary>
		private readonly IObservableValue<double> _probeOffsetValue;

		/// <summary>
		/// The Position
		/// </summary>
		private readonly Tool.Property.NumericPropertyDecorator<double> _position;

		/// <summary>
		/// Cursor Position presenter property
		/// </summary>
		private readonly NumericProperty<double> _distanceCursorPositionProperty;

		/// <summary>
		/// The state machine
		/// </summary>
		private IInternalStateMachine _stateMachine;

		#region Object Pool
		/// <summary>
		/// Offset convertion factor
		/// </summary>
		private readonly double _offsetMeterConversionFactor;

		/// <summary>
		/// Distance unit converter
		/// </summary>
		private readonly CustomUnitConverter<double> _unitConverter;
		#endregion
	}
}
