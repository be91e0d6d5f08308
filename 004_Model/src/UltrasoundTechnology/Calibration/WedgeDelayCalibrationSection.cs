/*
 * Runs one wedge-delay calibration section. It gathers the section's context IDs and a position
 * envelope, sets target distances from the target echo, and asks the calibration service for a
 * result that is applied only when valid. The base class provides the gains, gate, contexts and
 * calibration service, while this class adds echo type, target echo and envelope handling. A
 * general gain change clears the gathered envelope; a compensation-gain change first computes and
 * applies a compensation-gain calibration. Leave removes those subscriptions before the base class
 * leaves.
 */
using System;
using System.Linq;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Diagnostic;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal class WedgeDelayCalibrationSection : SensitivityWedgeDelaySectionBase, IWedgeDelayCalibrationSection
    {
        /// <summary>
        /// Holds the last result computed by the service, valid or not; it is left unchanged when
        /// the computation throws or the envelope check stops early.
        /// </summary>
        public BusinessCore.Calibration.IWedgeDelayCalibrationResult LastCalibratedResults { get; private set; }

        private readonly BusinessCore.Calibration.ICalibrationEnvelopeGrabber _envelopeGrabber;

        private readonly BusinessCore.Calibration.WedgeDelayCalibrationInputs _businessInputs;

        private readonly IChoiceProperty<EchoType> _echoType;
        private readonly INumericProperty<double> _targetEcho;
        
        private readonly BusinessCore.Calibration.ICompensationGainInputs _businessCompensationGainInputs;

        /// <summary>
        /// Clears the gathered envelope; invoked when a gain value changes.
        /// </summary>
        private readonly Action _clearEnvelope;

        /// <summary>
        /// Opens a scope around the calibration computation; the returned object is disposed when
        /// the block ends, even on an exception.
        /// </summary>
        private readonly Func<IDisposable> _pipelineScopeGetter;

        public WedgeDelayCalibrationSection(INumericProperty<double> referenceAmplitude, INumericProperty<double> targetEcho, Func<double> businessReferenceAmplitude, INumericProperty<double> generalGain, IGate gateA,
            BusinessCore.Calibration.ICalibrationService calibrationService, BusinessCore.Calibration.WedgeDelayCalibrationInputs businessInputs,
            IContextCollection contexts, IReferenceAmplitudeSetter referenceAmplitudeSetter, BusinessCore.Calibration.ICalibrationEnvelopeGrabber envelopeGrabber,
            IChoiceProperty<EchoType> echoType, BusinessCore.Calibration.ICompensationGainInputs businessCompensationGainInputs,
            INumericProperty<double> ascanStart, INumericProperty<double> ascanRange,
            CScanDataIdentifier referenceAmplitudeGateSourceDataId, Action clearEnvelope, Func<IDisposable> pipelineScopeGetter,
            int sectionIndex, Layout.Configuration.IBusinessPipelineConfigurator businessPipelineConfigurator, uint groupId)
            : base(referenceAmplitude, businessReferenceAmplitude, referenceAmplitudeSetter, calibrationService,
                  contexts, generalGain, gateA, businessCompensationGainInputs, ascanStart, ascanRange, referenceAmplitudeGateSourceDataId, 
                  sectionIndex, businessPipelineConfigurator, groupId)
        {
            // Null arguments among those checked here fail at construction rather than at first
            // use.
            if (echoType == null)
            {
                throw new ArgumentNullException("echoType");
            }

            if (targetEcho == null)
            {
                throw new ArgumentNullException("targetEcho");
            }

            if (businessInputs == null)
            {
                throw new ArgumentNullException("businessInputs");
            }
            
            if (businessCompensationGainInputs == null)
            {
                throw new ArgumentNullException("businessCompensationGainInputs");
            }
            
            if (clearEnvelope == null)
            {
                throw new ArgumentNullException("clearEnvelope");
            }

            if (pipelineScopeGetter == null)
            {
                throw new ArgumentNullException("pipelineScopeGetter");
            }

            _targetEcho = targetEcho;
            _businessInputs = businessInputs;
            _envelopeGrabber = envelopeGrabber;
            _echoType = echoType;
            _businessCompensationGainInputs = businessCompensationGainInputs;
            _clearEnvelope = clearEnvelope;
            _pipelineScopeGetter = pipelineScopeGetter;
            
            var valueBuilderPool = BaseUtil.Net.Utilities.ValueBuilderPool.Instance;
            var propertyBuilderPool = BaseUtil.Net.Utilities.PropertyBuilderPool.Instance;
            // Backs IsLastSection with a read-only value set to true; GetNext returns null while
            // it stays true.
            var isLastSectionValue = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).SetValue(true).SetReadOnly(true).BuildResult($"{IsLastSection}_Value");
            IsLastSection = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging).SetSourceValue(isLastSectionValue).BuildResult("IsLastSection_Property");

            // Starts in the state where no section has been calibrated yet.
            UpdateAvailabilityAndReadOnly(atLeastOneSectionCalibrated: false);

            // Both subscriptions are removed in Leave.
            CompensationGain.PropertyChanged += OnCompensationGainPropertyChanged;
            GeneralGain.PropertyChanged += OnGainPropertyChanged;
        }

        /// <inheritdoc/>
        public WedgeDelayCalibrationResult Calibrate()
        {
            var result = new WedgeDelayCalibrationResult();

            // Context IDs and the envelope are refreshed on every call, so each calibration uses
            // the latest envelope.
            _businessInputs.ContextIds = GetSectionContextIds();
            _businessInputs.PositionEnvelope = _envelopeGrabber.GrabEnvelope();

            // One undetected point is enough to stop; the service is then not called.
            if (_businessInputs.PositionEnvelope.Values.Any(v => !v.IsDetected))
            {
                result.Type = WedgeDelayCalibrationResult.ResultType.EnvelopeNotDetected;
                return result;
            }

            var targetEcho = _targetEcho.Value;

            // A radiated echo's target is read as a half path and any other echo type as a true
            // depth, both in the target echo's unit.
            if (_echoType.Value == EchoType.Radiated)
            {
                _businessInputs.SetTargetDistancesFromHalfPath(targetEcho, _targetEcho.Unit);
            }
            else
            {
                _businessInputs.SetTargetDistancesFromTrueDepth(targetEcho, _targetEcho.Unit);
            }

            try
            {
                using (_pipelineScopeGetter())
                {
                    // Invalid results are stored in LastCalibratedResults but not applied.
                    LastCalibratedResults = CalibrationService.ComputeCalibration(_businessInputs);

                    if (LastCalibratedResults.IsValid)
                    {
                        LastCalibratedResults.Apply();
                    }

                    result.Type = LastCalibratedResults.IsValid ? WedgeDelayCalibrationResult.ResultType.Success : WedgeDelayCalibrationResult.ResultType.Failure;
                }
            }
            catch (Exception e)
            {
                // Any exception from the service or from Apply is captured into the result instead
                // of propagating; the scope has been disposed by then.
                result.LastError = e;
                result.Type = WedgeDelayCalibrationResult.ResultType.Failure;
            }

            return result;
        }

        /// <inheritdoc/>
        public IWedgeDelayCalibrationSection GetNext()
        {
            if (IsLastSection.Value)
            {
                return null;
            }

            SetReadOnly(true, true);

            throw new NotSupportedException();
        }

        /// <inheritdoc/>
        public override void Leave()
        {
            // Mirrors the constructor's subscriptions, so gain edits after leaving no longer clear
            // the envelope or recalibrate.
            CompensationGain.PropertyChanged -= OnCompensationGainPropertyChanged;
            GeneralGain.PropertyChanged -= OnGainPropertyChanged;

            base.Leave();
        }

        private void OnGainPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to Value matter; other property notifications are ignored.
            if (e.PropertyName != nameof(INumericProperty<double>.Value))
            {
                return;
            }

            _clearEnvelope();
        }

        private void OnCompensationGainPropertyChanged(object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(INumericProperty<double>.Value))
            {
                return;
            }

            // A compensation-gain change triggers its own calibration; when that result is
            // invalid, nothing is applied and the envelope is kept.
            var result = CalibrationService.ComputeCalibration(_businessCompensationGainInputs);
            if (result.IsValid == false)
            {
                return;
            }
            
            result.Apply();
            _clearEnvelope();
        }
    }
}
