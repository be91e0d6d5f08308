/*
 * Runs sensitivity calibration for one section. It gathers the reference amplitude, the target
 * context ids, an amplitude envelope from the acquisition controller and a C-scan sample into one
 * reused inputs object. It passes them to the calibration service and applies a valid result.
 * While the section is active it handles three property changes: a general gain change clears the
 * envelope, a compensation gain change recomputes and applies a compensation calibration, and a
 * context switch points the gain offset decorator at the newly chosen context's GainOffset. Leave
 * detaches these handlers and the decorator source before the base teardown runs.
 */
namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using Minoza.BusinessCore.Calibration;
    using Minoza.BusinessCore.Pipeline;
    using Minoza.Model.Layout.Configuration;
    using Minoza.Model.Tool.Property;
    using Minoza.Model.UltrasoundTechnology.Gate;
    using BaseUtil.Net.Value.Presentation;

    /// <summary>
    /// Represents the Sensitivity calibration section.
    /// </summary>
    internal class SensitivityCalibrationSection : SensitivityWedgeDelaySectionBase, ISensitivityCalibrationSection
    {
        #region Fields

        /// <summary>
        /// Source of the envelope and the C-scan sample read at each calibration.
        /// </summary>
        private readonly ICalibrationAcquisitionController _calibrationAcquisitionController;

        /// <summary>
        /// Shared inputs object that each calibration overwrites (reference amplitude, context ids,
        /// envelope, C-scan value) before computing.
        /// </summary>
        private readonly ISensitivityCalibrationInputs _businessInputs;
        /// <summary>
        /// Inputs handed to the calibration service each time compensation gain's Value changes.
        /// </summary>
        private readonly ICompensationGainInputs _businessCompensationGainInputs;

        /// <summary>
        /// Required callback run after a valid calibration, after a general gain Value change and
        /// after a valid compensation recompute, so an outdated envelope is not reused.
        /// </summary>
        private readonly Action _clearEnvelope;

        /// <summary>
        /// Optional callback: it is not null-checked and is invoked with ?. only after a valid
        /// calibration.
        /// </summary>
        private readonly Action _onSectionCalibrated;

        /// <summary>
        /// Its selector's current context decides which GainOffset the decorator wraps.
        /// </summary>
        private readonly IContextCollection _contexts;

        /// <summary>
        /// Stable object exposed as GainOffset whose source is swapped on context changes, so
        /// holders of GainOffset keep one reference across switches.
        /// </summary>
        private readonly NumericPropertyDecorator<double> _gainOffsetDecorator;
        #endregion Fields

        #region Properties
        /// <summary>
        /// Holds the service output whether valid or not; null until the first compute, and left at
        /// its previous value if ComputeCalibration throws.
        /// </summary>
        public ISensitivityCalibrationResult LastCalibratedResults { get; private set; }

        /// <summary>
        /// Starts false and is set true by a valid calibration; nothing in this class sets it back
        /// to false.
        /// </summary>
        public IValueProperty<bool> IsCalibrated { get; }

        /// <summary>
        /// Starts true; this class never changes it.
        /// </summary>
        public IValueProperty<bool> CanCalibrate { get; }

        public INumericProperty<double> GainOffset
        {
            get
            {
                // Returns the decorator rather than the context's property, so the context can
                // change underneath it.
                return _gainOffsetDecorator;
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// ctor
        /// </summary>
        public SensitivityCalibrationSection(INumericProperty<double> referenceAmplitude,
                                        Func<double> businessReferenceAmplitude,
                                        INumericProperty<double> generalGain,
                                        IGate gateA,
                                        ICalibrationService calibrationService,
                                        ISensitivityCalibrationInputs businessInputs,
                                        IContextCollection contexts,
                                        ICalibrationAcquisitionController calibrationAcquisitionControlller,
                                        ICompensationGainInputs businessCompensationGainInputs,
                                        INumericProperty<double> ascanStart,
                                        INumericProperty<double> ascanRange,
                                        CScanDataIdentifier referenceAmplitudeGateSourceDataId,
                                        Action clearEnvelope,
                                        Action onSectionCalibrated,
                                        int sectionIndex,
                                        IBusinessPipelineConfigurator businessPipelineConfigurator,
                                        uint groupId) : base(referenceAmplitude,
                                                            businessReferenceAmplitude,
                                                            calibrationAcquisitionControlller,
                                                            calibrationService,
                                                            contexts,
                                                            generalGain,
                                                            gateA,
                                                            businessCompensationGainInputs,
                                                            ascanStart, ascanRange,
                                                            referenceAmplitudeGateSourceDataId,
                                                            sectionIndex,
                                                            businessPipelineConfigurator,
                                                            groupId)
        {
            // These checks run after the base constructor has already received the same arguments.
            if (businessInputs == null)
            {
                throw new ArgumentNullException("businessInputs");
            }

            if (businessCompensationGainInputs == null)
            {
                throw new ArgumentNullException("businessCompensationGainInputs");
            }

            if (calibrationAcquisitionControlller == null)
            {
                throw new ArgumentNullException("calibrationAcquisitionControlller");
            }

            if (clearEnvelope == null)
            {
                throw new ArgumentNullException("clearEnvelope");
            }

            _businessInputs = businessInputs;
            _calibrationAcquisitionController = calibrationAcquisitionControlller;
            _businessCompensationGainInputs = businessCompensationGainInputs;
            _clearEnvelope = clearEnvelope;
            // onSectionCalibrated is stored without a null check, unlike clearEnvelope.
            _onSectionCalibrated = onSectionCalibrated;

            // The same pooled builders are reused for all four flags; each chain sets value and
            // read-only state before BuildResult.
            var valueBuilderPool = BaseUtil.Net.Utilities.ValueBuilderPool.Instance;
            var propertyBuilderPool = BaseUtil.Net.Utilities.PropertyBuilderPool.Instance;
            var valueBuilder = valueBuilderPool.GetObservableValueBuilderInstance<bool>(
                                        new Action<string>(Minoza.Model.Diagnostic.DiagnosticSingleton.HandlePropertyLogging));
            var propertyBuilder = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(
                                        new Action<string>(Minoza.Model.Diagnostic.DiagnosticSingleton.HandlePropertyLogging));

            // IsFirstSection and IsLastSection both start true and are built writable
            // (SetReadOnly(false)).
            var isFirstSectionValue = valueBuilder.SetValue(true).SetReadOnly(false).BuildResult(
                                        string.Format("{0}_Value", nameof(IsFirstSection)));
            IsFirstSection = propertyBuilder.SetSourceValue(isFirstSectionValue).BuildResult("IsFirstSection_Property");
            var isLastSectionValue = valueBuilder.SetValue(true).SetReadOnly(false).BuildResult(
                                        string.Format("{0}_Value", nameof(IsLastSection)));
            IsLastSection = propertyBuilder.SetSourceValue(isLastSectionValue).BuildResult("IsLastSection_Property");
            var isCalibratedValue = valueBuilder.SetValue(false).SetReadOnly(false).BuildResult("IsCalibrated_Value");
            IsCalibrated = propertyBuilder.SetSourceValue(isCalibratedValue).BuildResult("IsCalibrated_Property");
            var canCalibrateValue = valueBuilder.SetValue(true).SetReadOnly(false).BuildResult("CanCalibrate_Value");
            CanCalibrate = propertyBuilder.SetSourceValue(canCalibrateValue).BuildResult("CanCalibrate_Property");


            _contexts = contexts;
            // Value property decorator created using the gain offset property within IContext
            _gainOffsetDecorator = new NumericPropertyDecorator<double>(_contexts.ContextSelector.Contexts.Value.GainOffset);
            UpdateAvailabilityAndReadOnly(false);

            // Handlers are attached last, once every field they read is set; Leave removes the
            // same three.
            GeneralGain.PropertyChanged += OnGainPropertyChanged;
            CompensationGain.PropertyChanged += OnCompensationGainPropertyChanged;
            _contexts.ContextSelector.Contexts.PropertyChanged += OnContextChoicePropertyChanged;
        }

        #endregion Constructors

        /// <summary>
        /// Calibrate
        /// </summary>        
        /// <returns>the outcome of the calibration</returns>
        public SensitivityCalibrationResult Calibrate()
        {
            // Targets the contexts that the base's GetSectionContextIds returns for this section.
            var contextIds = GetSectionContextIds();
            return CalibrateContexts(contextIds);
        }

        /// <summary>
        /// Calibrate
        /// </summary>
        /// <param name="contextIds">defines contexts to which the calibration has to be applied</param>
        /// <returns>the outcome of the calibration</returns>
        public SensitivityCalibrationResult Calibrate(IEnumerable<uint> contextIds)
        {
            // Null is rejected, but an empty sequence is passed through to the service as is.
            if (contextIds == null)
            {
                throw new ArgumentNullException("contextIds");
            }

            return CalibrateContexts(contextIds);
        }

        public override void Leave()
        {
            GeneralGain.PropertyChanged -= OnGainPropertyChanged;
            CompensationGain.PropertyChanged -= OnCompensationGainPropertyChanged;
            _contexts.ContextSelector.Contexts.PropertyChanged -= OnContextChoicePropertyChanged;
            // Passing null to SwapSource stops the decorator from following the last context's
            // GainOffset.
            _gainOffsetDecorator.SwapSource(null);
            base.Leave();
        }

        public void SetGainOffsetReadOnly(bool IsReadOnly)
        {
            _gainOffsetDecorator.OverrideReadOnly(IsReadOnly);
        }

        #region Private methods
        private SensitivityCalibrationResult CalibrateContexts(IEnumerable<uint> contextIds)
        {
            // The inputs are filled outside the try, so an exception from reading the amplitude,
            // grabbing the envelope or fetching the C-scan sample reaches the caller instead of
            // becoming an Error result.
            _businessInputs.ReferenceAmplitude.Value = GetReferenceAmplitude();
            _businessInputs.ContextIds = contextIds;
            _businessInputs.AmplitudeEnvelope = _calibrationAcquisitionController.GrabEnvelope();
            // Reads the sample for the gate source id given at construction.
            _businessInputs.CScanAmplitudeValue.Value = _calibrationAcquisitionController.GetCScanSample(ReferenceAmplitudeGateSourceDataId).Value;
            SensitivityCalibrationResult result = new SensitivityCalibrationResult();
            try
            {
                LastCalibratedResults = CalibrationService.ComputeCalibration(_businessInputs);
                // Only a valid result is applied. The order is apply, mark calibrated, notify,
                // then clear the envelope, so the next calibration grabs a fresh envelope.
                if (LastCalibratedResults.IsValid)
                {
                    LastCalibratedResults.Apply(null, false);
                    IsCalibrated.Value = true;
                    _onSectionCalibrated?.Invoke();
                    _clearEnvelope();
                }

                // A valid result gives Success. An invalid one gives InvalidInput with nothing
                // applied, IsCalibrated unchanged and the envelope kept.
                result.Type = LastCalibratedResults.IsValid ? SensitivityCalibrationResult.ResultType.Success :
                                                                SensitivityCalibrationResult.ResultType.InvalidInput;
            }
            catch (Exception e)
            {
                // Any exception from compute, apply or the callbacks becomes Error with the
                // exception kept. If it came from the callback or clearEnvelope, IsCalibrated is
                // already true.
                result.LastError = e;
                result.Type = SensitivityCalibrationResult.ResultType.Error;
            }

            return result;
        }

        private void OnGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value notifications lead to an action; any other property name returns at once.
            if (e.PropertyName != "Value")
            {
                // The event is fired several time but value does not changed
                return;
            }

            // Any general gain change makes the held envelope outdated.
            _clearEnvelope();
        }

        private void OnCompensationGainPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                // The event is fired several time but value does not changed
                return;
            }

            // No try/catch here, so an exception reaches whoever raised PropertyChanged. An
            // invalid result is dropped without clearing the envelope.
            var result = CalibrationService.ComputeCalibration(_businessCompensationGainInputs);
            if (result.IsValid)
            {
                result.Apply(null, false);
                _clearEnvelope();
            }
        }

        private void OnContextChoicePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                // The event is fired several time but value does not changed
                return;
            }

            // Points the decorator at the newly selected context's GainOffset, so readers of
            // GainOffset see that context's value without rebinding.
            _gainOffsetDecorator.SwapSource(_contexts.ContextSelector.Contexts.Value.GainOffset);
        }
        #endregion Private methods
    }
}
