/*
 * Moves the model between acquisition, setup, calibration and analysis, pairing each business
 * state machine change with the inspection, encoder, playback, zoom and calibration-model updates
 * that belong to it. Each public transition opens a diagnostic scope, runs any optional caller
 * hook, moves the business state machine and then refreshes the dependent components. Entering
 * calibration backs up group state, encoder identifiers and layout, forces every inspection
 * encoder to time and activates the calibration model. Leaving calibration through
 * TransitionFromCalibrationToAcquisition restores and clears those backups. Every return to
 * acquisition re-initializes the calibration model in manual mode, and group selection changes
 * push the matching time corrected gain into it.
 */
using System;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Calibration.Dgs;
using Minoza.BusinessCore.FiniteStateMachine;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Diagnostic;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
using Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Technology = Minoza.Model.UltrasoundTechnology.Technology;
using EncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;

namespace Minoza.Model.StateMachine
{
    /// <summary>
    /// The constructor syncs the business state machine to the requested default state. Dispose
    /// releases the group selection subscription, any live calibration pipeline configurator and
    /// the calibration model passed in.
    /// </summary>
    internal sealed class StateTransiter : IInternalStateTransiter, IDisposable
    {
        private readonly IBusinessStateMachine  _businessStateMachine;
        private readonly IInternalCalibrationModel  _calibrationModel;
        /// <summary>
        /// Built over ultrasoundController.Groups; each Backup call yields the restorer kept in
        /// _returnFromCalibrationRestorer.
        /// </summary>
        private readonly CalibrationStateBackupAndRestore _modelStateBackuper;

        /// <summary>
        /// Set by SetToCalibrationState, then used and cleared by ReturnFromCalibrationState, so it
        /// holds a value only while calibrating.
        /// </summary>
        private IStateRestorer _returnFromCalibrationRestorer;

        /// <summary>
        /// Recreated by both manual initialization and calibration activation, and handed to the
        /// calibration model each time.
        /// </summary>
        private CalibrationAcquisitionController _calibrationAcquisitionController;
        private readonly IInternalGroups _groups;
        private readonly IInternalUltrasoundController  _ultrasoundController;
        /// <summary>
        /// The five hooks may be null; each is invoked with the null-conditional operator.
        /// </summary>
        private readonly Action  _preSetupToAcquisitionAction;
        private readonly Action  _preAcquisitionToSetupAction;
        private readonly Action _preAcquisitionToCalibrationAction;
        private readonly Action _postCalibrationToAcquisitionAction;
        private readonly Action _postSetupToAcquisitionAction;
        private readonly IInternalInspection _inspection;
        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly IZoomAvailabilityUpdater  _zoomAvailabilityUpdater;
        private readonly TimeSpan TIMEOUT = TimeSpan.FromMinutes(10);
        /// <summary>
        /// Supplied by the caller and used only for manual calibration; this class never disposes
        /// it.
        /// </summary>
        private readonly IBusinessPipelineConfigurator _acquisitionBusinessPipelineConfigurator;
        /// <summary>
        /// Created by ActivateCalibrationModel; DeactivateCalibrationModel disposes it and sets it
        /// to null.
        /// </summary>
        private BusinessPipelineConfigurator _calibrationBusinessPipelineConfigurator;
        /// <summary>
        /// Restores the encoder identifiers and layout selection that calibration entry overrides;
        /// built on entry and consumed on the way back to acquisition.
        /// </summary>
        private StateRestorerComposite _calibrationStateTransitionOnlyRestorer;
        /// <summary>
        /// Subscription to the selected group; Dispose releases it and sets the field to null.
        /// </summary>
        private PropertyChangeActionTrigger _groupChangedActionTrigger;

        public ICalibrationModel CalibrationModel
        {
            get { return _calibrationModel; }
        }

