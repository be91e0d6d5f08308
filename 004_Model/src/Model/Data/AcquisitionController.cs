#region Imports

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

using BaseUtil.Net;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.FiniteStateMachine;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline;
using Minoza.DataComponent;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Data;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;

using EncoderAxis = Minoza.Model.Inspection.EncoderAxis;
using DataStorageType = Minoza.Model.Data.DataStorageType;
using CScanData = Minoza.Model.UltrasoundTechnology.CScanData;

#endregion Imports

namespace Minoza.Model
{
    /// <summary>
    /// Acquisition Controller implementation
    /// </summary>
    public sealed class AcquisitionController : IInternalAcquisitionController,
                                                IAScanDataAccessor,
                                                ICScanDataAccessor,
                                                IEmptyCyclePublisher,
                                                IOverflowStatusNotifier,
                                                IDisposable
    {
        #region Attributes

        /// <summary>
        /// Gate identifier of the A-Scan used by the acquisition
        /// </summary>
        private const uint AcquisitionGateId = 60;

        /// <summary>
        /// This stays null until InitializeStateMachine is called. CurrentState and the standby
        /// handling depend on it being set.
        /// </summary>
        private IInternalStateMachine _stateMachine;

        /// <summary>
        /// Configured encoders over ConfiguredEncoders
        /// </summary>
        private SynchronizedObservableReadOnlyDictionary<Model.Inspection.EncoderAxis, IChoiceProperty<Inspection.Encoder.EncoderIdentifier>, BusinessCore.Mechanical.EncoderAxis, IChoiceValue<BusinessCore.Mechanical.EncoderIdentifier>>
            _configuredEncoders;

        /// <summary>
        /// Interface defining methods and properties for pipeline management
        /// </summary>
        private readonly IDataPipeline _businessPipeline;

        /// <summary>
        /// Configuration for acquisition
        /// </summary>
        private readonly IAcquisitionSettings _acquisitionSettings;

        /// <summary>
        /// Acquisition rate
        /// </summary>
        private NumericProperty<double> _rate;

        /// <summary>
        /// Applied acquisition rate
        /// </summary>
        private NumericProperty<double> _appliedRate;

        /// <summary>
        /// Applied rate setting 
        /// </summary>
        private NumericProperty<double> _offlineAppliedRate;

        /// <summary>
        /// Max allowed scan speed for current applied rate, spacing
        /// </summary>
        private NumericProperty<double> _maxScanSpeed;

        /// <summary>
        /// Is max allowed scan speed computed
        /// </summary>
        private ValueProperty<bool> _isMaxScanSpeedAvailable;

        /// <summary>
        /// Rate value before changed in order to be restored (only speed mode)
        /// </summary>
        private double _backupRate;

        /// <summary>
        /// Pulse repetition frequency (with frequency measured in Hz)
        /// </summary>
        private NumericProperty<double> _pulseRepetitionFrequency;

        /// <summary>
        /// Overflow observation component
        /// </summary>
        private readonly OverflowObserver _overflowObserver;

        /// <summary>
        /// Software encoding component
        /// </summary>
        private readonly IEncoding _encoding;

        #region Pause - Resume Management

        /// <summary>
        /// This holds the pipeline pause scope between PauseAcquisition and ResumeAcquisition. Null
        /// means this controller has not paused the pipeline.
        /// </summary>
        private ScopeWrapper _pipelinePauseScope;

        #endregion Pause - Resume Management

        #region Acquisition Data

        /// <summary>
        /// Gets or sets the group identifier.
        /// </summary>
        /// <value>
        /// The group identifier.
        /// </value>
        private uint _groupId;

        /// <summary>
        /// Last acquired A-Scan data samples
        /// </summary>
        private IReadOnlyList<AScanSamples> _aScanSamples;

        /// <summary>
        /// Gets or sets data source
        /// </summary>
        /// <value>The data source.</value>
        private IChoiceProperty<DataSourceType> _dataSourceType;

        /// <summary>
        /// Gets a value indicating whether data tracking context is enable.
        /// </summary>
        /// <value><c>true</c> if context tracking is enable; otherwise, <c>false</c>.</value>
        private readonly ObservableValue<bool> _isContextTracking;

        /// <summary>
        /// The maximum scan speed's ObservableValue
        /// </summary>
        private BoundedValue<double> _maxScanSpeedValue;

        #endregion Acquisition Data

        /// <summary>
        /// Groups of current dataset
        /// </summary>
        private readonly IGroups _groups;

        /// <summary>
        /// Business Core instance
        /// </summary>
        private readonly IBusinessCore _businessCore;

        /// <summary>
        /// Acquisition interleave enabled property
        /// </summary>
        private readonly ValueProperty<bool> _interleaveEnabled;

        /// <summary>
        /// Data storage type property
        /// </summary>
        private readonly ConvertibleChoiceProperty<BusinessCore.DataStorageType, DataStorageType> _dataStorageType;

        /// <summary>
        /// Data cleared when the business pipeline data is cleared
        /// </summary>
        private readonly ClearableDataComposite _clearableDatas;

        /// <summary>
        /// Group data accessor used for readings
        /// </summary>
        private IGroupDataAccessor _readingsGroupDataAccessor;

        /// <summary>
        /// Business pipeline configurator
        /// </summary>
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;

        /// <summary>
        /// Last acquired C-Scan readings
        /// </summary>
        private readonly CScanReadingsDataCollection _cScanReadingsDataDataCollection;

        /// <summary>
        /// Publisher of empty cycles
        /// </summary>
        private readonly EmptyCyclePublisher _emptyCyclePublisher;

        #endregion Attributes

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="AcquisitionController"/> class.
        /// </summary>
        /// <exception cref="System.ArgumentNullException">businessStateMachine / groups is
        /// null</exception>
        internal AcquisitionController(IBusinessStateMachine businessStateMachine,
                                       IGroups groups,
                                       IBusinessPipelineConfigurator businessPipelineConfigurator,
                                       EmptyCyclePublisher emptyCyclePublisher)
        {
            #region Argument verification

            // These two arguments are checked because their members are read immediately below.
            if(businessStateMachine == null)
            {
                throw new ArgumentNullException(nameof(businessStateMachine));
            }

            if(groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }

            #endregion Argument verification
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _emptyCyclePublisher = emptyCyclePublisher;

            #region Business Attributes

            _businessCore = businessStateMachine.BusinessCore;
            _groups = groups;
            _groupId = _groups.CurrentSelection.Value.ID;
            // This registers the controller for empty cycles of the group selected at
            // construction. ChangeGroupIndex moves the registration when the group changes.
            _emptyCyclePublisher.Add(_groupId, this);

            #endregion Business Attributes

            _businessPipeline = _businessCore.DataPipeline;
            _businessPipeline.DataCleared += OnBusinessPipelineDataCleared;
            _acquisitionSettings = _businessCore.AcquisitionSettings;
            _dataSourceType = _groups.CurrentSelection.Value.DataSource;

            _cScanReadingsDataDataCollection = new CScanReadingsDataCollection();

            // This needs _businessCore and _acquisitionSettings, which are assigned above.
            InitializeProperties();

            _clearableDatas = new ClearableDataComposite();

            _businessPipeline.StatusChanged += OnDataPipelineStatusChange;
            _encoding = _businessCore.Encoding;

            _overflowObserver = new OverflowObserver();
            _overflowObserver.Observe(_businessPipeline);
            // When pipeline data is cleared, the clear is forwarded to every registered item,
            // including this overflow observer.
            _clearableDatas.Add(_overflowObserver);

            // The value is derived from the current data source on each read. It is true for
            // ContextTracking and IC, and the setter ignores writes.
            _isContextTracking = ValueBuilderPool.Instance
                .GetObservableValueBuilderInstance<bool>(
                                                         DiagnosticSingleton
                                                            .HandlePropertyLogging)
                .Reset()
                .SetValue(() => _dataSourceType.Value == DataSourceType.ContextTracking
                                     || _dataSourceType.Value == DataSourceType.IC,
                          v => {})
                .BuildResult();
            IsContextTracking = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton
                                                          .HandlePropertyLogging)
                .Reset()
                .SetSourceValue(_isContextTracking)
                .BuildResult("IsContextTracking_Property");

            // The property is read-only outside the acquisition state.
            _interleaveEnabled = PropertyBuilderPool.Instance
                .GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton
                                                          .HandlePropertyLogging)
                .Reset()
                .SetSourceValue(_acquisitionSettings.InterleaveEnabled)
                .SetExternalReadOnly(
                                     StateMachineAccessor.Instance.NotInAcquisitionState)
                .BuildResult("InterleaveEnabled_Property");
            _interleaveEnabled.UpdateDebugInformation(GetType().FullName,
                                                      MethodBase
                                                         .GetCurrentMethod()
                                                        .Name);

