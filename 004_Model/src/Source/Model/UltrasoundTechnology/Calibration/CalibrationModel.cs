/*
 * Runs one calibration session at a time for a selected ultrasound group. Activate (or
 * InitializeManual) supplies the acquisition controller, pipeline configurator, calibration
 * service and state backuper, and derives from them the calibratable groups, the selected group
 * and the calibration types it allows. Most Start methods follow the same steps: check the guards,
 * open a pipeline configuration scope, back up state into a StateRestorerComposite, set
 * IsCalibrating, clear the pipeline configuration, build the calibration object and subscribe to
 * its Leaved event. OnCalibrationLeaved then restores the backed-up state and disposes the
 * readings, the layout and the reading factory. Deactivate and Dispose release the collaborators
 * again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Reading;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Calibration.DGS;
using Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer;
using Minoza.Model.UltrasoundTechnology.Calibration.Tofd;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using Minoza.Model.UltrasoundTechnology.Sizing;
using BaseUtil.Net.Collections;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Inspection;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Inspection.Encoder.Calibration;
using Minoza.Model.Inspection.Encoder.Preset;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Utilities;
using Minoza.Model.Alarm;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Builders;
using Minoza.Model.Layout.Data;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.Position;
using Minoza.Model.UltrasoundTechnology.Zoom;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;
using GatePeakType = Minoza.Model.UltrasoundTechnology.Gate.GatePeakType;
using DataType = Minoza.Model.Data.DataType;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
	internal partial class CalibrationModel : IInternalCalibrationModel
	{
		private readonly IInternalGroups _groups;
		/// <summary>
		/// Read-only to outside callers; only this class changes it, through SetValue. While true,
		/// EnsureNotCalibrating rejects any further Start call.
		/// </summary>
		private readonly ObservableValue<bool> _isCalibrating;
		/// <summary>
		/// Rebuilt by UpdateAvailableCalibrationTypes whenever the selected group changes, and
		/// emptied by Deactivate; EnsureCalibrationIsAvailable checks Start calls against it.
		/// </summary>
		private readonly LocalObservableList<CalibrationType> _availableCalibrationTypes;
		/// <summary>
		/// Mirrors the sizing types the selected group offers; the TCG, DGS and DAC starts check it
		/// alongside the calibration types.
		/// </summary>
		private readonly LocalObservableList<SizingType> _availableSizingCalibrationTypes;
		private readonly IReadingSource _readingSource;
		private readonly IDisplaySettings _displaySettings;
		private readonly IInternalAlarmSelection _alarmSelection;
		/// <summary>
		/// Not readonly because Dispose disposes it and sets it to null.
		/// </summary>
		private ChoiceProperty<IGroup> _groupSelection;
		private readonly IPalettes _palettes;
		private readonly EmptyCyclePublisher _emptyCyclePublisher;
		private readonly IEncoding _encoding;
		private readonly ICursorPositions _cursorPositions;
		private readonly IInternalPositionCollection _positionCollection;
		private readonly IBusinessCore _businessCore;
		private readonly IPlaybackCommandManager _playbackCommandManager;
		/// <summary>
		/// Its available items are the _groupsAvailableForCalibration list, so swapping that list
		/// changes the choices _groupSelection offers.
		/// </summary>
		private readonly ChoiceValue<IGroup> _swapableGroupSelectionValue;
		private readonly IMergedAxisUpdater _mergedAxisUpdater;

		/// <summary>
		/// The fields from here to _stateBackuper are assigned in Activate or InitializeManual and
		/// set back to null by Deactivate.
		/// </summary>
		private ICalibrationAcquisitionController _calibrationAcquisitionController;
		private IBusinessPipelineConfigurator _calibrationBusinessPipelineConfigurator;
		private IBusinessPipelineConfigurator _acquisitionBusinessPipelineConfigurator;
		private ICalibrationService _calibrationService;
		private ITimeCorrectedGain _timeCorrectedGain;
		private IStateBackuper _stateBackuper;
		/// <summary>
		/// Calls OnGroupSelectionChanged when _groupSelection changes; it exists only between
		/// activation and Deactivate.
		/// </summary>
		private PropertyChangeActionTrigger _groupChangedActionTrigger;
		/// <summary>
		/// Built at the start of a calibration and replayed, then dropped, in OnCalibrationLeaved.
		/// </summary>
		private StateRestorerComposite _stateRestorer;
		/// <summary>
		/// The running calibration; OnCalibrationLeaved unsubscribes from it and Deactivate asks it
		/// to Leave.
		/// </summary>
		private ILeavable _lastStartedLeavable;
		/// <summary>
		/// Set by ConfigureEnvelopesForDacCalibration and passed to SetToReference by
		/// AutoSetToReference.
		/// </summary>
		private CScanDataIdentifier _referencePeakDataId;
		private ReadingDescriptorFactory _readingDescriptorFactory;
		private readonly LocalObservableList<IGroup> _groupsAvailableForCalibration;
		/// <summary>
		/// Both flags are computed in Activate from the group chosen there and are passed to the
		/// TCG and DGS editors.
		/// </summary>
		private bool _isPositionGateSynchroOnGateI;
		private bool _isAScanSynchroOnGateI;
		/// <summary>
		/// Readings returns null while this is null; OnCalibrationLeaved empties its reading list
		/// and disposes it.
		/// </summary>
		private ICalibrationReadingConfigurator _readingsConfigurator;
		private ReadingConfiguratorFactory _readingConfiguratorFactory;
		/// <summary>
		/// The DAC layout, built in InitializeDacCalibration and disposed in OnCalibrationLeaved.
		/// </summary>
		private IInternalLayout _layout;
		private readonly IInternalInspection _inspection;

		public IChoiceProperty<IGroup> GroupSelection
		{
			get
			{
				return _groupSelection;
			}
		}

		public IValueProperty<bool> IsCalibrating { get; }

		public IObservableReadOnlyList<CalibrationType> AvailableCalibrations
		{
			get
			{
				return _availableCalibrationTypes;
			}
		}

		public IObservableReadOnlyList<SizingType> AvailableSizingCalibrations
		{
			get
			{
				return _availableSizingCalibrationTypes;
			}
		}

		public ILayout Layout
		{
			get
			{
				return _layout;
			}
		}

		/// <summary>
		/// Null-conditional, so callers get null rather than an exception when no readings
		/// configurator exists.
		/// </summary>
		public IObservableReadOnlyList<IReading> Readings
		{
			get { return _readingsConfigurator?.SelectedActiveReadings; }
		}

		/// <summary>
		/// Set by StartVelocity to the object it returns; OnCalibrationLeaved does not reset it.
		/// </summary>
		public IVelocityCalibration VelocityCalibration { get; set; }
		public ICombinableCalibration CombinableCalibration { get; set; }
		public bool IsActivated { get; private set; }
		public IEncoderPresets EncoderPresets { get; }

		/// <summary>
		/// Copied into every ReadingConfiguratorFactory built here.
		/// </summary>
		public bool IsExecutingTests { get; set; }

		public CalibrationModel(IInternalGroups groups, IReadingSource readingSource, IDisplaySettings displaySettings,  IInternalAlarmSelection alarmSelection, IPalettes palettes, EmptyCyclePublisher emptyCyclePublisher, IEncoding encoding, IMergedAxisUpdater mergedAxisUpdater, ICursorPositions cursorPositions, IInternalPositionCollection positionCollection, IBusinessCore businessCore, IEncoderPresets encoderPresets, IPlaybackCommandManager playbackCommandManager, IInternalInspection inspection)
		{
			// Argument checks run before any field is assigned, so a null collaborator leaves no
			// partly built instance.
			groups.ThrowIfNull("groups");
			readingSource.ThrowIfNull("readingSource");
			displaySettings.ThrowIfNull("displaySettings");
			alarmSelection.ThrowIfNull("alarmSelection");
			palettes.ThrowIfNull("palettes");
			emptyCyclePublisher.ThrowIfNull("emptyCyclePublisher");
			encoding.ThrowIfNull("encoding");
			mergedAxisUpdater.ThrowIfNull("mergedAxisUpdater");
			if (cursorPositions == null) throw new ArgumentNullException("cursorPositions");
			if (positionCollection == null) throw new ArgumentNullException("positionCollection");
			if (businessCore == null) throw new ArgumentNullException("businessCore");
			_groups = groups;
			_readingSource = readingSource;
			_displaySettings = displaySettings;
			_alarmSelection = alarmSelection;
			_palettes = palettes;
			_emptyCyclePublisher = emptyCyclePublisher;
            _playbackCommandManager = playbackCommandManager;
			_encoding = encoding;
			_mergedAxisUpdater = mergedAxisUpdater;
			_cursorPositions = cursorPositions;
			_positionCollection = positionCollection;
			_businessCore = businessCore;
			_inspection = inspection;
			EncoderPresets = encoderPresets;

			// The builders come from shared pools and are reset before configuration, so the built
			// value and property start only from the settings chained below.
			var isCalibratingValueBuilder = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
			isCalibratingValueBuilder.Reset();

			var isCalibratingPropertyBuilder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging);
			isCalibratingPropertyBuilder.Reset();

			// Starts false; SetReadOnly keeps outside code from writing it, while SetValue is
			// still used internally.
			_isCalibrating = isCalibratingValueBuilder
				.SetReadOnly(true)
				.SetValue(false)
				.BuildResult("IsCalibratingValue");

			// Wraps _isCalibrating so callers can observe it through the public property.
			IsCalibrating = isCalibratingPropertyBuilder
				.SetSourceValue(_isCalibrating)
				.BuildResult("IsCalibratingProperty");

			// The chain runs from _groupSelection to _swapableGroupSelectionValue to this list;
			// Activate swaps the list contents instead of replacing any of these objects.
			_groupsAvailableForCalibration = new LocalObservableList<IGroup>();
			_swapableGroupSelectionValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<IGroup>()
				.SetAvailableItemsExternal(_groupsAvailableForCalibration)
				.BuildResult("Default empty group selector");

			_groupSelection = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<IGroup>()
				.SetSourceValue(_swapableGroupSelectionValue)
				.BuildResult();

			_availableCalibrationTypes = new LocalObservableList<CalibrationType>();
			_availableSizingCalibrationTypes = new LocalObservableList<SizingType>();
		}

		/// <summary>
		/// Must be called while deactivated, or EnsureDeactivated throws. timeCorrectedGain is the
		/// one argument not checked for null.
		/// </summary>
		public void Activate(ICalibrationAcquisitionController calibrationAcquisitionController, IBusinessPipelineConfigurator calibrationBusinessPipelineConfigurator, ICalibrationService calibrationService, ITimeCorrectedGain timeCorrectedGain, IStateBackuper stateBackuper)
		{
			calibrationAcquisitionController.ThrowIfNull("calibrationAcquisitionController");
			calibrationBusinessPipelineConfigurator.ThrowIfNull("calibrationBusinessPipelineConfigurator");
			calibrationService.ThrowIfNull("calibrationService");
			stateBackuper.ThrowIfNull("stateBackuper");
			EnsureDeactivated();
			_calibrationAcquisitionController = calibrationAcquisitionController;
			_calibrationBusinessPipelineConfigurator = calibrationBusinessPipelineConfigurator;
			_calibrationService = calibrationService;
			_timeCorrectedGain = timeCorrectedGain;
			_stateBackuper = stateBackuper;
			// Thickness lookups go to GetThicknessSource, which always throws, and gate
			// synchronization lookups go to GetGateSynchronization.
			_readingDescriptorFactory = new ReadingDescriptorFactory(_groups.CurrentSelection, GetThicknessSource, GetGateSynchronization);

			// Maps each calibratable business group to the model group with the same ID. A
			// business group without a match becomes a null entry; for example, calibratable IDs 1
			// and 3 against model groups 1 and 2 give [group 1, null].
			var calibratableGroupIds = _calibrationService.CalibratableGroups.Select(calibratableGroup => _groups.CurrentSelection.AvailableValues.FirstOrDefault(g => g.ID == calibratableGroup.ID)).ToList();

			// Keeps the current global selection if it is calibratable; otherwise takes the first
			// entry, which can be null.
			var groupForCalibration = calibratableGroupIds.Contains(_groups.CurrentSelection.Value) ? _groups.CurrentSelection.Value : calibratableGroupIds.FirstOrDefault();

			_groupsAvailableForCalibration.Swap(calibratableGroupIds);

			// Assigns when a group was found, or when no groups are offered at all, in which case
			// null is assigned and the selection is cleared.
			if (groupForCalibration != null || (groupForCalibration == null && _groupSelection.AvailableValues.Count == 0))
			{
				_groupSelection.Value = groupForCalibration;
			}

			// Null is passed through too: calibration types then fall back to Encoders alone, and
			// sizing types stay as they were.
			UpdateAvailableCalibrationTypes(groupForCalibration);
			UpdateAvailableSizingCalibrationTypes(groupForCalibration);
			// Created after the initial assignment above, so that assignment does not go through
			// OnGroupSelectionChanged.
			_groupChangedActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_groupSelection, OnGroupSelectionChanged);
			
			// Set before the flags below are computed; the Start methods check it through
			// EnsureActivated.
			IsActivated = true;

			_isPositionGateSynchroOnGateI = IsAtLeastOneGateSynchronizedOnICrossing(_groupSelection.Value);
			// True only when a group was chosen and its A-scan is synchronized on gate I.
			_isAScanSynchroOnGateI = (groupForCalibration != null) && groupForCalibration.AScanSynchronization.Value == AScanSynchronizationType.OnGateI;
		}

		/// <summary>
		/// Lighter setup for the live manual TCG editor. It stores the acquisition pipeline
		/// configurator instead of the calibration one, does not check or set IsActivated, and does
		/// not compute available types or synchronization flags. It changes the selection only when
		/// a calibratable group exists.
		/// </summary>
		public void InitializeManual(ICalibrationAcquisitionController calibrationAcquisitionController, IBusinessPipelineConfigurator acquisitionBusinessPipelineConfigurator, ICalibrationService calibrationService, ITimeCorrectedGain timeCorrectedGain)
		{
			calibrationAcquisitionController.ThrowIfNull("calibrationAcquisitionController");
			acquisitionBusinessPipelineConfigurator.ThrowIfNull("acquisitionBusinessPipelineConfigurator");
			calibrationService.ThrowIfNull("calibrationService");
			_calibrationAcquisitionController = calibrationAcquisitionController;
			_acquisitionBusinessPipelineConfigurator = acquisitionBusinessPipelineConfigurator;
			_calibrationService = calibrationService;
			_timeCorrectedGain = timeCorrectedGain;

			var calibratableGroupIds = _calibrationService.CalibratableGroups.Select(calibratableGroup => _groups.CurrentSelection.AvailableValues.FirstOrDefault(g => g.ID == calibratableGroup.ID)).ToList();

			var groupForCalibration = calibratableGroupIds.Contains(_groups.CurrentSelection.Value) ? _groups.CurrentSelection.Value : calibratableGroupIds.FirstOrDefault();

			_groupsAvailableForCalibration.Swap(calibratableGroupIds);

			if (groupForCalibration != null)
			{
				_groupSelection.SetValue(groupForCalibration);
			}

			_groupChangedActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_groupSelection, OnGroupSelectionChanged);
		}

		/// <summary>
		/// Throws if not activated. The running calibration is asked to leave before its
		/// collaborators are set to null.
		/// </summary>
		public void Deactivate()
		{
			EnsureActivated();
			_lastStartedLeavable?.Leave();
			_lastStartedLeavable = null;
			// The trigger is disposed before the lists are cleared, so clearing them cannot reach
			// OnGroupSelectionChanged through it.
			_groupChangedActionTrigger?.Dispose();
			_groupChangedActionTrigger = null;
			_groupsAvailableForCalibration?.Clear();
			_availableCalibrationTypes?.Clear();
			_availableSizingCalibrationTypes?.Clear();
			_readingDescriptorFactory = null;
			_calibrationAcquisitionController = null;
			_calibrationBusinessPipelineConfigurator = null;
			_acquisitionBusinessPipelineConfigurator = null;
			_calibrationService = null;
			_timeCorrectedGain = null;
			_stateBackuper = null;
			IsActivated = false;
		}

		/// <summary>
		/// Needs no activation; the next TCG editor built here receives this instance.
		/// </summary>
		public void UpdateTimeCorrectedGain(ITimeCorrectedGain timeCorrectedGain)
		{
			_timeCorrectedGain = timeCorrectedGain;
		}

		/// <summary>
		/// Guards run in order: activation, no running calibration, then Sensitivity among the
		/// selected group's types.
		/// </summary>
		public ISensitivityCalibration StartSensitivity()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.Sensitivity);

			// Everything inside runs within a single pipeline configuration scope; the using
			// statement disposes it even when construction throws.
			using (GetDataPipelineScopeStopStarter())
			{
				// Created before the composite, so it captures the thickness source choice as it
				// was before the calibration.
				var thicknessSourceRestorer = new ThicknessSourceRestorer(_groups.GetCurrentGroup().ThicknessSourceChoiceValue);

				_stateRestorer = new StateRestorerComposite
								 {
									 _stateBackuper.Backup(),
									 ToggleGateAndGetRestorer(GateID.I),
									 thicknessSourceRestorer
								 };

				// Set before the pipeline is cleared, so a nested Start call from here on is
				// rejected.
				_isCalibrating.SetValue(true);

				_calibrationBusinessPipelineConfigurator.ClearConfiguration();

				// Builds a new reading factory bound to the currently selected group and the
				// calibration pipeline.
				InitializeReadingConfiguratorFactory();

				var sensitivityCalibration = new SensitivityCalibration(_groupSelection,
                                                                        _calibrationAcquisitionController,
                                                                        _calibrationBusinessPipelineConfigurator,
                                                                        _readingConfiguratorFactory,
                                                                        _calibrationService,
                                                                        _displaySettings,
                                                                        _readingDescriptorFactory,
                                                                        _palettes,
                                                                        _emptyCyclePublisher,
                                                                        _mergedAxisUpdater);

				// Registers the Leaved handler that undoes everything set up above.
				SetLeavableCalibration(sensitivityCalibration);

				return sensitivityCalibration;
			}
		}

		/// <summary>
		/// Same steps as StartSensitivity, plus a GainRestorer so gain changes made during wedge
		/// delay calibration are undone on leave.
		/// </summary>
		public IWedgeDelayCalibration StartWedgeDelay()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.WedgeDelay);

			using (GetDataPipelineScopeStopStarter())
			{
				var thicknessSourceRestorer = new ThicknessSourceRestorer(_groups.GetCurrentGroup().ThicknessSourceChoiceValue);

				_stateRestorer = new StateRestorerComposite
								 {
									 _stateBackuper.Backup(),
									 ToggleGateAndGetRestorer(GateID.I),
									 new GainRestorer(_groups.GetCurrentGroup()),
									 thicknessSourceRestorer
								 };

				_isCalibrating.SetValue(true);

				_calibrationBusinessPipelineConfigurator.ClearConfiguration();

				InitializeReadingConfiguratorFactory();

				var wedgeDelayCalibration = new WedgeDelayCalibration(_groupSelection,
                                                                      _calibrationAcquisitionController,
                                                                      _calibrationBusinessPipelineConfigurator,
                                                                      _readingConfiguratorFactory,
                                                                      _calibrationService,
                                                                      _displaySettings,
                                                                      _readingDescriptorFactory,
                                                                      _palettes,
                                                                      _emptyCyclePublisher,
                                                                      _mergedAxisUpdater);

				// Activates the calibration's layout so its scans reach the pipeline, which
				// StartSensitivity does not do.
				wedgeDelayCalibration.LayoutDisplayed.Activate(false, true, true);

				SetLeavableCalibration(wedgeDelayCalibration);

				return wedgeDelayCalibration;
			}
		}

		/// <summary>
		/// No EnsureCalibrationIsAvailable check here, so velocity can be started even when
		/// Velocity is not among the available types.
		/// </summary>
		public IVelocityCalibration StartVelocity()
		{
			EnsureActivated();
			EnsureNotCalibrating();

			using (GetDataPipelineScopeStopStarter())
			{
				var thicknessSourceRestorer = new ThicknessSourceRestorer(_groups.GetCurrentGroup().ThicknessSourceChoiceValue);

				_stateRestorer = new StateRestorerComposite
								 {
									 _stateBackuper.Backup(),
									 ToggleGateAndGetRestorerForVelocity(GateID.I, GateID.A),
									 new GainRestorer(_groups.GetCurrentGroup()),
									 thicknessSourceRestorer
								 };

				_isCalibrating.SetValue(true);

				_calibrationBusinessPipelineConfigurator.ClearConfiguration();

				InitializeReadingConfiguratorFactory();

				var velocityCalibration = new VelocityCalibration(_groupSelection,
                                                                  _calibrationAcquisitionController,
                                                                  _calibrationBusinessPipelineConfigurator,
                                                                  _readingConfiguratorFactory,
                                                                  _calibrationService,
                                                                  _displaySettings,
                                                                  _readingDescriptorFactory,
                                                                  _palettes,
                                                                  _emptyCyclePublisher,
                                                                  _mergedAxisUpdater);

				velocityCalibration.LayoutDisplayed.Activate(false, true, true);

				SetLeavableCalibration(velocityCalibration);

				VelocityCalibration = velocityCalibration;

				return velocityCalibration;
			}
		}

		public ICombinableCalibration StartCombinable()
		{
			EnsureActivated();
			EnsureNotCalibrating();

			using (GetDataPipelineScopeStopStarter())
			{
				var thicknessSourceRestorer = new ThicknessSourceRestorer(_groups.GetCurrentGroup().ThicknessSourceChoiceValue);

				_stateRestorer = new StateRestorerComposite
				{
									 _stateBackuper.Backup(),
									 ToggleGateAndGetRestorer(GateID.I, GateID.A),
									 thicknessSourceRestorer
								 };

				_isCalibrating.SetValue(true);

				_calibrationBusinessPipelineConfigurator.ClearConfiguration();

				InitializeReadingConfiguratorFactory();

				var combinableCalibration = new Calibration.CombinableCalibration(_groupSelection,
																				   _calibrationAcquisitionController,
																				   _calibrationBusinessPipelineConfigurator,
																				   _readingConfiguratorFactory,
																				   _calibrationService,
																				   this._displaySettings,
																				   _readingDescriptorFactory,
																				   _palettes,
																				   _emptyCyclePublisher,
																				   _mergedAxisUpdater);

				combinableCalibration.LayoutDisplayed.Activate(false, true, true);

				SetLeavableCalibration(combinableCalibration);

				CombinableCalibration = combinableCalibration;

				return combinableCalibration;
			}
		}

		/// <summary>
		/// Requires both the TimeCorrectedGain calibration type and the Tcg sizing type for the
		/// selected group.
		/// </summary>
		public ISignalCorrectionByPositionCurveEditor StartTimeCorrectedGainManualCalibration()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.TimeCorrectedGain);

			if (!_availableSizingCalibrationTypes.Contains(SizingType.Tcg))
			{
				throw new InvalidOperationException("Time Corrected Gain calibration is not available with selected group.");
			}

			using (GetDataPipelineScopeStopStarter())
			{
				// Backs up state, enables gate I, switches the correction type to Dgs, sets
				// IsCalibrating and builds the reading factory.
				InitializeSizingCalibration();

				var temp = new TimeCorrectedGainCurveEditor(
					_groupSelection,
					_calibrationAcquisitionController,
					_calibrationBusinessPipelineConfigurator,
					_readingConfiguratorFactory,
					_timeCorrectedGain,
					_calibrationService,
					_displaySettings,
					isManual: true,
					palettes: _palettes,
					emptyCyclePublisher: _emptyCyclePublisher,
					mergedAxisUpdater: _mergedAxisUpdater,
					isPositionGateSynchro: _isPositionGateSynchroOnGateI,
					isAScanSynchro: _isAScanSynchroOnGateI,
					isNeedLayout: true,
					isNeedUpdateGate: true,
					isAcquisitionPipelineConfigurator: false,
					isEditableContextSelector: true);

				temp.LayoutDisplayed.Activate(false, true, true);

				// Keeps the editor as the running calibration so leaving it restores state.
				SetLeavableCalibration(temp);

				return temp;
			}
		}

		/// <summary>
		/// Availability is checked against the TimeCorrectedGain calibration type and the Dgs
		/// sizing type.
		/// </summary>
		public IDgsCalibration StartDistanceGainSizingCalibration()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.TimeCorrectedGain);

			if (!_availableSizingCalibrationTypes.Contains(SizingType.Dgs))
			{
				throw new InvalidOperationException("Time Corrected Gain calibration is not available with selected group.");
			}

			using (GetDataPipelineScopeStopStarter())
			{
				var thicknessSourceRestorer = new ThicknessSourceRestorer(_groups.GetCurrentGroup().ThicknessSourceChoiceValue);

				_stateRestorer = new StateRestorerComposite
				{
					_stateBackuper.Backup(),
					ToggleGateAndGetRestorer(GateID.I),
					ChangeUltrasoundCorrectionTypeAndGetRestorer(UltrasoundCorrectionType.Dgs),
					thicknessSourceRestorer
				};

				_isCalibrating.SetValue(true);

				_calibrationBusinessPipelineConfigurator.ClearConfiguration();

				// Direct cast: a selected group that is not a concrete Group throws
				// InvalidCastException here.
				var group = (Group)_groupSelection.Value;

				// Built locally with the same settings as InitializeReadingConfiguratorFactory and
				// handed only to DgsCalibration; _readingConfiguratorFactory is not updated.
				var readingConfiguratorFactory = new ReadingConfiguratorFactory(
					cScanDataAccessor: _calibrationAcquisitionController,
					aScanDataAccessor: null,
					readingSource: _readingSource,
					readingDescriptorFactory: _readingDescriptorFactory,
					businessPipelineConfigurator: _calibrationBusinessPipelineConfigurator,
					group: group,
					percentageMode: _displaySettings.PercentageMode,
					velocity: group.Velocity.TotalVelocity,
					ultrasoundUnitType: group.UltrasoundUnitType)
				{
					IsExecutingTests = this.IsExecutingTests
				};

				var dgsCalibration = new DgsCalibration(
					groupSelector: _groupSelection,
					calibrationAcquisitionController: _calibrationAcquisitionController,
					businessPipelineConfigurator: _calibrationBusinessPipelineConfigurator,
					readingConfiguratorFactory: readingConfiguratorFactory,
					businessCalibration: _calibrationService,
					displaySettings: _displaySettings,
					palettes: _palettes,
					emptyCyclePublisher: _emptyCyclePublisher,
					mergedAxisUpdater: _mergedAxisUpdater,
					isPositionGateSynchro: _isPositionGateSynchroOnGateI,
					isAScanSynchro: _isAScanSynchroOnGateI,
					isNeedLayout: true, 
					isNeedUpdateGate: true,
					isAcquisitionPipelineConfigurator: false);

				dgsCalibration.LayoutDisplayed.Activate(false, true, true);

				SetLeavableCalibration(dgsCalibration);

				return dgsCalibration;
			}
		}

		/// <summary>
		/// Sets the peak type of each listed gate in the selected group's C-scan gate accessor to
		/// the highest peak edge.
		/// </summary>
		private void ForcePeakTypeToHighest(GateID[] gateIds)
		{
			var cScanGateAccessor = _groupSelection.Value.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor;

			foreach (var gateId in gateIds)
			{
				var gate = cScanGateAccessor.GetGate((uint)gateId);
				gate.PeakType.Value = GatePeakType.HighestPeakEdge;
			}
		}

		public ISignalCorrectionByPositionCurveEditor StartTimeCorrectedGainCalibration()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.TimeCorrectedGain);

			if (!_availableSizingCalibrationTypes.Contains(SizingType.Tcg))
			{
				throw new InvalidOperationException("Time Corrected Gain calibration is not available with selected group.");
			}

			using (GetDataPipelineScopeStopStarter())
			{
				InitializeSizingCalibration();
				ForcePeakTypeToHighest(new[]{GateID.I});

				var temp = new TimeCorrectedGainCurveEditor(
					_groupSelection,
					_calibrationAcquisitionController,
					_calibrationBusinessPipelineConfigurator,
					_readingConfiguratorFactory,
					_timeCorrectedGain,
					_calibrationService,
					_displaySettings,
					false,
					palettes: _palettes,
					emptyCyclePublisher: _emptyCyclePublisher,
					mergedAxisUpdater: _mergedAxisUpdater,
					isPositionGateSynchro: _isPositionGateSynchroOnGateI,
					isAScanSynchro: _isAScanSynchroOnGateI,
					isNeedLayout: true,
					isNeedUpdateGate: true,
					isAcquisitionPipelineConfigurator: false,
					isEditableContextSelector: true);

				temp.LayoutDisplayed.Activate(false, true, true);

				SetLeavableCalibration(temp);

				return temp;
			}
		}

		/// <summary>
		/// Has no activation or calibration guards and registers no leavable. It relies on
		/// InitializeManual having set the acquisition pipeline configurator and works on the given
		/// selection, not on _groupSelection.
		/// </summary>
		public ISignalCorrectionByPositionCurveEditor GetTimeCorrectedGainManualEditor(IChoiceProperty<IGroup> groupSelection)
		{
			var currentGroup = groupSelection.Value;

			var isPositionGateSynchroOnGateI = IsAtLeastOneGateSynchronizedOnICrossing(currentGroup);
			var isGateSynchroOnIForVelocity = groupSelection.Value.AScanSynchronization.Value == AScanSynchronizationType.OnGateI;

			// The editor is built within a configuration scope of the acquisition pipeline.
			using (_acquisitionBusinessPipelineConfigurator.GetPipelineConfigurationScope())
			{
				return new TimeCorrectedGainCurveEditorLive(
					groupSelection,
					_calibrationAcquisitionController,
					_acquisitionBusinessPipelineConfigurator,
					_timeCorrectedGain,
					_calibrationService,
					isPositionGateSynchroOnGateI,
					isGateSynchroOnIForVelocity);
			}
		}

		/// <summary>
		/// Callback for ReadingDescriptorFactory. First throws InvalidOperationException when the
		/// selected group has no gate with that ID.
		/// </summary>
		private GateSynchronizationType GetGateSynchronization(GateID gateId)
		{
			var gate = GetGates(_groupSelection.Value).First(g => g.ID == (uint)gateId);

			return gate.SynchronizationType.Value;
		}

		/// <summary>
		/// Only phased-array groups can report true; a null group or any other technology gives
		/// false.
		/// </summary>
		private bool IsAtLeastOneGateSynchronizedOnICrossing(IGroup targetGroupOrNull)
		{
			if (targetGroupOrNull == null || targetGroupOrNull.GroupTechnology.Value != Technology.Phasedarray)
			{
				return false;
			}

			return GetGates(targetGroupOrNull).Any(gate => gate.SynchronizationType.Value == GateSynchronizationType.OnGateICrossing);
		}

		/// <summary>
		/// Returns the gates offered by the group's current gate selector.
		/// </summary>
		private IObservableReadOnlyList<IGate> GetGates(IGroup targetGroup)
		{
			var gateSelector = targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector();

			return gateSelector.AvailableValues;
		}

		/// <summary>
		/// C-scan data comes from the acquisition controller and no A-scan accessor is supplied;
		/// velocity, unit type and percentage mode are read from the group and display settings at
		/// this moment.
		/// </summary>
		private void InitializeReadingConfiguratorFactory()
		{
			var group = (Group)_groupSelection.Value;

			_readingConfiguratorFactory = new ReadingConfiguratorFactory(
				cScanDataAccessor: _calibrationAcquisitionController,
				aScanDataAccessor: null,
				readingSource: _readingSource,
				readingDescriptorFactory: _readingDescriptorFactory,
				businessPipelineConfigurator: _calibrationBusinessPipelineConfigurator,
				group: group,
				percentageMode: _displaySettings.PercentageMode,
				velocity: group.Velocity.TotalVelocity,
				ultrasoundUnitType: group.UltrasoundUnitType)
			{
				IsExecutingTests = this.IsExecutingTests
			};
		}

		private void InitializeSizingCalibration()
		{
			var thicknessSourceRestorer = new ThicknessSourceRestorer(_groups.GetCurrentGroup().ThicknessSourceChoiceValue);

			_stateRestorer = new StateRestorerComposite
			{
				_stateBackuper.Backup(),
				ToggleGateAndGetRestorer(GateID.I),
				ChangeUltrasoundCorrectionTypeAndGetRestorer(UltrasoundCorrectionType.Dgs),
				thicknessSourceRestorer
			};

			_isCalibrating.SetValue(true);

			_calibrationBusinessPipelineConfigurator.ClearConfiguration();

			InitializeReadingConfiguratorFactory();
		}

		/// <summary>
		/// Checked against the TimeCorrectedGain type and the Dac sizing type; unlike
		/// StartDacCalibration, no envelopes are configured and the layout is not activated here.
		/// </summary>
		public IManualDacCalibration StartManualDacCalibration()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.TimeCorrectedGain);

			if (!_availableSizingCalibrationTypes.Contains(SizingType.Dac))
			{
				throw new InvalidOperationException("Distance Attenuation Correction calibration is not available for the selected group.");
			}

			using (GetDataPipelineScopeStopStarter())
			{
				InitializeDacCalibration();

				 // Single throws unless exactly one internal group has the selected ID.
				 var dacCalibration = _groups.GetAsInternalGroupCollection().Single(g => g.ID == _groupSelection.Value.ID).CreateManualDacCalibration(0);

				// If the calibration does not implement ILeavable, null is stored, no Leaved
				// handler is attached, and nothing restores state for it.
				SetLeavableCalibration(dacCalibration as ILeavable);

				return dacCalibration;
			}
		}

		/// <summary>
		/// Order matters: the layout is built with the sizing setup, the envelopes are configured,
		/// the layout is activated, and the DAC calibration is created last.
		/// </summary>
		public IDacCalibration StartDacCalibration()
		{
			EnsureActivated();
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.TimeCorrectedGain);

			if (!_availableSizingCalibrationTypes.Contains(SizingType.Dac))
			{
				throw new InvalidOperationException("Distance Attenuation Correction calibration is not available for the selected group.");
			}

			using (GetDataPipelineScopeStopStarter())
			{
				InitializeDacCalibration();

				ConfigureEnvelopesForDacCalibration();

				// The layout's scans and the envelopes reach the pipeline when it is activated (as the other calibrations' layouts).
				_layout.Activate(false, true, true);

				var dacCalibration = _groups.GetAsInternalGroupCollection().Single(g => g.ID == _groupSelection.Value.ID).CreateDacCalibration(_calibrationAcquisitionController);

				SetLeavableCalibration(dacCalibration as ILeavable);

				return dacCalibration;
			}
		}

		/// <summary>
		/// Runs the sizing setup, then builds the DAC layout with no calibration context selection,
		/// then sets up the readings.
		/// </summary>
		private void InitializeDacCalibration()
		{
			InitializeSizingCalibration();

			_layout = CreateDacLayout(
				_groupSelection,
				_calibrationBusinessPipelineConfigurator,
				_displaySettings,
				_palettes,
				_emptyCyclePublisher,
				_isPositionGateSynchroOnGateI,
				_mergedAxisUpdater,
				null);

			InitializeReadingsForDacCalibration();
		}

		/// <summary>
		/// Differs from _groups.GetCurrentGroup(): it reads _groupSelection and gives null when the
		/// selected group is not an IInternalGroup.
		/// </summary>
		private IInternalGroup GetCurrentGroup()
		{
			return _groupSelection.Value as IInternalGroup;
		}

		private void ConfigureEnvelopesForDacCalibration()
		{
			var groupId = _groupSelection.Value.ID;
			// Every context offered by the group's context selector, so each envelope spans all
			// contexts.
			var contextIds = _groupSelection.Value.FormationSettings.Contexts.Value.ContextSelector.Contexts.AvailableValues.Select(ctx => ctx.ID).ToArray();
			const uint scanId = 20;

			  var attenuationConfigKey = PipelineConfigurationKey.Create(scanId, groupId, 1);

			// The first envelope, under sub-key 1 of the same scan, becomes the controller's first
			// envelope data accessor.
			var dacEnvelopeCurveConfigurator = _calibrationBusinessPipelineConfigurator.MultiContextEnvelopeCScanData[attenuationConfigKey];
			dacEnvelopeCurveConfigurator.SetDataType(DataType.AttenuationCorrection);
			dacEnvelopeCurveConfigurator.SetSourceGate(GateID.I);
			dacEnvelopeCurveConfigurator.SetGateEventType(GateEventType.PeakEcho);
			dacEnvelopeCurveConfigurator.SetContexts(contextIds);

			var dacCycleDataHandler = dacEnvelopeCurveConfigurator.RegisterCycleDataHandler(new BusinessCycleDataHandler(_calibrationAcquisitionController.WriteData));
			_calibrationAcquisitionController.SetFirstEnvelopeGroupDataAccessor(dacCycleDataHandler);

			// The second envelope, under sub-key 2 of the same scan, becomes the controller's
			// second envelope data accessor.
			var dacDistanceConfigKey = PipelineConfigurationKey.Create(scanId, groupId, 2);

			var dacDistanceEnvelopeCurveConfigurator = _calibrationBusinessPipelineConfigurator.MultiContextEnvelopeCScanData[dacDistanceConfigKey];
			dacDistanceEnvelopeCurveConfigurator.SetDataType(DataType.AmplitudeVsDistance, EchoType.Full);
			dacDistanceEnvelopeCurveConfigurator.SetSourceGate(GateID.I);
			dacDistanceEnvelopeCurveConfigurator.SetGateEventType(GateEventType.PeakEcho);
			dacDistanceEnvelopeCurveConfigurator.SetContexts(contextIds);

			var dacDistanceCycleDataHandler = dacDistanceEnvelopeCurveConfigurator.RegisterCycleDataHandler(new BusinessCycleDataHandler(_calibrationAcquisitionController.WriteData));

			_calibrationAcquisitionController.SetSecondEnvelopeGroupDataAccessor(dacDistanceCycleDataHandler);

			// The peak of gate I on the beam of the highest echo, which set to reference brings to the reference amplitude.
			var peakConfigurator = _calibrationBusinessPipelineConfigurator.SingleContextCScanData[PipelineConfigurationKey.Create(PipelineId.TRANSMISSIONREFLEXION_TRACKING, groupId)];
			peakConfigurator.SetAmplitudeContextTracking(GateID.I, SourceContextConfiguration.SourceCondition.Maximum);
			// The returned data identifier is kept for AutoSetToReference; the polarity comes from
			// gate I, and First throws if the group has none.
			_referencePeakDataId = peakConfigurator.RegisterAmplitudeGate(GateID.I, GetGates(_groupSelection.Value).First(gate => gate.ID == (uint)GateID.I).SignalPolarity.Value);
			_calibrationAcquisitionController.SetCScanGroupDataAccessor(peakConfigurator.RegisterCycleDataHandler(new BusinessCycleDataHandler(_calibrationAcquisitionController.WriteData)));
		}

		private static IInternalLayout CreateDacLayout(
			IChoiceProperty<IGroup> groupSelector,
			IBusinessPipelineConfigurator businessPipelineConfigurator,
			IDisplaySettings displaySettings,
			IPalettes palettes,
			EmptyCyclePublisher emptyCyclePublisher,
			bool isPositionGateSynchroOnGateI,
			IMergedAxisUpdater mergedAxisUpdater,
			ICalibrationContextSelection calibrationContextSelection)
		{
			var converter = new SetupLayoutDispositionConverter();

			LayoutRoot layoutDisposition;

			// The same flag picks both the scan configuration factory and the layout disposition
			// below.
			var isUt = groupSelector.Value.GroupTechnology.Value == Technology.Ut;

			// Zoom commands throw when set and cursors are hidden in this layout.
			var builder = new LayoutBuilder(
				isUt ?
					new CalibrationScanConfigurationFactory(groupSelector.Value.FormationSettings.Contexts.Value.ContextSelector,
						groupSelector,
						displaySettings,
						palettes,
						emptyCyclePublisher,
						firstAngle: null, lastAngle: null, isTCGSynchroWithGateI: isPositionGateSynchroOnGateI) :
					new CalibrationScanConfigurationFactory(calibrationContextSelection,
						groupSelector,
						new List<INumericProperty<double>>(),
						displaySettings: displaySettings,
						businessPipelineConfigurator: businessPipelineConfigurator,
						trackingGateId: GateID.I,
						palettes: palettes,
						emptyCyclePublisher: emptyCyclePublisher,
						sectionIndex: 0,
						echoTolerance: null, referenceAmplitudeTolerance: null, firstAngle: null, lastAngle: null, isTCGSynchroWithGateI: isPositionGateSynchroOnGateI),
				mergedAxisUpdater,
				businessPipelineConfigurator, null, null,
				zoomCommand: new NullZoomCommand() { ThrowOnSet = true },
				showCursors: () => false);

			// Non-UT groups use the TCG calibration disposition; UT groups use the DAC/TCG UT
			// disposition.
			if (!isUt)
			{
				 layoutDisposition = converter.Convert(LayoutDispositionDatabase.TcgCalibration);
			}
			else
			{
				 layoutDisposition = converter.Convert(LayoutDispositionDatabase.CreateDacTcgCalibrationUt(false));
			}

			return (builder.Build(layoutDisposition));
		}

		/// <summary>
		/// No explicit EnsureActivated: when deactivated, the type list is empty, so the
		/// availability check throws first; GetDataPipelineScopeStopStarter also checks activation.
		/// </summary>
		public IEncodersCalibration StartEncodersCalibration()
		{
			EnsureNotCalibrating();
			EnsureCalibrationIsAvailable(CalibrationType.Encoders);

			using (GetDataPipelineScopeStopStarter())
			{
				// Only the general backup is taken, since no gates or group settings change here.
				_stateRestorer = new StateRestorerComposite { _stateBackuper.Backup() };

				_isCalibrating.SetValue(true);

				_calibrationBusinessPipelineConfigurator.ClearConfiguration();

				// The distance and step-per-distance unit choices come from the shared units
				// instance.
				var units = Tool.Units.Instance;

				var encodersCalibration = new EncodersCalibration(_encoding,
				                                                  _calibrationBusinessPipelineConfigurator,
				                                                  units.DistanceUnitType.ChoiceValue,
				                                                  units.StepPerDistanceUnitType.ChoiceValue);

				SetLeavableCalibration(encodersCalibration);

				return encodersCalibration;
			}
		}

		/// <summary>
		/// Needs no activation. First throws when no internal group matches the target group's ID.
		/// </summary>
		public ITofdCalibrations CreateTofdCalibrations(IGroup targetGroup, ITofdCalibrationReporter reporter)
		{
			var targetInternalGroup = _groups
				.GetAsInternalGroupCollection().First(g => g.ID == targetGroup.ID);

			return new TofdCalibrations(_businessCore, targetInternalGroup, _positionCollection, _cursorPositions, reporter, _playbackCommandManager, _inspection);
		}

		/// <summary>
		/// Throws when not activated. It returns null when the configurator is null, and using
		/// (null) is valid C# that skips disposal.
		/// </summary>
		public IDisposable GetDataPipelineScopeStopStarter()
		{
			EnsureActivated();

			return _calibrationBusinessPipelineConfigurator?.GetPipelineConfigurationScope();
		}

		/// <summary>
		/// Deactivates first if needed, then disposes the selection property before its underlying
		/// choice value.
		/// </summary>
		public void Dispose()
		{
			if (IsActivated)
			{
				Deactivate();
			}

			_groupSelection?.Dispose();
			_groupSelection = null;

			_swapableGroupSelectionValue?.Dispose();
		}

		/// <summary>
		/// Silently does nothing when not activated or when no calibration pipeline configurator is
		/// set.
		/// </summary>
		public void ClearEnvelope()
		{
			if (!IsActivated)
			{
				return;
			}

			if (_calibrationBusinessPipelineConfigurator == null)
			{
				return;
			}

			// Clears the envelope of every A-scan configurator, then of every multi-context
			// envelope C-scan configurator.
			var calibrationAScanConfigurator = _calibrationBusinessPipelineConfigurator.SingleContextAScan;

			foreach (var aScanKey in calibrationAScanConfigurator.Keys)
			{
				calibrationAScanConfigurator[aScanKey].ClearEnvelope();
			}

			var calibrationCScanConfigurator = _calibrationBusinessPipelineConfigurator.MultiContextEnvelopeCScanData;
			foreach (var key in calibrationCScanConfigurator.Keys)
			{
				calibrationCScanConfigurator[key].ClearEnvelope();
			}
		}

		/// <summary>
		/// Has no activation check. It does nothing when the selected group's business context
		/// group is missing or is not phased-array conventional, and it uses the data identifier
		/// registered by StartDacCalibration.
		/// </summary>
		public void AutoSetToReference()
		{
			var groupId = _groupSelection.Value.ID;

			var group = _businessCore.ContextGroups.FirstOrDefault(g => g.ID == groupId) as IPhasedArrayConventionalContextGroup;

			if (group == null)
			{
				return;
			}

			// The context group is set before SetToReference so the reference applies to that
			// group.
			_calibrationAcquisitionController.SetContextGroup(group);

			_calibrationAcquisitionController.SetToReference(_referencePeakDataId);
		}

		private void EnsureNotCalibrating()
		{
			if (_isCalibrating.Value)
			{
				throw new InvalidOperationException("Cannot start two calibration at the same time.");
			}
		}

		private void EnsureCalibrationIsAvailable(CalibrationType type)
		{
			if (!_availableCalibrationTypes.Contains(type))
			{
				throw new InvalidOperationException(string.Format("{0} is not available with selected group.", type));
			}
		}

		/// <summary>
		/// Recomputes the calibration and sizing types, then pushes the selection to the global
		/// group selection only when _groups contains it.
		/// </summary>
		private void OnGroupSelectionChanged(IGroup group)
		{
			UpdateAvailableCalibrationTypes(group);
			UpdateAvailableSizingCalibrationTypes(group);

			if (_groups.Contains(group))
			{
				_groups.CurrentSelection.Value = group;
			}
		}

		/// <summary>
		/// A null leavable is stored as null and no handler is attached.
		/// </summary>
		private void SetLeavableCalibration(ILeavable leavable)
		{
			_lastStartedLeavable = leavable;

			if (_lastStartedLeavable != null)
			{
				_lastStartedLeavable.Leaved += OnCalibrationLeaved;
			}
		}

		/// <summary>
		/// Throws if no calibration is running. Inside a pipeline scope it restores state, detaches
		/// from the leavable and clears IsCalibrating; the readings, layout and reading factory are
		/// disposed after that scope closes.
		/// </summary>
		private void OnCalibrationLeaved()
		{
			if (!_isCalibrating.Value)
			{
				throw new InvalidOperationException("Cannot leave if no calibration is started");
			}

			using (GetDataPipelineScopeStopStarter())
			{
				// Replays every restorer collected when the calibration started.
				_stateRestorer.Restore();

				_stateRestorer = null;

				_lastStartedLeavable.Leaved -= OnCalibrationLeaved;
				_lastStartedLeavable = null;

				_isCalibrating.SetValue(false);
			}

			// The reading list is emptied before the configurator is disposed.
			_readingsConfigurator?.SetCalibrationReadingTypeList(new ReadingType[0]);
			_readingsConfigurator?.Dispose();
			_readingsConfigurator = null;

			_layout?.Dispose();
			_layout = null;

			_readingConfiguratorFactory?.Dispose();
			_readingConfiguratorFactory = null;
		}

		/// <summary>
		/// A null group leaves the previous list unchanged, unlike UpdateAvailableCalibrationTypes,
		/// which falls back to Encoders.
		/// </summary>
		private void UpdateAvailableSizingCalibrationTypes(IGroup group = null)
		{
			if (group == null)
			{
				return;
			}

			var availableSizingCalibrationTypes = group.Sizing.SizingType.AvailableValues.ToList();
			
			_availableSizingCalibrationTypes.Swap(availableSizingCalibrationTypes);
		}

		private void UpdateAvailableCalibrationTypes(IGroup group = null)
		{
			var availableCalibrations = new List<CalibrationType>{CalibrationType.Encoders};

			// A null group or a null technology matches no case and keeps Encoders only; Signal
			// adds nothing either.
			switch (group?.GroupTechnology.Value)
			{
				case Technology.Signal:
					break;
				case Technology.Ut:
					availableCalibrations.Add(CalibrationType.DacGateA);
					availableCalibrations.Add(CalibrationType.TimeCorrectedGain);
					break;
				case Technology.Phasedarray:
					if (group.AScanSynchronization.Value != AScanSynchronizationType.OnGateI)
					{
						availableCalibrations.Add(CalibrationType.Velocity);
						availableCalibrations.Add(CalibrationType.WedgeDelay);
					}
					availableCalibrations.Add(CalibrationType.Sensitivity);
					availableCalibrations.Add(CalibrationType.TimeCorrectedGain);
					break;
			}

			_availableCalibrationTypes.Swap(availableCalibrations);
		}

		/// <summary>
		/// The restorer is created before any gate changes. Each listed gate is forced to pulse
		/// synchronization, and First throws if a listed gate is missing.
		/// </summary>
		private IStateRestorer ToggleGateAndGetRestorerForVelocity(params GateID[] gateToEnableIds)
		{
			var gateStatusRestorer = new GateStatusRestorer(_groupSelection.Value, _alarmSelection);
			var gates = _groupSelection.Value.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;

			foreach (var gateToEnableId in gateToEnableIds)
			{
				var gate = gates.First(g => g.ID == (uint)gateToEnableId);

				ForceGateSynchronizationToPulse(gate);
			}

			ActivateGates(gateToEnableIds);

			return gateStatusRestorer;
		}

		/// <summary>
		/// Like the velocity variant, but synchronization is adjusted by AdjustGateSynchronization
		/// rather than forced to pulse.
		/// </summary>
		private IStateRestorer ToggleGateAndGetRestorer(params GateID[] gateToEnableIds)
		{
			var gateStatusRestorer = new GateStatusRestorer(_groupSelection.Value, _alarmSelection);
			var gates = _groupSelection.Value.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;

			foreach (var gateToEnableId in gateToEnableIds)
			{
				var gate = gates.First(g => g.ID == (uint)gateToEnableId);

				AdjustGateSynchronization(gate);
			}

			ActivateGates(gateToEnableIds);

			return gateStatusRestorer;
		}

		private void ActivateGates(GateID[] gateToEnableIds)
		{
			var gateList = _groupSelection.Value.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;

			// Read after the synchronization changes made by the callers, so those changes decide
			// the ID 0 gate.
			var atLeastOneGateIsEnabled = gateList.Any(gate => gate.SynchronizationType.Value == GateSynchronizationType.OnGateICrossing);

			foreach (var gate in gateList)
			{
				// Gates with a read-only enable flag are left unchanged.
				if (!gate.IsEnabled.IsReadOnly)
				{
					gate.IsEnabled.Value = gate.ID == 0 ? atLeastOneGateIsEnabled : gateToEnableIds.Contains((GateID)gate.ID);
				}
			}
		}

		private void AdjustGateSynchronization(IGate gate)
		{
			if (gate.SynchronizationType.IsReadOnly)
			{
				return;
			}

			if (_groupSelection.Value.AScanSynchronization.Value == AScanSynchronizationType.OnGateI)
			{
				gate.SynchronizationType.Value = GateSynchronizationType.OnGateICrossing;
			}
		}

		private void ForceGateSynchronizationToPulse(IGate gate)
		{
			if (gate.SynchronizationType.IsReadOnly)
			{
				return;
			}

			gate.SynchronizationType.Value = GateSynchronizationType.Pulse;
		}
		/// <summary>
		/// The restorer is built from the property before the new value is written, so it is
		/// created while the old correction type is still set.
		/// </summary>
		private IStateRestorer ChangeUltrasoundCorrectionTypeAndGetRestorer(UltrasoundCorrectionType ultrasoundCorrectionType)
		{
			// Direct cast to Group; any other group type throws InvalidCastException.
			var group = (Group)_groupSelection.Value;
			var ultrasoundCorrectionTypePropertyRestorer = new UltrasoundCorrectionTypePropertyRestorer(group.UltrasoundCorrectionType);

			group.UltrasoundCorrectionType.Value = ultrasoundCorrectionType;

			return ultrasoundCorrectionTypePropertyRestorer;
		}

		private void EnsureActivated()
		{
			if (IsActivated)
			{
				return;
			}

			throw new InvalidOperationException("This action requires calibration to be activated.");
		}

		private void EnsureDeactivated()
		{
			if (!IsActivated)
			{
				return;
			}

			throw new InvalidOperationException("This action requires calibration to be deactivated.");
		}

		/// <summary>
		/// Given to ReadingDescriptorFactory as the thickness source, so any thickness lookup made
		/// in calibration mode throws NotSupportedException.
		/// </summary>
		private static ThicknessSource GetThicknessSource()
		{
			throw new NotSupportedException("Thickness readings are not available in calibration mode.");
		}
	}
}