        /// <summary>
        /// Only inspection, playbackCommandManager, zoomAvailabilityUpdater and calibrationModel
        /// are null-checked; the hooks and the acquisition pipeline configurator may be null.
        /// </summary>
        public StateTransiter(State defaultState, IBusinessStateMachine  businessStateMachine,
            IInternalUltrasoundController  ultrasoundController,
            IInternalInspection inspection,
            IInternalGroups groups,
            Action preAcquisitionToSetupAction,
            Action preSetupToAcquisitionAction,
            Action  preAcquisitionToCalibrationAction,
            Action postCalibrationToAcquisitionAction,
            Action postSetupToAcquisitionAction,
            IPlaybackCommandManager  playbackCommandManager,
            IZoomAvailabilityUpdater  zoomAvailabilityUpdater,
            IInternalCalibrationModel  calibrationModel,
            IBusinessPipelineConfigurator acquisitionBusinessPipelineConfigurator)
        {
            inspection.ThrowIfNull("inspection");
            playbackCommandManager.ThrowIfNull("playbackCommandManager");
            zoomAvailabilityUpdater.ThrowIfNull("zoomAvailabilityUpdater");
            calibrationModel.ThrowIfNull("calibrationModel");

            _inspection = inspection;
            _playbackCommandManager = playbackCommandManager;
            _zoomAvailabilityUpdater = zoomAvailabilityUpdater;
            _calibrationModel = calibrationModel;
            _acquisitionBusinessPipelineConfigurator = acquisitionBusinessPipelineConfigurator;

            _preSetupToAcquisitionAction = preSetupToAcquisitionAction;
            _preAcquisitionToSetupAction = preAcquisitionToSetupAction;
            _postCalibrationToAcquisitionAction = postCalibrationToAcquisitionAction;
            _preAcquisitionToCalibrationAction = preAcquisitionToCalibrationAction;
            _postSetupToAcquisitionAction = postSetupToAcquisitionAction;
            _businessStateMachine = businessStateMachine;
            _ultrasoundController = ultrasoundController;
            _groups = groups;
            // This backup covers ultrasoundController.Groups, while ActivateCalibrationModel
            // builds a separate backup over _groups for the calibration model itself.
            _modelStateBackuper = new CalibrationStateBackupAndRestore(ultrasoundController.Groups);
            // Runs after all fields are assigned because the transitions it may call use the
            // inspection, zoom updater and calibration model.
            SyncOnDefaultState(defaultState);
            // A Calibration default is skipped because SyncOnDefaultState has already activated
            // the calibration model through TransitionFromAcquisitionToCalibration.
            if (defaultState != State.Calibration)
            {
                InitializeManualCalibrationModel();
            }

            // Created after the initial sync; each later change of the selected group calls
            // OnGroupSelectionChanged.
            _groupChangedActionTrigger
                = PropertyChangeActionTriggerFactory.CreateValueActionTrigger<IGroup>(_groups.CurrentSelection, OnGroupSelectionChanged);
        }

        /// <summary>
        /// The group argument is ignored: the gain is resolved again from _groups.CurrentSelection,
        /// and it is null when the group technology is None.
        /// </summary>
        private void OnGroupSelectionChanged(IGroup group)
        {
            ITimeCorrectedGain  tcg = GetTimeCorrectedGain();
            _calibrationModel.UpdateTimeCorrectedGain(tcg);
        }

        public void Dispose()
        {
            _groupChangedActionTrigger?.Dispose();
            _groupChangedActionTrigger = null;
            _calibrationBusinessPipelineConfigurator?.Dispose();
            ((IDisposable)_calibrationModel)?.Dispose();
        }

        /// <summary>
        /// The hook runs before the state change, and GoToSetup is skipped when the machine is
        /// already in Setup. The null encoder factory is then installed and the scan position
        /// source recomputed from it.
        /// </summary>
        public void TransitionFromAcquisitionToSetup()
        {
            using (DiagnosticSingleton
                .Instance.Scope($"The model state machine is transiting from {_businessStateMachine.CurrentState} state to setup state."
                    + "Validate caller member name from this scope to know the predicted transition."))
            {
                _preAcquisitionToSetupAction?.Invoke();

                if (_businessStateMachine.CurrentState != State.Setup)
                {
                    _businessStateMachine.GoToSetup();
                }

                _inspection.SetEncoderProcessFactory(new NullEncoderDataProcessFactory());
                _inspection.UpdateScanPositionSource();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
            }
        }