            // The model enum is converted to the business storage type, and the property is
            // read-only outside the acquisition state.
            _dataStorageType = PropertyBuilderPool.Instance
                .GetConvertibleChoicePropertyBuilderInstance<BusinessCore.DataStorageType, DataStorageType>(
                                                          DiagnosticSingleton
                                                             .HandlePropertyLogging)
                .Reset()
                .SetSourceValue(_businessCore.DataStorageType)
                .SetConverter(ModelEnumsConverter.ScanStorageTypeConverter)
                .SetExternalReadOnly(
                                     StateMachineAccessor.Instance.NotInAcquisitionState)
                .BuildResult("DataStorageType_Property");

            _dataSourceType.PropertyChanged += OnDataSourceChanged;
            _businessCore.DataArea.HardDiskSpaceStatusChanged +=  OnBusinessHardDiskSpaceStatusChanged; 
        }
		#endregion Constructor
		#region Properties
		/// <summary>
		/// Gets the current state of the state machine
		/// </summary>
		public State CurrentState => _stateMachine.CurrentState;

        /// <summary>
        /// Gets the rate
        /// </summary>
        /// <value>The rate.</value>
        public INumericProperty<double> Rate => _rate;

        /// <summary>
        /// Gets the applied rate
        /// </summary>
        public INumericProperty<double> AppliedRate => _appliedRate;

        /// <summary>
        /// Gets the offline applied rate
        /// </summary>
        public INumericProperty<double> OfflineAppliedRate => _offlineAppliedRate;

        /// <summary>
        /// Get the maximum scan speed
        /// </summary>
        public INumericProperty<double> MaxScanSpeed => _maxScanSpeed;

        /// <summary>
        /// Gets the indicator allowing to enable/disable maximum scan speed label on view
        /// </summary>
        public IValueProperty<bool> IsMaxScanSpeedAvailable => _isMaxScanSpeedAvailable;

        /// <summary>
        /// Gets the pulse repetition frequency
        /// </summary>
        public INumericProperty<double> PulseRepetitionFrequency => _pulseRepetitionFrequency;

        /// <summary>
        /// Gets acquisition interleave enabled property
        /// </summary>
        public IValueProperty<bool> InterleaveEnabled => _interleaveEnabled;

        /// <summary>
        /// Gets a value indicating whether data tracking context is enable.
        /// </summary>
        /// <value><c>true</c> if context tracking is enable; otherwise, <c>false</c>.</value>
        public IValueProperty<bool> IsContextTracking { get; }

        /// <summary>
        /// Gets Data Storage Type
        /// </summary>
        /// <value>The data storage type.</value>
        public IChoiceProperty<DataStorageType> DataStorageType => _dataStorageType;

        /// <summary>
        /// Gets a value indicating whether this instance is acquisition started.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is acquisition started; otherwise, <c>false</c>.
        /// </value>
        public bool IsAcquisitionStarted { get; private set; }

        /// <summary>
        /// Gets the lockable object.
        /// </summary>
        /// <value>
        /// The data lock.
        /// </value>
        public object DataLock { get; } = new object();

        #endregion Properties

        /// <summary>
        /// Gets the A-Scan data event.
        /// </summary>
        /// <remarks>
        /// Implementers of IAscanDataAccessor must send this event after updating the AScan data samples,
        /// in order to let consumers retrieve up to date AScan data samples using the GetAScanSample method.
        /// </remarks>
        public event Action NewAScanDataAvailable;

        /// <summary>
        /// Gets the occurs when acquisition is started.
        /// </summary>
        /// <value>
        /// The acquisition started event.
        /// </value>
        public event PropertyChangedEventHandler AcquisitionStarted;

        /// <summary>
        /// Gets the occurs when acquisition is stopped.
        /// </summary>
        /// <value>
        /// The acquisition stopped.
        /// </value>
        public event PropertyChangedEventHandler AcquisitionStopped;

        /// <summary>
        /// Occurs when [acquisition restarted].
        /// </summary>
        public event EventHandler AcquisitionRestarted;

        /// <summary>
        /// Occurs when [overflow status changed].
        /// </summary>
        public event DataOverflowEventHandler OverflowStatusChanged
        {
            // Subscribers are attached directly to the overflow observer, so notifications come
            // from it rather than from this class.
            add => _overflowObserver.OverflowStatusChanged += value;
            remove => _overflowObserver.OverflowStatusChanged -= value;
        }

        /// <summary>
        /// Occurs when [hard disk space status changed].
        /// </summary>
        public event Action<HardDiskSpaceStatus> HardDiskSpaceStatusChanged;

        /// <summary>
        /// The new CScan data available
        /// </summary>
        public event Action NewCScanDataAvailable;

        /// <summary>
        /// Dispose method of acquisition controller.
        /// </summary>
        public void Dispose()
        {
            _rate.Dispose();
            _appliedRate.Dispose();
            _offlineAppliedRate.Dispose();
            _maxScanSpeed.Dispose();

            _maxScanSpeedValue.Dispose();
            _isMaxScanSpeedAvailable.Dispose();
            _pulseRepetitionFrequency.Dispose();
            _isContextTracking.Dispose();
            _interleaveEnabled.Dispose();
            _dataStorageType.Dispose();

            _configuredEncoders.Dispose();
        }

        /// <summary>
        /// Called when business pipeline data is cleared.
        /// </summary>
        private void OnBusinessPipelineDataCleared(object sender, EventArgs e)
        {
            // The pipeline's clear is passed on to every data item registered in the composite.
            _clearableDatas.ClearData();
        }

        /// <summary>
        /// Called when a business hard disk space status changed.
        /// </summary>
        private void OnBusinessHardDiskSpaceStatusChanged(HardDiskSpaceStatus status)
        {
            HardDiskSpaceStatusChanged?.Invoke(status);
        }

        /// <summary>
        /// IAcquisitionController API
        /// Clears pipeline data
        /// </summary>
        public void ClearPipelineData()
        {
            // If the pipeline reports that it cannot be cleared, this does nothing.
            if (_businessPipeline.IsClearable)
                _businessPipeline.ClearData();
        }

        /// <summary>
        /// Initializes the state machine.
        /// </summary>
        /// <param name="stateMachine">The state machine.</param>
        public void InitializeStateMachine(IInternalStateMachine stateMachine)
        {
            _stateMachine = stateMachine;
            _stateMachine.StateChanged += StateMachineOnStateChanged;
        }

        #region State Flow Managemnt

        private void StateMachineOnStateChanged()
        {
            // Leaving acquisition for Standby drops the cached C-scan readings. The lock keeps
            // concurrent readers from seeing a half-cleared collection.
            if (CurrentState == State.Standby)
            {
                lock (DataLock)
                {
                    _cScanReadingsDataDataCollection.Clear();
                }
            }
        }
        #endregion State Flow Management

        /// <summary>
        /// Attaches to business.
        /// </summary>
        internal void AttachToBusiness()
        {
            // This rebinds the properties to the current acquisition settings and re-subscribes to
            // pipeline and disk events that DetachFromBusiness removed.
            _rate.BoundedValue = _acquisitionSettings.Rate;
            _appliedRate.BoundedValue = _acquisitionSettings.AppliedRate;
            _offlineAppliedRate.BoundedValue = _acquisitionSettings.OfflineAppliedRate;
            _pulseRepetitionFrequency.BoundedValue = _acquisitionSettings.PulseRepetitionFrequency;
            _interleaveEnabled.ObservableValue = _acquisitionSettings.InterleaveEnabled;

            _overflowObserver.Observe(_businessPipeline);
            _businessPipeline.StatusChanged += OnDataPipelineStatusChange;
            _businessPipeline.DataCleared += OnBusinessPipelineDataCleared;
            _businessCore.DataArea.HardDiskSpaceStatusChanged +=  OnBusinessHardDiskSpaceStatusChanged; 
        }

        /// <summary>
        /// Detaches from business.
        /// </summary>
        internal void DetachFromBusiness()
        {
            // Setting the bounded values to null unbinds the properties from the settings.
            // Handlers that find null return early.
            _rate.BoundedValue = null;
            _appliedRate.BoundedValue = null;
            _offlineAppliedRate.BoundedValue = null;
            _pulseRepetitionFrequency.BoundedValue = null;
            _interleaveEnabled.ObservableValue = null;

            _overflowObserver.StopObserving(_businessPipeline);
            _businessPipeline.StatusChanged -= OnDataPipelineStatusChange;
            _businessPipeline.DataCleared -= OnBusinessPipelineDataCleared;
            _businessCore.DataArea.HardDiskSpaceStatusChanged -=  OnBusinessHardDiskSpaceStatusChanged;
        }

        #region IAcquisitionController

        /// <summary>
        /// Sets the maximal rate.
        /// </summary>
        public void SetMaximalRate()
        {
            VerifyState();
            // This throws InvalidOperationException outside the acquisition state.
            _acquisitionSettings.Rate.Value = _acquisitionSettings.Rate.Maximum;
        }

        /// <summary>
        /// Sets the default rate.
        /// </summary>
        public void SetDefaultRate()
        {
            VerifyState();
            _acquisitionSettings.Rate.Value = 120;
        }

        /// <summary>
        /// Clears the overflow status.
        /// </summary>
        public void ClearOverflowStatus()
        {
            VerifyState();
            // The controller's name is passed as the source of the status change.
            _overflowObserver.ClearOverflowStatus(nameof(AcquisitionController));
        }

        /// <summary>
        /// Clear the A-Scan envelope
        /// </summary>
        public void ClearAScanEnvelope()
        {
            // The envelope cleared is the one of the fixed acquisition gate for the currently
            // selected group.
            _businessPipelineConfigurator.SingleContextAScan[AcquisitionGateId, _groupId].ClearEnvelope();
        }

        /// <summary>
        /// Gets a specific CScanData.
        /// Thread safe method
        /// </summary>
        /// <returns>CScanData quivalent to CscanDataId</returns>
        public CScanData GetCScanSample(CScanDataIdentifier dataId)
        {
            lock (DataLock)
            {
                return _cScanReadingsDataDataCollection.GetCScanSample(dataId);
            }
        }

        /// <summary>
        /// Gets the pause resume scope wrapper.
        /// </summary>
        /// <returns></returns>
        public ScopeWrapper GetPauseResumeScopeWrapper()
        {
            // Creating the wrapper pauses the acquisition, and disposing it resumes it.
            return new ScopeWrapper(PauseAcquisition, ResumeAcquisition);
        }

        /// <summary>
        /// Pauses the acquisition.
        /// </summary>
        public void PauseAcquisition()
        {
            VerifyStateForPauseResumeAcquisition();
            using (
                DiagnosticSingleton.Instance.Scope(
                                                   "Pause acquisition with AcquisitionController.",
                                                   MethodBase
                                                      .GetCurrentMethod()
                                                     .Name))
            {
                // Holding this scope keeps the pipeline paused. Disposing it in ResumeAcquisition
                // unpauses the pipeline.
                _pipelinePauseScope = _businessPipeline.GetScopePauseUnpause();
            }
        }

        /// <summary>
        /// Resumes the acquisition.
        /// </summary>
        public void ResumeAcquisition()
        {
            VerifyStateForPauseResumeAcquisition();
            // Resume needs the scope stored by PauseAcquisition. Clearing it below makes a second
            // resume without a new pause throw.
            if (_pipelinePauseScope == null)
                throw new NotSupportedException(
                    "Acquisition was not stopped by the presenter.");
            using (
                DiagnosticSingleton.Instance.Scope(
                                                   "Resume acquisition with AcquisitionController.",
                                                   MethodBase
                                                      .GetCurrentMethod()
                                                     .Name))
            {
                _pipelinePauseScope.Dispose();
            }
            _pipelinePauseScope = null;
        }

        /// <summary>
        /// Gets the stop start acquisition scope.
        /// </summary>
        /// <returns></returns>
        public IDisposable GetStopStartAcquisitionScope()
        {
            return _businessPipeline.GetScopeStopStarter();
        }

        /// <summary>
        /// Gets the pause acquisition scope.
        /// </summary>
        /// <returns></returns>
        public IDisposable GetPauseAcquisitionScope()
        {
            return _businessPipeline.GetScopePauseUnpause();
        }

        /// <summary>
        /// Manages the group indexes change.
        /// </summary>
        /// <param name="groupIndex"></param>
        public void ChangeGroupIndex(uint groupIndex)
        {
            // The registration with the empty cycle publisher is keyed by group id, so it moves
            // together with the group.
            _emptyCyclePublisher.Remove(_groupId, this);
            IGroup group = _groups.FirstOrDefault(g => g.ID == groupIndex);
            if (group == null)
                throw new InvalidOperationException("Invalid group Id");
            _groupId = groupIndex;
            _emptyCyclePublisher.Add(_groupId, this);
            // The handler moves from the old group's data source to the new one. Without this,
            // changes in the previously selected group would still trigger updates here.
            _dataSourceType.PropertyChanged -= OnDataSourceChanged;
            _dataSourceType = group.DataSource;
            _dataSourceType.PropertyChanged += OnDataSourceChanged;
            // The context tracking value reads whichever data source is current. It is re-notified
            // here because swapping the field raises no change by itself.
            UpdateDataSource();
        }


        /// <summary>
        /// Resets Encoders
        /// </summary>
        public void ResetEncoders()
        {
            _encoding.ResetAllEncoders();
        }

        /// <summary>
        /// Writes new cycle.
        /// </summary>
        public void WriteData(IBusinessCycleData cycleData)
        {
            if (cycleData == null)
            {
                return;
            }

            lock (DataLock)
            {
                // Cycles without A-scans leave the previous samples in place, so consumers keep
                // seeing the last acquired ones.
                if (cycleData.AScanSamples.Any())
                {
                    _aScanSamples = cycleData.AScanSamples;
                    // This is raised while DataLock is held, which is why GetAScanSample readers
                    // inside the handler need no further locking.
                    NewAScanDataAvailable?.Invoke();
                }

                // C-scan readings are ignored until a readings accessor has been set and reports
                // that it is initialized. The early returns here and below also skip
                // NewCScanDataAvailable.
                if (!cycleData.CScans.Any() || !IsReadingGroupDataAccessorInitialized())
                {
                    return;
                }

                // Only the C-scans of the group the readings accessor points at are kept. If
                // several collections match, the first one wins.
                ICScanDataCollectionByContext cScans = GetMatchingCScans(cycleData, _readingsGroupDataAccessor.GroupDataID);
                if (cScans == null)
                {
                    return;
                }
                foreach (CScanDataIdentifier identifier in cScans.Keys)
                {
                    ICScanData cScanData = cScans[identifier];
                    // An entry with no data removes readings instead of being stored. A
                    // minimum-thickness zone entry clears only that zone's readings. Any other
                    // entry clears all data-cursor readings.
                    if(cScanData.IsNoData)
                    {
                        if(CScanReadingsDataCollection.IsMinimumThicknessZoneReading(identifier))
                        {
                            _cScanReadingsDataDataCollection.ClearOnlyScanIndexZoneDataReadings(identifier);
                        }
                        else
                        {
                            _cScanReadingsDataDataCollection.ClearOnlyDataCursorReadings();
                        }
                    }
                    else
                    {
                        _cScanReadingsDataDataCollection.Add(identifier, CScanData.Create(cScanData));
                    }
                }
            }

            // This is raised after the lock is released, so handlers do not run while DataLock is
            // held.
            NewCScanDataAvailable?.Invoke();
        }

        /// <summary>
        /// Publish an empty cycle.
        /// </summary>
        public void PublishEmptyCycle()
        {
            // An empty cycle has no readings at the data cursor, so they are dropped under the
            // same lock that WriteData uses.
            lock (DataLock)
            {
                _cScanReadingsDataDataCollection.ClearOnlyDataCursorReadings();
            }

            NewCScanDataAvailable?.Invoke();
        }

        /// <summary>
        /// Backs up the rate before a change (only speed mode)
        /// </summary>
        public void BackupRate()
        {
            // The current rate is saved, then capped at 10. For example, 120 is stored and lowered
            // to 10, while 5 is stored and left unchanged.
            _backupRate = _rate.Value;
            if (_rate.Value > 10)
            {
                _rate.Value = 10;
            }
        }

        /// <summary>
        /// Restores rate (before a changed)
        /// </summary>
        public void RestoreRate()
        {
            // If BackupRate was never called, this writes 0, the field's default value.
            _rate.Value = _backupRate;
        }

        /// <summary>
        /// Sets the groupDataAccessor.
        /// </summary>
        /// <param name="groupDataAccessor">The groupDataAccessor.</param>
        /// <exception cref="System.ArgumentNullException">groupDataAccessor is null</exception>
        public void SetReadingsGroupDataAccessor(
            IGroupDataAccessor groupDataAccessor)
        {
            if(groupDataAccessor == null)
            {
                throw new ArgumentNullException(nameof(groupDataAccessor));
            }

            _readingsGroupDataAccessor = groupDataAccessor;
        }

        /// <summary>
        /// Gets the I crossing position in the time domain from the point of view of the receiver.
        /// </summary>
        public float GetAbsoluteICrossingPosition()
        {
            throw new NotImplementedException("Available only in ICalibrationAcquisitionController.");
        }

        /// <summary>
        /// Gets the I crossing position in seconds.
        /// </summary>
        public float GetAbsoluteICrossingPositionInSeconds()
        {
            throw new NotImplementedException("Available only in ICalibrationAcquisitionController.");
        }
        #endregion IAcquisitionController

        #region IControllerSynchronization - use in AcquisitionController
        /// <summary>
        /// Called when the current selection of groups changes.
        /// </summary>
        internal void OnCurrentGroupChanged(uint groupId)
        {
            // The group is switched first, so the max scan speed is computed for the newly
            // selected group.
            ChangeGroupIndex(groupId);
            UpdateMaxScanSpeed();
        }
        #endregion

        private bool IsReadingGroupDataAccessorInitialized()
        {
            // A missing accessor counts as not initialized.
            return _readingsGroupDataAccessor?.IsInitialized ?? false;
        }

        /// <summary>
        /// Called when [data source changed].
        /// </summary>
        private void OnDataSourceChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateDataSource();
            // UpdateMaxScanSpeed must be called after change data source in order to set MaxScanSpeed/IsMaxScanSpeedAvailable correctly
            UpdateMaxScanSpeed();
        }

        /// <summary>
        /// Updates the data source.
        /// </summary>
        private void UpdateDataSource()
        {
            // Nothing else tells listeners that the derived context tracking value changed, so it
            // is notified explicitly.
            _isContextTracking.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Inits the presenter Properties common to all presenters
        /// </summary>
		private void InitializeProperties()
		{
			_configuredEncoders =
				new SynchronizedObservableReadOnlyDictionary<EncoderAxis, IChoiceProperty<Inspection.Encoder.EncoderIdentifier>,
					BusinessCore.Mechanical.EncoderAxis, IChoiceValue<BusinessCore.Mechanical.EncoderIdentifier>>(
					_businessCore.Encoding.InspectionEncoders,
					ModelEnumsConverter.EncoderAxisConverter,
					new Inspection.Encoder.EncoderIdentifierChoiceConverter(),
					true,
					NotificationLockProvider.Instance.PropertyChangedLock);
			
			_configuredEncoders.CollectionChanged += OnConfiguredEncodersCollectionChanged;
			// The scan axis encoder present at construction is watched here. Encoders added later
			// are hooked in OnConfiguredEncodersCollectionChanged.
			_configuredEncoders[EncoderAxis.ScanAxis].PropertyChanged += ConfiguredEncodersChanged;

			// Configure max scan speed property.
			_maxScanSpeedValue = ValueBuilderPool.Instance
				.GetBoundedValueBuilderInstance<double>(null)
				.SetValue(0)
				.SetUnitType(UnitType.MillimeterPerSecond)
				.BuildResult("ViewModel_MaxScanSpeed_Value");

			_maxScanSpeed = PropertyBuilderPool.Instance
				.GetNumericPropertyBuilderInstance<double>(null)
				.SetSourceValue(_maxScanSpeedValue)
				.SetUnit(Units.Instance.ScanSpeedUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.MillimeterPerSecond, new List<double> { 1 }, 1)
				.AddUnitParameters(UnitType.MillimeterPerMegapulse, new List<double> { 1 }, 1)
				.BuildResult("ViewModelMaxScanSpeed_Property");

			var isMaxScanSpeedAvailableValue = ValueBuilderPool.Instance
				.GetObservableValueBuilderInstance<bool>(null)
				.SetValue(false)
				.BuildResult("ViewModel_IsMaxScanSpeedAvailable_Value");

			_isMaxScanSpeedAvailable = PropertyBuilderPool.Instance
				.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
				.SetSourceValue(isMaxScanSpeedAvailableValue)
				.BuildResult("IsMaxScanSpeedAvailable_Property");
			
			_isMaxScanSpeedAvailable.UpdateDebugInformation(GetType().FullName, MethodBase.GetCurrentMethod().Name);

			// These are the rate step sizes. 100 is added only when the rate can exceed 100. For
			// example, a maximum of 200 gives steps {1, 10, 100}, while a maximum of 100 gives {1,
			// 10}.
			List<double> rateAddUnitParameters = new List<double> {1.0, 10.0};
			if (_acquisitionSettings.Rate.Maximum > 100)
			{
				rateAddUnitParameters.Add(100);
			}

			// Configure rate property.	
			_rate = PropertyBuilderPool.Instance
				.GetNumericPropertyBuilderInstance<double>(null)
				.SetSourceValue(_acquisitionSettings.Rate)
				.SetUnit(_acquisitionSettings.Rate.Unit)
				.AddUnitParameters(_acquisitionSettings.Rate.Unit, rateAddUnitParameters, 10, 1)
				.SetExternalReadOnly(StateMachineAccessor.Instance.NotInAcquisitionState)
				.BuildResult("Rate");			
			_rate.UpdateDebugInformation(GetType().FullName, MethodBase.GetCurrentMethod().Name);

			// Configure applied rate property.	
			_appliedRate = PropertyBuilderPool.Instance
				.GetNumericPropertyBuilderInstance<double>(null)
				.SetSourceValue(_acquisitionSettings.AppliedRate)
				.SetUnit(_acquisitionSettings.AppliedRate.Unit)
				.AddUnitParameters(UnitType.Hertz, rateAddUnitParameters, 10, 1)
				.AddUnitParameters(UnitType.Kilohertz, rateAddUnitParameters, 10, 1)
				.SetExternalReadOnly(StateMachineAccessor.Instance.NotInAcquisitionState)
				.BuildResult("AppliedRate");

			// Configure offline applied rate property.	
			_offlineAppliedRate = PropertyBuilderPool.Instance
				.GetNumericPropertyBuilderInstance<double>(null)
				.SetSourceValue(_acquisitionSettings.OfflineAppliedRate)
				.SetUnit(_acquisitionSettings.AppliedRate.Unit)
				.AddUnitParameters(UnitType.Hertz, rateAddUnitParameters, 10, 1)
				.AddUnitParameters(UnitType.Kilohertz, rateAddUnitParameters, 10, 1)
				.BuildResult("OfflineAppliedRate");

			_appliedRate.PropertyChanged += OnAppliedRateChanged;
			// This applies the unit scale that matches the initial applied rate value.
			SetScale(AppliedRate);

			_businessCore.DataArea.ScanResolution.ValueChanged += OnScanResolutionResolutionChanged;

			// This must run after the encoder dictionary, the max scan speed properties and the
			// applied rate are built, because it reads all of them.
			UpdateMaxScanSpeed();

			// Configure pulse repetition frequency property.
			_pulseRepetitionFrequency = PropertyBuilderPool.Instance
				.GetNumericPropertyBuilderInstance<double>(null)
				.SetSourceValue(_acquisitionSettings.PulseRepetitionFrequency)
				.SetUnit(_acquisitionSettings.PulseRepetitionFrequency.Unit)
				.AddUnitParameters(UnitType.Hertz, new List<double> { 0.1 }, 0.1, 1)
				.AddUnitParameters(UnitType.Kilohertz, new List<double> { 0.1 }, 0.1, 1)
				.SetExternalReadOnly(StateMachineAccessor.Instance.NotInAcquisitionState).BuildResult("PulseRepetitionFrequency");
			_pulseRepetitionFrequency.PropertyChanged += OnPulseRepetitionFrequencyChanged;
			// This applies the unit scale that matches the initial pulse repetition frequency
			// value.
			SetScale(PulseRepetitionFrequency);
		}

		private void OnConfiguredEncodersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Every action except Remove resubscribes to the scan axis encoder, if one is present.
			// Remove unsubscribes from each removed encoder.
			if (e.Action != NotifyCollectionChangedAction.Remove)
			{
				if(_configuredEncoders.TryGetValue(EncoderAxis.ScanAxis, out IChoiceProperty<Inspection.Encoder.EncoderIdentifier> scanEncoder))
				{
					scanEncoder.PropertyChanged += ConfiguredEncodersChanged;
				}
			}
			else
			{
				foreach (KeyValuePair<EncoderAxis, IChoiceProperty<Inspection.Encoder.EncoderIdentifier>> encoder in e.OldItems)
				{
					encoder.Value.PropertyChanged -= ConfiguredEncodersChanged;
				}
			}
		}

		private void OnScanResolutionResolutionChanged(object sender, EventArgs e)
		{
			UpdateMaxScanSpeed();
		}

        private void ConfiguredEncodersChanged(object sender, EventArgs e)
		{
			UpdateMaxScanSpeed();
		}

		private void OnAppliedRateChanged(object sender, EventArgs e)
        {
            // After DetachFromBusiness the bounded value is null. The change is then ignored,
            // because there is no rate to scale.
            if (_appliedRate.BoundedValue == null)
            {
                return;
            }

            SetScale(AppliedRate);
            UpdateMaxScanSpeed();
        }

        private void OnPulseRepetitionFrequencyChanged(object sender, EventArgs e)
        {
            // After DetachFromBusiness the bounded value is null, so there is nothing to scale.
            if (_pulseRepetitionFrequency.BoundedValue == null)
            {
                return;
            }

            SetScale(PulseRepetitionFrequency);
        }

        /// <summary>
        /// Manages the setter of maximum scan speed
        /// </summary>
        private void UpdateMaxScanSpeed()
        {
            var encoderAxis = _configuredEncoders[EncoderAxis.ScanAxis].Value;
            // The maximum scan speed is only defined when an encoder is assigned to the scan axis.
            // An identifier of zero means none is assigned, and the speed is then set to NaN
            // below.
            IsMaxScanSpeedAvailable.Value = encoderAxis.ToUint() != 0;

            if (IsMaxScanSpeedAvailable.Value)
            {
                var converterRecipFreq = new UnitConverter<double>(UnitType.Hertz, AppliedRate.Unit);
                var converterMm = new UnitConverter<double>(UnitType.Millimeter, _businessCore.DataArea.ScanResolution.Unit);
                var converterMaxSpeed = new UnitConverter<double>(MaxScanSpeed.Unit, UnitType.MillimeterPerSecond);
                // Speed is rate times spacing, with each value first passed through a unit
                // converter. For example, an applied rate of 500 Hz and a scan resolution of 0.5
                // mm give 500 × 0.5 = 250 mm/s.
                var maxScanSpeedMegaPulse = converterRecipFreq.Convert(AppliedRate.Value) * converterMm.Convert(_businessCore.DataArea.ScanResolution.Value);
                MaxScanSpeed.Value = converterMaxSpeed.Convert(maxScanSpeedMegaPulse);
            }
            else
            {
                MaxScanSpeed.Value = double.NaN;
            }
        }

        /// <summary>
        /// Set the unit scale of a numeric property.
        /// </summary>
        /// <param name="numericProperty">Numeric property</param>
        private void SetScale(INumericProperty<double> numericProperty)
        {
            // The two thresholds differ, so a value near the boundary does not flip units back and
            // forth. 1000 Hz switches to kHz (shown as 1). That value stays in kHz until it drops
            // below 1 kHz. 999 Hz stays in Hz.
            if (numericProperty.Unit == UnitType.Hertz && numericProperty.Value >= 1000)
            {
                numericProperty.Unit = UnitType.Kilohertz;
            }
            else if (numericProperty.Unit == UnitType.Kilohertz && numericProperty.Value < 1)
            {
                numericProperty.Unit = UnitType.Hertz;
            }
        }

        /// <summary>
        /// Callers pass the name explicitly, so the event args carry the name of the pipeline
        /// status handler.
        /// </summary>
        private void OnAcquisitionStopped([CallerMemberName]string propertyName = null)
        {
            IsAcquisitionStarted = false;
            NotifyHandler(AcquisitionStopped, propertyName);
        }

        private void OnAcquisitionStarted([CallerMemberName]string propertyName = null)
        {
            IsAcquisitionStarted = true;
            NotifyHandler(AcquisitionStarted, propertyName);
        }

        private void NotifyHandler(PropertyChangedEventHandler handler, string propertyName)
        {
            handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnDataPipelineStatusChange(IDataPipeline dataPipeline)
        {
            // AcquisitionStarted is raised only on the change from stopped to started.
            // AcquisitionRestarted is raised on every Started status, including the first one.
            if (_businessPipeline.Status == PipelineStatus.Started)
            {
                if (!IsAcquisitionStarted)
                {
                    OnAcquisitionStarted(nameof(OnDataPipelineStatusChange));
                }
                AcquisitionRestarted?.Invoke(this, null);

                return;
            }

            // Any status other than Started counts as stopped. AcquisitionStopped is raised once,
            // on the change from started.
            if (IsAcquisitionStarted)
            {
                OnAcquisitionStopped(nameof(OnDataPipelineStatusChange));
            }
        }

        private bool IsReadOnly()
        {
            // True means the controller is not in the acquisition state. Rate and overflow changes
            // are then refused.
            return StateMachineAccessor.Instance.NotInAcquisitionState.Value;
        }

        private void VerifyState()
        {
            if (IsReadOnly())
            {
                throw new InvalidOperationException();
            }
        }

        private void VerifyStateForPauseResumeAcquisition()
        {
            // Pause and resume are refused only when the application is in neither the analysis
            // state nor the acquisition state.
            if (StateMachineAccessor.Instance.NotInAnalysisState.Value && IsReadOnly())
            {
                throw new InvalidOperationException();
            }
        }

        private ICScanDataCollectionByContext GetMatchingCScans(IBusinessCycleData cycleData, int groupDataId)
        {
            foreach (ICScanDataCollectionByContext cScanDataCollectionByContext in cycleData.CScans)
            {
                if (cScanDataCollectionByContext.GroupDataID == groupDataId)
                {
                    return cScanDataCollectionByContext;
                }
            }

            // Null means the cycle has no C-scans for this group, and the caller discards them.
            return null;
        }

        #region IAScanDataAccessor

        /// <summary>
        /// Gets the A-Scan data samples
        /// </summary>
        /// <returns>Array of AScan data samples</returns>
        /// <remarks>
        /// Consumers may release this reference when NewAScanDataAvailable has not been invoked for some time. <br />
        /// Note: While NewAScanDataAvailable is being invoked, this is part of the AScan data lock, no locking is needed.
        /// </remarks>
        public IReadOnlyList<AScanSamples> GetAScanSample() => _aScanSamples;

        #endregion

        #region Overflow management

        /// <summary>
        /// Raises the overflow status changed.
        /// </summary>
        public void RaiseOverflowStatusChanged(OverflowStatus status, string source)
        {
            _overflowObserver.RaiseOverflowStatusChanged(status, source);
        }

        #endregion
    }
}
