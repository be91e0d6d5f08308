using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Diagnostic;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using IContextCollection = Minoza.Model.UltrasoundTechnology.IContextCollection;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
	/// <summary>
	/// The base class for any section in a <see cref = "SensitivityWedgeDelayCalibration" />.
	/// </summary>
	internal abstract class SensitivityWedgeDelaySectionBase
	{
		private readonly IReferenceAmplitudeSetter _referenceAmplitudeSetter;
		private readonly Func<double> _businessReferenceAmplitudeGetter;
		private readonly IGate _gateA;
		/// <summary>
		/// Always true in this class, so fullReadOnlyNeeded in UpdateAvailabilityAndReadOnly equals
		/// IsReadOnly.
		/// </summary>
		private readonly bool _isAllAngle;

		private readonly Tool.Property.NumericPropertyDecorator<double> _referenceAmplitudeDecorator;
		private readonly Tool.Property.NumericPropertyDecorator<double> _compensationGainDecorator;
		private readonly Tool.Property.NumericPropertyDecorator<double> _gainDecorator;
		private readonly Tool.Property.NumericPropertyDecorator<double> _ascanStartDecorator;
		private readonly Tool.Property.NumericPropertyDecorator<double> _ascanRangeDecorator;
		private readonly Tool.Property.NumericPropertyDecorator<double> _gateAThresholdDecorator;

		private CalibrationContextSelector _firstContextSelector;
		private CalibrationContextSelector _lastContextSelector;
		private readonly ObservableValue<bool> _isAutoSetToReferenceAvailable;

		/// <summary>
		/// Initializes a new instance of the <see cref = "SensitivityWedgeDelaySectionBase" /> class.
		/// </summary>
		/// <param name = "referenceAmplitude">
		/// The value to show and edit.
		/// </param>
		/// <param name = "businessReferenceAmplitudeGetter">
		/// The business property getter for the reference amplitude from over cscan.
		/// </param>
		/// <param name = "referenceAmplitudeSetter">
		/// The reference amplitude setter.
		/// </param>
		/// <param name = "calibrationService">
		/// The calibration service.
		/// </param>
		/// <param name = "contexts">
		/// The contexts to select first and last context of the section.
		/// </param>
		/// <param name = "generalGain">
		/// The general gain.
		/// </param>
		/// <param name = "gateA">
		/// Gate A.
		/// </param>
		/// <param name = "businessCompensationGainInputs">
		/// The business properties necessary to actually calculate compensation gain.
		/// </param>
		/// <param name = "ascanStart">
		/// The ascan start.
		/// </param>
		/// <param name = "ascanRange">
		/// The ascan range.
		/// </param>
		/// <param name = "referenceAmplitudeGateSourceDataId">
		/// The reference amplitude gate source data id.
		/// </param>
		/// <param name = "sectionIndex">
		/// The sequential index we give the section. Used in identifying in UI the reference blocks to use.
		/// </param>
		/// <param name = "groupId">
		/// The group Id.
		/// </param>
		protected SensitivityWedgeDelaySectionBase(
			INumericProperty<double> referenceAmplitude,
			Func<double> businessReferenceAmplitudeGetter,
			IReferenceAmplitudeSetter referenceAmplitudeSetter,
			ICalibrationService calibrationService,
			IContextCollection contexts,
			INumericProperty<double> generalGain,
			IGate gateA,
			ICompensationGainInputs businessCompensationGainInputs,
			INumericProperty<double> ascanStart,
			INumericProperty<double> ascanRange,
			CScanDataIdentifier referenceAmplitudeGateSourceDataId,
			int sectionIndex,
			Layout.Configuration.IBusinessPipelineConfigurator businessPipelineConfigurator,
			uint groupId)
		{
			// Only these arguments are null-checked. gateA is dereferenced just below, so a null
			// gate fails there.
			if (calibrationService == null)
			{
				throw new ArgumentNullException("calibrationService");
			}
			if (businessReferenceAmplitudeGetter == null)
			{
				throw new ArgumentNullException("businessReferenceAmplitudeGetter");
			}

			// Only allow to calibrate with activated gate
			if (!gateA.IsEnabled.Value)
			{
				throw new ArgumentException("Cannot use source gate as it is not activated.");
			}

			this._businessReferenceAmplitudeGetter = businessReferenceAmplitudeGetter;
			this._referenceAmplitudeSetter = referenceAmplitudeSetter;
			this.ReferenceAmplitudeGateSourceDataId = referenceAmplitudeGateSourceDataId;
			this.CalibrationService = calibrationService;

			this._gateA = gateA;

			this._isAllAngle = true;
			this.SectionIndex = sectionIndex;

			var valueBuilderFactory = ValueBuilderPool.Instance;
			var propertyBuilderFactory = PropertyBuilderPool.Instance;

			// The reference amplitude's availability is forced off at construction and is never
			// turned back on in this class.
			this._referenceAmplitudeDecorator = new Tool.Property.NumericPropertyDecorator<double>(referenceAmplitude);
			this._referenceAmplitudeDecorator.OverrideAvailability(false);

			var flawDrop6dbMaximumBuilder = propertyBuilderFactory.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging);

			// The compensation gain gets its own property so a unit and step parameters can be
			// attached. The cast requires the builder result to be a NumericProperty<double>; any
			// other type throws InvalidCastException.
			var coreFlawDrop6dbMaximum = (NumericProperty<double>) flawDrop6dbMaximumBuilder
				.SetSourceValue(businessCompensationGainInputs.CompensationGain)
                .AddUnitParameters(businessCompensationGainInputs.CompensationGain.Unit,new double[] { 0.1, 1}, 0.1, 1)
				.SetUnit(businessCompensationGainInputs.CompensationGain.Unit)
				.BuildResult("CompensationGain_Property");

			/*
			 * Coupling Gain
			 */
			this._compensationGainDecorator = new Tool.Property.NumericPropertyDecorator<double>(coreFlawDrop6dbMaximum);

			// Each source property is wrapped in a decorator so this section can override
			// read-only state and detach the source with SwapSource(null) in Leave.
			this._gainDecorator = new Tool.Property.NumericPropertyDecorator<double>(generalGain);

			this._gateAThresholdDecorator = new Tool.Property.NumericPropertyDecorator<double>(gateA.Threshold);

			this._ascanStartDecorator = new Tool.Property.NumericPropertyDecorator<double>(ascanStart);

			// The A-scan range is shown with one decimal digit.
			this._ascanRangeDecorator = new Tool.Property.NumericPropertyDecorator<double>(ascanRange)
			{
				DecimalDigits = 1
			};

			/*
			 * First/Last context
			 */
			this._firstContextSelector = new CalibrationContextSelector(contexts.ContextSelector, businessPipelineConfigurator, groupId, true);
			// By default the section spans from the first to the last context;
			// GetSectionContextIds reads both selectors to build the id range.
			this._firstContextSelector.Contexts.SelectFirst();

			this._lastContextSelector = new CalibrationContextSelector(contexts.ContextSelector, businessPipelineConfigurator, groupId, false);
			this._lastContextSelector.Contexts.SelectLast();

			this._lastContextSelector.Contexts.PropertyChanged += this.LastContextSelectorOnPropertyChanged;

			var isAutoSetToReferenceAvailableBuilder = valueBuilderFactory.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
			var isAutoSetToReferenceAvailablePropertyBuilder = propertyBuilderFactory.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);

			// The inner value is read-only to outside callers and starts true; only
			// UpdateAvailabilityAndReadOnly changes it, through SetValue.
			this._isAutoSetToReferenceAvailable = isAutoSetToReferenceAvailableBuilder
				.SetReadOnly()
				.SetValue(true)
				.BuildResult("IsAutoSetToReferenceAvailable_Value");

			this.IsAutoSetToReferenceAvailable = isAutoSetToReferenceAvailablePropertyBuilder
				.SetSourceValue(this._isAutoSetToReferenceAvailable)
				.BuildResult("IsAutoSetToReferenceAvailable_Property");
		}

		/// <summary>
		/// This is a buffer to store dataId for ReferenceBlock
		/// </summary>
		protected CScanDataIdentifier ReferenceAmplitudeGateSourceDataId { get; set; }


		/// <summary>
		/// Gets a value indicating whether is AutoSetToReference available.
		/// </summary>
		public IValueProperty<bool> IsAutoSetToReferenceAvailable { get; }

		/// <summary>
		/// Gets the first context selector.
		/// </summary>
		public IContextSelector FirstContext
		{
			get { return this._firstContextSelector; }
		}

		/// <summary>
		/// Gets the last context selector.
		/// </summary>
		public IContextSelector LastContext
		{
			get { return this._lastContextSelector; }
		}

		/// <summary>
		/// Gets the property that represents the gain for used for compensation.
		/// </summary>
		public INumericProperty<double> CompensationGain
		{
			get { return this._compensationGainDecorator; }
		}

		/// <summary>
		/// Gets the start of gate A.
		/// </summary>
		public INumericProperty<double> GateAStart
		{
			get { return this._gateA.Start; }
		}

		/// <summary>
		/// Gets the threshold of gate A.
		/// </summary>
		public INumericProperty<double> GateAThreshold
		{
			get { return this._gateAThresholdDecorator; }
		}

		/// <summary>
		/// Gets the width of gate A.
		/// </summary>
		public INumericProperty<double> GateAWidth
		{
			get { return this._gateA.Width; }
		}

		/// <summary>
		/// Gets the property that represents the wedge gain.
		/// </summary>
		public INumericProperty<double> GeneralGain
		{
			get { return this._gainDecorator; }
		}

		/// <summary>
		/// Gets the property that represents the ascan start.
		/// </summary>
		public INumericProperty<double> AScanStart
		{
			get { return this._ascanStartDecorator; }
		}

		/// <summary>
		/// Gets the property that represents the ascan range.
		/// </summary>
		public INumericProperty<double> AScanRange
		{
			get { return this._ascanRangeDecorator; }
		}

		/// <summary>
		/// Gets the index of the section.
		/// This is a sequential number from 0 to infinity identifying the section index among all SensitivityWedgeDelaySections
		/// </summary>
		/// <value>
		/// The index of the section.
		/// </value>
		public int SectionIndex { get; }


		/// <summary>
		/// Gets the calibration service.
		/// </summary>
		protected ICalibrationService CalibrationService { get; }

		/// <summary>
		/// Gets a value indicating whether this section is read only.
		/// </summary>
		private bool IsReadOnly { get; set; }

		/// <summary>
		/// Gets a property indicating whether the section is the first sections in the wedge delay calibration.
		/// </summary>
		public IValueProperty<bool> IsFirstSection { get; protected set; }

		/// <summary>
		/// Gets a property indicating whether the section is the last sections in the wedge delay calibration.
		/// </summary>
		public IValueProperty<bool> IsLastSection { get; protected set; }

		/// <summary>
		/// Gets the reference amplitude.
		/// </summary>
		public INumericProperty<double> ReferenceAmplitude
		{
			get { return this._referenceAmplitudeDecorator; }
		}

		/// <summary>
		/// Sets auto set to reference.
		/// </summary>
		/// <exception cref="InvalidOperationException">
		/// If the amplitude of AutoSet to reference gate is not set. 
		/// </exception>
		public void AutoSetToReference()
		{
			// Uses the data id current at call time, which SetGateSourceDataId may have replaced
			// since construction.
			this._referenceAmplitudeSetter.SetToReference(this.ReferenceAmplitudeGateSourceDataId);
		}

		/// <summary>
		/// Releases all resources used by this instance.
		/// </summary>
		public virtual void Leave()
		{
			// Must run before the selectors are nulled, because UpdateAvailabilityAndReadOnly
			// dereferences _lastContextSelector. Passing true for both arguments also locks the
			// gain. After Leave, SetReadOnly and GetSectionContextIds must not be called, since
			// both use the nulled selectors.
			this.SetReadOnly(true, true);

			this._firstContextSelector?.Dispose();
			this._firstContextSelector = null;

			this._lastContextSelector?.Dispose();
			this._lastContextSelector = null;

			// Detaching every decorator from its source stops this section from reading or writing
			// those properties after Leave.
			this._referenceAmplitudeDecorator.SwapSource(null);

			this._compensationGainDecorator.SwapSource(null);

			this._gainDecorator.SwapSource(null);
			this._ascanStartDecorator.SwapSource(null);
			this._ascanRangeDecorator.SwapSource(null);
			this._gateAThresholdDecorator.SwapSource(null);
		}

		/// <summary>
		/// Sets all properties to read only and turns their setter off; necessary for appearance in the mask viewer.
		/// </summary>
		/// <param name="readOnly">
		/// Indicates whether the section is read only or not.
		/// </param>
		/// <param name="atLeastOneSectionCalibrated">
		/// Indicates whether at least one section is calibrated in the first step of the wedge delay calibration.
		/// </param>
		public void SetReadOnly(bool readOnly, bool atLeastOneSectionCalibrated)
		{
			// IsReadOnly is stored first because UpdateAvailabilityAndReadOnly reads it.
			this.IsReadOnly = readOnly;
			this.UpdateAvailabilityAndReadOnly(atLeastOneSectionCalibrated);
		}

		/// <summary>
		///  Set reference amplitude gate on which wege Csan is to be calculated
		/// </summary>
		/// <param name="gateSourceDataId"></param>
		public void SetGateSourceDataId(CScanDataIdentifier gateSourceDataId)
		{
			this.ReferenceAmplitudeGateSourceDataId = gateSourceDataId;
		}

		/// <summary>
		/// Updated the availability and read only status of the settings, based on the current calibration status.
		/// </summary>
		/// <param name = "atLeastOneSectionCalibrated">
		/// Indicates whether at least one section is calibrated in the first step of the wedge delay calibration.
		/// </param>
		protected void UpdateAvailabilityAndReadOnly(bool atLeastOneSectionCalibrated)
		{
			bool fullReadOnlyNeeded = this.IsReadOnly || !this._isAllAngle;

			this._lastContextSelector.IsReadOnly = fullReadOnlyNeeded;

			// The section's read-only flag is applied to every decorated setting. The gain is the
			// only one that is also locked by an earlier calibrated section.
			this._compensationGainDecorator.OverrideReadOnly(this.IsReadOnly);

			// If at least one section was already calibrated, block these properties
			this._gainDecorator.OverrideReadOnly(this.IsReadOnly || atLeastOneSectionCalibrated);

			this._ascanStartDecorator.OverrideReadOnly(this.IsReadOnly);
			this._ascanRangeDecorator.OverrideReadOnly(this.IsReadOnly);
			this._gateAThresholdDecorator.OverrideReadOnly(this.IsReadOnly);

			// Auto set to reference is offered only while the section is editable.
			this._isAutoSetToReferenceAvailable.SetValue(!this.IsReadOnly);

			this._lastContextSelector.IsReadOnly = true;
		}

		/// <summary>
		/// Retrieves the current reference amplitude from the business layer.
		/// </summary>
		/// <returns>The maximum amplitude.</returns>
		protected double GetReferenceAmplitude()
		{
			// The getter runs on every call, so the value is not cached between calls.
			return this._businessReferenceAmplitudeGetter();
		}

		/// <summary>
		/// Get the indices of all sections
		/// </summary>
		/// <returns>Get the indices of all sections as a list</returns>
		protected IEnumerable<uint> GetSectionContextIds()
		{
			// The range is inclusive: first 2 and last 5 give 2, 3, 4, 5. If last is before first,
			// Math.Max gives a count of 0 and the result is empty. ToList fixes the ids at call
			// time, so later selector changes do not alter a returned list.
			var firstContextIndex = this._firstContextSelector.SelectedContextID.Value;
			var lastContextIndex = this._lastContextSelector.SelectedContextID.Value;

			return Enumerable.Range(firstContextIndex, Math.Max(0, (lastContextIndex - firstContextIndex) + 1))
				.Select(i => (uint)i).ToList();
		}

		/// <summary>
		/// Handles property changes of the last context selection.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="propertyChangedEventArgs">
		/// The property changed event args.
		/// </param>
		private void LastContextSelectorOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
		{
			string.Compare(propertyChangedEventArgs.PropertyName, "Value", StringComparison.InvariantCultureIgnoreCase);
		}
	}
}