        /// <summary>
        /// The order is: pre hook, resume acquisition, manual calibration re-init, post hook, real
        /// encoder factory, scan position source, ApplySetup, then the tracking mode update against
        /// the resumed state.
        /// </summary>
        public void TransitionFromSetupToAcquisition()
        {
            using (DiagnosticSingleton
                .Instance.Scope($"The model state machine is transiting from {_businessStateMachine.CurrentState} state to acquisition state."
                    + "Validate caller member name from this scope to know the predicted transition."))
            {
                _preSetupToAcquisitionAction?.Invoke();
                _businessStateMachine.ResumeAcquisition();
                InitializeManualCalibrationModel();
                _postSetupToAcquisitionAction?.Invoke();
                _inspection.SetEncoderProcessFactory(new EncoderDataProcessFactory());
                _inspection.UpdateScanPositionSource();
                _inspection.ApplySetup();
                _ultrasoundController.UpdateTrackingMode();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
            }
        }

        /// <summary>
        /// SetToCalibrationState runs before GoToCalibration so the backups capture acquisition
        /// settings. It throws InvalidOperationException when the calibration model is already
        /// activated.
        /// </summary>
        public void TransitionFromAcquisitionToCalibration()
        {
            using (DiagnosticSingleton.Instance.Scope($"The model state machine is transiting from {_businessStateMachine.CurrentState} state to calibration state."
                + "Validate caller member name from this scope to know the predicted transition."))
            {
                _preAcquisitionToCalibrationAction?.Invoke();
                SetToCalibrationState();

                if (_businessStateMachine.CurrentState != State.Calibration)
                {
                      _businessStateMachine.GoToCalibration();
                }

                _inspection.SetEncoderProcessFactory(new EncoderDataProcessFactory());
                _inspection.UpdateScanPositionSource();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
            }
        }

        /// <summary>
        /// Undoes TransitionFromAcquisitionToCalibration. It throws unless the calibration model is
        /// activated. With the pipeline paused, it deactivates the model and restores group state;
        /// it then resumes acquisition, re-creates the manual model, recomputes DGS curves, and
        /// finally restores encoders and layout.
        /// </summary>
        public void TransitionFromCalibrationToAcquisition()
        {
            using (DiagnosticSingleton
                .Instance.Scope($"The model state machine is transiting from {_businessStateMachine.CurrentState} state to acquisition state."
                    + "Validate caller member name from this scope to know the predicted transition."))
            {
                ReturnFromCalibrationState();
                _businessStateMachine.ResumeAcquisition();
                InitializeManualCalibrationModel();
                // Runs after InitializeManualCalibrationModel, so each DGS editor works against
                // the restored acquisition settings.
                UpdateDgsCurve();
                _inspection.SetToAcquisitionState();
                _calibrationStateTransitionOnlyRestorer.Restore();
                // Cleared after use; the next calibration entry builds a fresh composite.
                _calibrationStateTransitionOnlyRestorer = null;
                _postCalibrationToAcquisitionAction?.Invoke();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
            }
        }

        /// <summary>
        /// Cursor change events stay disabled while SetToAnalysisState runs and are re-enabled
        /// before playback starts. PlayAll is followed by a jump to the last cycle for scan-time
        /// encoding or a cursor move otherwise.
        /// </summary>
        public void TransitionFromAcquisitionToAnalysis()
        {
            using (DiagnosticSingleton.Instance.Scope(
                $"The model state machine is transiting from {_businessStateMachine.CurrentState} state to analysis state."
                + "Validate caller member name from this scope to know the predicted transition."))
            {
                _businessStateMachine.GoToAnalysis();
                _playbackCommandManager.DisableCursorChangesEvent();
                _ultrasoundController.UpdateTrackingMode();
                _inspection.SetToAnalysisState();
                //this method can trigger cursor position change, so to reduce calculation time during creation of a file,
                //this process is deactivated by default
                _playbackCommandManager.EnableCursorChangesEvent();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
                _playbackCommandManager.PlayAll();

                //The Update method from x3 data is not loaded to the group data buffer.
                //To overcome this issue, the trigger needs to go to the last cycle.
                if (_inspection.IsScanEncoderTime())
                {
                    _playbackCommandManager.PlayLastCycle();
                }
                else
                {
                    //Only applicable for scan and index operation. For Timebase potion will not change the size is never zero.
                    _playbackCommandManager.MoveDataCursorToCurrentGroupPosition();
                }
            }
        }

