using System;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using BaseUtil.Net.Utilities;
using Minoza.BusinessCore;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Business wrapper to ascan window. Wraps the business ascan window providing a Start and Range business presenter and a way to request updates to the ascan window.
    /// </summary>
    internal sealed class ContextAscanWindowReader : IAscanWindowReader, IDisposable
	{
		#region public properties
		/// <summary>
		/// Gets the start.
		/// </summary>
		/// <value>
		/// The start.
		/// </value>
		public INumericProperty<double> Start
		{
			get { return _start; }
		}

		/// <summary>
		/// Gets the range.
		/// </summary>
		/// <value>
		/// The range.
		/// </value>
		public INumericProperty<double> Range
		{
			get { return _range; }
		}
		#endregion public properties
		#region Static data
		/// <summary>
		/// The metric increment values.
		/// </summary>
		private static readonly double[] MetricIncrements = new[] { 0.01, 1.0, 5.0, 10.0, 50.0 };

		/// <summary>
		/// The imperial increment values.
		/// </summary>
		private static readonly double[] ImperialIncrements = new[] { 0.001, 0.5, 1.0, 5.0, 10.0 };

		/// <summary>
		/// The time increment options.
		/// </summary>
		private static readonly double[] TimeIncrements = new[] { 0.01, 1.0, 5.0, 10.0, 50.0 };

		#endregion

		#region Ctor
		/// <summary>
		/// Initializes a new instance of the <see cref="ContextAscanWindowReader"/> class.
		/// </summary>
		/// <param name="businessContext">The business context.</param>
		/// <param name="aScanWindow">The model window (for color and ultrasound correction type).</param>
		/// <param name="totalVelocity">The total velocity.</param>
		public ContextAscanWindowReader(Minoza.BusinessCore.IContext businessContext, IInternalAScanWindow aScanWindow, IBoundedValue<double> totalVelocity)
		{
			// The lock is built on the shared property-changed lock, and the builder below uses
			// it.
			_notificationLock = new NotificationLock(NotificationLockProvider.Instance.PropertyChangedLock);
			_businessContext = businessContext;
			_aScanWindow = aScanWindow;
			// The subscription keeps the Start and Range colors in step with the unit color
			// setting.
			if (_aScanWindow != null)
			{
				_aScanWindow.UltrasoundUnitTypeSettings.UnitColor.ValueChanged += OnUnitColorValueChanged;
			}

			using (BuilderUtils.CreateNumericPropertyBuilder(out NumericPropertyBuilder<double> builder, _notificationLock))
			{
				// The converter must exist before Start and Range are built, because both read its
				// TargetUnit and use it as their unit converter.
				this.InitializeUnitConverters(out _ascanWindowUnitConverter, totalVelocity);

				// The first color comes from the correction type. Later colors come from
				// OnUnitColorValueChanged.
				this.InitializeStart(out _start, businessContext.AscanWindow.StartInDepth, builder, this._aScanWindow.UltrasoundCorrectionType.Value);
				this.InitializeRange(out _range, businessContext.AscanWindow.RangeInDepth, builder, this._aScanWindow.UltrasoundCorrectionType.Value);
			}
		}
		#endregion
		#region Methods
		/// <summary>
		/// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
		/// </summary>
		public void Dispose()
		{
			// Handlers are detached first. The lock is disposed after the properties that were
			// built with it.
			if (_aScanWindow != null)
			{
				_aScanWindow.UltrasoundUnitTypeSettings.UnitColor.ValueChanged -= OnUnitColorValueChanged;
			}

			_ascanWindowUnitConverter?.Dispose();
			_start?.Dispose();
			_range?.Dispose();
			_notificationLock?.Dispose();
		}
		#endregion Methods
		#region Private method
		/// <summary>
		/// Sets the start value.
		/// </summary>
		/// <param name="value">The start value.</param>
		private void SetStart(double value)
		{
			// The whole window is sent again with the current Range, point quantity, automatic
			// flag and refracted angle, so only Start changes.
			this._aScanWindow.SetWindow(value, this.Range.Value, this._aScanWindow.PointQuantity.Value, this._aScanWindow.AutomaticPointQuantity.Value, this._businessContext.BeamPositioning.RefractedAngle.Value);
		}

		/// <summary>
		/// Sets the range value.
		/// </summary>
		/// <param name="value">The range value.</param>
		private void SetRange(double value)
		{
			// The whole window is sent again with the current Start, so only Range changes.
			this._aScanWindow.SetWindow(this.Start.Value, value, this._aScanWindow.PointQuantity.Value, this._aScanWindow.AutomaticPointQuantity.Value, this._businessContext.BeamPositioning.RefractedAngle.Value);
		}

		/// <summary>
		/// Initializes the start property.
		/// </summary>
		/// <param name="numericProperty">The initialized property.</param>
		/// <param name="boundedValue">The business start.</param>
		/// <param name="builder">The builder.</param>
		/// <param name="ultrasoundCorrectionType">Type of the ultrasound correction.</param>
		private void InitializeStart(out NumericProperty<double> numericProperty, IBoundedValue<double> boundedValue, NumericPropertyBuilder<double> builder,
			UltrasoundCorrectionType ultrasoundCorrectionType)
		{
			// The builder is reset first because the same builder instance builds both Start and
			// Range.
			numericProperty = builder.Reset()
			   .SetSourceValue(boundedValue)
			   .SetUnit(this._ascanWindowUnitConverter.UltrasoundUnitConverter.TargetUnit)
			   .AddUnitParameters(UnitType.CommonMetricShort, MetricIncrements, 1.0, 2)
			   .AddUnitParameters(UnitType.US, ImperialIncrements, 1.0, 3)
			   .AddUnitParameters(UnitType.Time, TimeIncrements, 1.0, 2)
			   .SetColor(AScanWindow.GetColorAccordingToUltrasoundCorrectionType(ultrasoundCorrectionType))
			   .SetUnitConverter(this._ascanWindowUnitConverter.UltrasoundUnitConverter)
			   .SetDelegatedSetter(SetStart, true)
			   .BuildResult("Start");

			numericProperty.UpdateDebugInformation(GetType().FullName, "InitializeStart");
		}

		/// <summary>
		/// Initializes the range property.
		/// </summary>
		/// <param name="numericProperty">The initialized property.</param>
		/// <param name="boundedValue">The business range.</param>
		/// <param name="builder">The builder.</param>
		/// <param name="ultrasoundCorrectionType">Type of the ultrasound correction.</param>
		private void InitializeRange(out NumericProperty<double> numericProperty, IBoundedValue<double> boundedValue, NumericPropertyBuilder<double> builder, UltrasoundCorrectionType ultrasoundCorrectionType)
		{
			numericProperty = builder.Reset()
			   .SetSourceValue(boundedValue)
			   .SetUnit(this._ascanWindowUnitConverter.UltrasoundUnitConverter.TargetUnit)
			   .AddUnitParameters(UnitType.CommonMetricShort, MetricIncrements, 1.0, 2)
			   .AddUnitParameters(UnitType.US, ImperialIncrements, 1.0, 3)
			   .AddUnitParameters(UnitType.Time, TimeIncrements, 1.0, 2)
			   .SetColor(AScanWindow.GetColorAccordingToUltrasoundCorrectionType(ultrasoundCorrectionType))
			   .SetUnitConverter(this._ascanWindowUnitConverter.UltrasoundUnitConverter)
			   .SetDelegatedSetter(SetRange, true)
			   .BuildResult("Range");

			numericProperty.UpdateDebugInformation(GetType().FullName, "InitializeRange");
		}

		/// <summary>
		/// Initializes the unit converters.
		/// </summary>
		/// <param name="ascanWindowUnitConverter">The ascan window unit converter.</param>
		/// <param name="totalVelocity">The total velocity.</param>
		private void InitializeUnitConverters(out ModelUltrasoundUnitConverter ascanWindowUnitConverter, IObservableValue<double> totalVelocity)
		{
			// The refracted angle is passed as a bounded value, not as a number, so the converter
			// uses the current angle.
			IBoundedValue<double> angle = _businessContext.BeamPositioning.RefractedAngle;

			// Business values are in the unit of StartInDepth. The conversion uses total velocity,
			// the probe-front corrected path and the refracted angle.
			ascanWindowUnitConverter = new ModelUltrasoundUnitConverter(
				_aScanWindow.UltrasoundUnitTypeSettings.UltrasoundCorrectionTypeValue,
				totalVelocity,
				_businessContext.AscanWindow.StartInDepth.Unit,
				UltrasoundFoundation.PathCorrectionType.ProbeFrontCorrectedPath,
				UltrasoundFoundation.AngleCorrectionType.RefractedAngle,
				angle);
		}

		/// <summary>
		/// Called when unit color value is changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The e.</param>
		private void OnUnitColorValueChanged(object sender, EventArgs e)
		{
			// Start and Range always share the same color.
			Color newDistanceValuesColor = this._aScanWindow.UltrasoundUnitTypeSettings.UnitColor.Value;
			_start.Color = newDistanceValuesColor;
			_range.Color = newDistanceValuesColor;
		}
		#endregion Private method
		#region members
		/// <summary>
		/// The start property.
		/// </summary>
		private readonly NumericProperty<double> _start;

		/// <summary>
		/// The range property.
		/// </summary>
		private readonly NumericProperty<double> _range;

		/// <summary>
		/// The model representation.
		/// </summary>
		private readonly IInternalAScanWindow _aScanWindow;

		/// <summary>
		/// Handles business units to ultrasound units converter.
		/// </summary>
		private readonly ModelUltrasoundUnitConverter _ascanWindowUnitConverter;

		/// <summary>
		/// Business context reference.
		/// </summary>
		private readonly Minoza.BusinessCore.IContext _businessContext;

		/// <summary>
		/// The notification lock.
		/// </summary>
		private readonly NotificationLock _notificationLock;
		#endregion
	}
}