        /// <summary>
        /// A new stream is created with true before resuming, and the inspection starts only when
        /// the selected layout is visible.
        /// </summary>
        public void TransitionFromAnalysisToAcquisition()
        {
            using (DiagnosticSingleton
                .Instance.Scope($"The model state machine is transiting from {_businessStateMachine.CurrentState} state to acquisition state."
                    + "Validate caller member name from this scope to know the predicted transition."))
            {
                _ultrasoundController.InternalFileController.CreateNewStream(true);
                _businessStateMachine.ResumeAcquisition();
                InitializeManualCalibrationModel();
                _ultrasoundController.UpdateTrackingMode();
                _inspection.SetToAcquisitionState();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
                _ultrasoundController.ResetDataFileHardwareInformation();

                if (_ultrasoundController.DisplaySettings.Layout.Selected.Value.IsVisible)
                {
                    _inspection.Start();
                }
            }
        }

        /// <summary>
        /// Returns from pause with either a fresh start or a resume, chosen by whether the soft
        /// process configuration changed.
        /// </summary>
        public void TransitionPauseToAcquisition()
        {
            using (DiagnosticSingleton
                .Instance.Scope($"The model state machine is transiting from {_businessStateMachine.CurrentState} state to acquisition state."
                    + "Validate caller member name from this scope to know the predicted transition."))
            {
                // This flag decides both whether the new stream gets a new configuration and
                // whether the inspection is started or resumed.
                bool newPulsingConfiguration = _businessStateMachine.BusinessCore.DataPipeline.GetSoftProcessConfigurationWasChanged();
            
                // With UseLargeX3File set, no new stream is created and acquisition keeps writing
                // to the existing one.
                if (!DebugOptions.UseLargeX3File)
                {
                    _ultrasoundController.InternalFileController.CreateNewStream(newPulsingConfiguration);
                }

                _businessStateMachine.ResumeAcquisition();
                InitializeManualCalibrationModel();
                _ultrasoundController.UpdateTrackingMode();
                _inspection.SetToAcquisitionState();
                _zoomAvailabilityUpdater.UpdateAllZoomsAvailability();
                _ultrasoundController.ResetDataFileHardwareInformation();

                //When the pulsing configuration changes (PRF, groups that are not visiable, parallel, tandem) it is required to do a fresh start.
                if (newPulsingConfiguration)
                {
                    _inspection.Start();

                    if (!_inspection.IsScanEncoderTime())
                    {
                        // When encoding is not scan-time, positions are restored after Start so
                        // the fresh start does not leave encoders at their initial values.
                        _inspection.SetEncoderPositionsToLastKnownAcquisition();
                    }
                }
                else
                {
                    //Only set the position for encoders, so when the selection is changed the file will not be reset.
                    if (!_inspection.IsScanEncoderTime())
                    {
                        _inspection.SetEncoderPositionsToLastKnownAcquisition();
                    }

                    // Resume runs after the encoder positions are set, so acquisition continues
                    // from the last known position.
                    _inspection.Resume();
                }
            }
        }

        /// <summary>
        /// The whole backup and override sequence runs inside a pipeline pause scope. The restorers
        /// are built before ForceTime overwrites the encoder identifiers.
        /// </summary>
        private void SetToCalibrationState()
        {
            EnsureNotCalibrating();

            using (_businessStateMachine.BusinessCore.DataPipeline.GetScopePauseUnpause())
            {
                _returnFromCalibrationRestorer = _modelStateBackuper.Backup();
                _calibrationStateTransitionOnlyRestorer = new StateRestorerComposite() { RestoreEncoders(), RestoreLayout() };
                ForceTime();
                ActivateCalibrationModel();
            }
        }

        /// <summary>
        /// Acquisition starts the inspection only when the machine was not already acquiring, and
        /// Analysis only moves the state. Calibration and Setup go through the full transitions;
        /// any other value throws InvalidOperationException.
        /// </summary>
        private void SyncOnDefaultState(State defaultState)
        {
            switch (defaultState)
            {
                case State.Acquisition:
                    // The encoder factory is installed even when the machine is already acquiring.
                    if (_businessStateMachine.CurrentState != State.Acquisition)
                    {
                        _businessStateMachine.ResumeAcquisition();
                        _inspection.Start();
                    }
                    _inspection.SetEncoderProcessFactory(new EncoderDataProcessFactory());
                    break;
                case State.Analysis:
                    if (_businessStateMachine.CurrentState != State.Analysis)
                        _businessStateMachine.GoToAnalysis();
                    _inspection.SetEncoderProcessFactory(new NullEncoderDataProcessFactory());
                    break;

                case State.Calibration:
                    TransitionFromAcquisitionToCalibration();
                    break;
                case State.Setup:
                    TransitionFromAcquisitionToSetup();
                    break;
                default:
                    throw new InvalidOperationException($"The default state provided: {defaultState} is unknown.");
            }
        }

        /// <summary>
        /// Wraps the live inspection encoder collection so its identifiers can be put back after
        /// calibration.
        /// </summary>
        private IStateRestorer RestoreEncoders()
        {
            return new InspectionEncodersIdentifierRestorer(_businessStateMachine.BusinessCore.Encoding.InspectionEncoders);
        }

        //Forcing time for multi axis features in the setup / cal and analysis will block the change of the encoders.
        //The multi axis views need to know where the Y position is to refresh the plot.
        private void ForceTime()
        {
            // Every inspection encoder is set to the time encoder whatever its current axis. The
            // cast throws InvalidCastException if an entry is not a ChoiceValue.
            foreach (IChoiceValue<EncoderIdentifier> encoderId in _businessStateMachine.BusinessCore.Encoding.InspectionEncoders.Values)
            {
                ((ChoiceValue<EncoderIdentifier>)encoderId).SetValue(EncoderIdentifier.TimeEncoderIdentifier);
            }
        }

        /// <summary>
        /// Captures the current layout id so calibration can change the layout and the return to
        /// acquisition can reselect it.
        /// </summary>
        private IStateRestorer RestoreLayout()
        {
            return new LayoutSelectionRestorer(_ultrasoundController.DisplaySettings.LayoutId);
        }

        /// <summary>
        /// Guard for calibration entry: it passes only while the calibration model is not
        /// activated.
        /// </summary>
        private void EnsureNotCalibrating()
        {
            if (_calibrationModel.IsActivated == false)
            {
                return;
            }

            throw new InvalidOperationException("Already in calibration state.");
        }

        /// <summary>
        /// Gives the calibration model a new acquisition controller, a calibration pipeline
        /// configurator over BusinessCore and its own group backup, plus the gain for the selected
        /// group.
        /// </summary>
        private void ActivateCalibrationModel()
        {
            _calibrationAcquisitionController = new CalibrationAcquisitionController();
            _calibrationBusinessPipelineConfigurator = new BusinessPipelineConfigurator(_businessStateMachine.BusinessCore);
            CalibrationStateBackupAndRestore acquisitionModelStateBackupAndRestore = new CalibrationStateBackupAndRestore(_groups);
            ITimeCorrectedGain timeCorrectedGain = GetTimeCorrectedGain();
            ICalibrationService calibrationService = _businessStateMachine.BusinessCore.CalibrationService;
            _calibrationModel.Activate(_calibrationAcquisitionController, _calibrationBusinessPipelineConfigurator,
                calibrationService, timeCorrectedGain, acquisitionModelStateBackupAndRestore);
        }

        /// <summary>
        /// Disposes any earlier calibration configurator and controller, then initializes the model
        /// with the caller's acquisition configurator instead of a calibration one.
        /// </summary>
        private void InitializeManualCalibrationModel()
        {
            _calibrationBusinessPipelineConfigurator?.Dispose();
            _calibrationAcquisitionController?.Dispose();
            _calibrationAcquisitionController = new CalibrationAcquisitionController();

            ITimeCorrectedGain timeCorrectedGain = GetTimeCorrectedGain();
            ICalibrationService calibrationService = _businessStateMachine.BusinessCore.CalibrationService;
            _calibrationModel.InitializeManual(_calibrationAcquisitionController, _acquisitionBusinessPipelineConfigurator,
                calibrationService, timeCorrectedGain);
        }

        /// <summary>
        /// For example, a selected PhasedArray group yields the phased array gain and a front panel
        /// group (None) yields null. Any other technology throws NotSupportedException.
        /// </summary>
        private ITimeCorrectedGain GetTimeCorrectedGain()
        {
            switch (_groups.CurrentSelection.Value.GroupTechnology.Value)
            {
                case Technology.PhasedArray:
                    return _businessStateMachine.BusinessCore.PhasedArrayTechnology.TimeCorrectedGain;
                case Technology.Conventional:
                    return _businessStateMachine.BusinessCore.ConventionalTechnology.TimeCorrectedGain;
                case Technology.None: //Front Panel
                    return null;
                default:
                    throw new NotSupportedException("Invalid group technology");
            }
        }

        /// <summary>
        /// Guard, deactivation and restore run in that order; the restore happens inside a pipeline
        /// pause scope after the model has released its controller and configurator.
        /// </summary>
        private void ReturnFromCalibrationState()
        {
            EnsureCalibrating();

            using (_businessStateMachine.BusinessCore.DataPipeline.GetScopePauseUnpause())
            {
                DeactivateCalibrationModel();
                _returnFromCalibrationRestorer.Restore();
                // Cleared so a later entry into calibration stores a new backup.
                _returnFromCalibrationRestorer = null;
            }
        }

        /// <summary>
        /// Guard for leaving calibration: it passes only while the calibration model is activated.
        /// </summary>
        private void EnsureCalibrating()
        {
            if (_calibrationModel.IsActivated)
            {
                return;
            }

            throw new InvalidOperationException("The current state is not calibration.");
        }

        /// <summary>
        /// The model is deactivated before the configurator and controller it was given are
        /// disposed.
        /// </summary>
        private void DeactivateCalibrationModel()
        {
            _calibrationModel.Deactivate();
            _calibrationBusinessPipelineConfigurator.Dispose();
            _calibrationBusinessPipelineConfigurator = null;
            _calibrationAcquisitionController.Dispose();
            _calibrationAcquisitionController = null;
        }

        /// <summary>
        /// Recomputes live DGS for every phased array or conventional context group already marked
        /// DGS calibrated; other groups are left unchanged.
        /// </summary>
        private void UpdateDgsCurve()
        {
            IBusinessCore businessCore = _businessStateMachine.BusinessCore;
            //DGS curve should be updated for all contexts.
            foreach (IPhasedArrayConventionalContextGroup contextGroup in businessCore.ContextGroups.FilterByType<IPhasedArrayConventionalContextGroup>())
            {
                if (contextGroup.CalibrationState.DistanceGainSizingCalibrated.Value)
                {
                    // A temporary editor is created in the Acquisition state and disposed right
                    // after the calculation.
                    LiveDgsEditor liveDgsEditor = new LiveDgsEditor(businessCore.CalibrationService, contextGroup, State.Acquisition, null);

                    // Uses the first context's echo position and amplitude; First throws
                    // InvalidOperationException if the group has no contexts.
                    IDGSContextInfo dgsInfo = contextGroup.Contexts.First().DgsInfo;
                    liveDgsEditor.CalculateDgs(dgsInfo.EchoPosition, dgsInfo.EchoAmplitude);
                    liveDgsEditor.Dispose();
                }
            }
        }
    }
}
