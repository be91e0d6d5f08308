/*
 * Turns the business-layer encoding, data pipeline and data area into model-side observable
 * properties for an inspection: type, encoders, start mode, storage, speed, scan and index
 * positions, out-of-patch flags, clicker reset positions and acquisition start positions. Encoder
 * readings can arrive on any thread through EncoderDataHandler. They are merged into a dictionary
 * guarded by a lock, and a single queued dispatcher callback hands them to the current
 * IEncoderDataProcess, which writes the position values. SetToAnalysisState and
 * SetToAcquisitionState swap the process factory, the scan position source and the read-only
 * flags, then rebuild the context index synchronizer. SetGroups has to run before any member that
 * reads the groups.
 */
#region Using Directives

using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Diagnostic;
using Minoza.Model.Inspection.Encoder;
using Minoza.Model.Inspection.Increments;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.Tool.Property;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.MultiElement;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using System.Windows.Threading;
using IInspection = Minoza.Model.Inspection.IInspection;
using Mechanical = Minoza.BusinessCore.Mechanical;
using Unit = BaseUtil.Net.Unit;
using EncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;

#endregion Using Directives

namespace Minoza.Model.Inspection
{
    // ReSharper disable once ClassNeverInstantiated.Global,ClassNeverInstantiated.Local
    internal sealed class Inspection : IInternalInspection
    {

    #region Fields

        /// <summary>
        /// Unit of the index position bounded value. The scan distance value is also created in
        /// meters, so both positions are held in meters and converted only by the properties built
        /// on them.
        /// </summary>
        private const Unit.UnitType ScanIndexPositionUnit = Unit.UnitType.DistanceMeter;
        /// <summary>
        /// Business encoding object. It supplies the inspection type, encoders, axis assignments
        /// and the clicker and acquisition start positions, and it receives every preset or
        /// raw-position write made here.
        /// </summary>
        private readonly IEncoding _businessEncoding;
        /// <summary>
        /// Model inspection type converted from the business enum. Its Value selects the Linear or
        /// Raster behavior in index bounds, raster aperture tracking, synchronizer flags and
        /// encoder process creation.
        /// </summary>
        private readonly ConvertibleChoiceProperty<Mechanical.InspectionType, Minoza.Model.Inspection.InspectionType> _type;
        /// <summary>
        /// Model view of the business encoders with converted keys and values. Its source is set to
        /// null by DetachFromBusiness and restored by AttachToBusiness.
        /// </summary>
        private readonly SynchronizedObservableReadOnlyDictionary<Encoder.EncoderIdentifier, Encoder.IEncoder, EncoderIdentifier, BusinessCore.Mechanical.IEncoder> _encoders;
        /// <summary>
        /// Axis-to-encoder assignments mirrored from the business InspectionEncoders. The Scan
        /// entry's Value decides whether the scan position is shown as time or as distance.
        /// </summary>
        private readonly SynchronizedObservableReadOnlyDictionary<EncoderAxis, IChoiceProperty<Encoder.EncoderIdentifier>, Mechanical.EncoderAxis, IChoiceValue<EncoderIdentifier>> _configuredEncoders;
        private readonly IDataPipeline _dataPipeline;
        private readonly Patch _patch;
        /// <summary>
        /// Model copy of the pipeline's available restart modes. It is the external item list of
        /// the StartMode choice and is rebuilt in full whenever the business list changes.
        /// </summary>
        private readonly LocalObservableList<RestartMode> _modelRestartModes;
        /// <summary>
        /// Decorator exposed as ScanPosition. Its source is swapped between the time and distance
        /// properties, so consumers keep a single reference across encoder and state changes.
        /// </summary>
        private readonly NumericPropertyDecorator<double> _scanPositionProperty;
        private readonly NumericProperty<double> _scanPositionDistanceProperty;
        private readonly NumericProperty<double> _scanPositionTimeProperty;
        private readonly IDataAreaWithPlayback _dataArea;
        /// <summary>
        /// Scan distance in meters, written by the encoder process. It is read-only during
        /// acquisition and made writable in analysis.
        /// </summary>
        private readonly BoundedValue<double> _scanPositionDistanceValue;
        /// <summary>
        /// Scan time, written by the encoder process when the Scan axis uses the Time encoder.
        /// </summary>
        private readonly BoundedValue<double> _scanPositionTimeValue;
        /// <summary>
        /// Speed value. It is recomputed as acquisition rate times scan resolution whenever either
        /// of them raises ValueChanged.
        /// </summary>
        private readonly BoundedValue<double> _speedBoundedValue;
        /// <summary>
        /// Out-of-patch flag passed to the encoder process. Both branches of
        /// UpdateScanPositionSource reset it to false when the scan source changes.
        /// </summary>
        private readonly ObservableValue<bool> _isScanEncoderOutOfPatch;
        private readonly ValueProperty<bool> _isScanEncoderOutOfPatchProperty;
        private readonly ObservableValue<bool> _isIndexEncoderOutOfPatch;
        private readonly ValueProperty<bool> _isIndexEncoderOutOfPatchProperty;
        /// <summary>
        /// Index position in meters. UpdateIndexPositionBoundedValue sets its read-only flag and
        /// bounds, and the same instance is handed to each ContextIndexSynchronizer.
        /// </summary>
        private readonly BoundedValue<double> _indexPositionValue;
        private readonly NumericProperty<double> _indexPositionProperty;

        /// <summary>
        /// Destroyed and recreated on setup, state switches, group changes and type changes. It
        /// stays null when no group exists or the current formation is Matrix, and
        /// PlaybackIndexPosition is then null.
        /// </summary>
        private ContextIndexSynchronizer _contextIndexSynchronizer;
        /// <summary>
        /// TotalLawsAperture of the current group's linear formation while the type is Raster. It
        /// is kept so that OnApertureChanged can be detached later, and its Value becomes the patch
        /// index increment.
        /// </summary>
        private INumericProperty<double> _totalApertureInRaster;

        /// <summary>
        /// Clicker reset positions that wrap business bounded values. They use the source
        /// resolution as their only increment.
        /// </summary>
        private readonly NumericProperty<double> _clickerResetScanPosition;
        private readonly NumericProperty<double> _clickerResetIndexPosition;

        /// <summary>
        /// Positions that Start writes to the configured encoders after restarting the pipeline.
        /// </summary>
        private readonly NumericProperty<double> _acquisitionStartScanPosition;
        private readonly NumericProperty<double> _acquisitionStartIndexPosition;

        /// <summary>
        /// True between SetToAnalysisState and SetToAcquisitionState. It is read by scan source
        /// selection, index bounds, index read-only checks and synchronizer flags.
        /// </summary>
        private bool _inAnalysis;

        /// <summary>
        /// Snapshot of the encoder readings taken on entering analysis and read by
        /// SetEncoderPositionsToLastKnownAcquisition. It starts empty.
        /// </summary>
        private IReadOnlyDictionary<EncoderIdentifier, Encoder.EncoderData> _savedEncoderData = new Dictionary<EncoderIdentifier, Encoder.EncoderData>();

        /// <summary>
        /// Produces the encoder data process. The null factory is used until acquisition,
        /// EncoderDataProcessFactory during acquisition, and the null factory again once analysis
        /// starts.
        /// </summary>
        private IEncoderDataProcessFactory _encoderDataProcessFactory;
        /// <summary>
        /// Current processor of accumulated readings. UpdateEncoderProcess recreates it whenever
        /// the factory, the inspection type or the business encoder assignments change.
        /// </summary>
        private IEncoderDataProcess _encoderDataProcess;
        /// <summary>
        /// Group collection supplied through SetGroups. Until then it is null, which Dispose checks
        /// before unsubscribing.
        /// </summary>
        private IInternalGroups _groups;
        private readonly IBusinessCore _businessCore;

        /// <summary>
        /// Guards _temporaryEncoderData, _pendingProcessCount and the copy into _savedEncoderData,
        /// all shared between the reading thread and the dispatcher thread.
        /// </summary>
        private readonly object _lock;
        /// <summary>
        /// Dispatcher of the constructing thread. Encoder data processing is marshalled to it, so
        /// construct this object on the thread that owns the bound properties.
        /// </summary>
        private readonly Dispatcher _mainThreadDispatcher;

        /// <summary>
        /// Latest reading per encoder. EncoderDataHandler updates it in place, and it is cleared
        /// whenever the encoder process is rebuilt.
        /// </summary>
        private readonly Dictionary<EncoderIdentifier, Encoder.EncoderData> _temporaryEncoderData;
        /// <summary>
        /// Count of queued main-thread callbacks. The handler queues one only when this is zero, so
        /// it stays at 0 or 1 and bursts of readings collapse into a single processing pass.
        /// </summary>
        private int _pendingProcessCount;

        /// <summary>
        /// Raised when the data area reports that it resized the patch to fit capacity.
        /// </summary>
        public event EventHandler PatchSizeAdjusted;
        /// <summary>
        /// Raised after every synchronizer rebuild, so listeners re-read PlaybackIndexPosition,
        /// which may now be a new object or null.
        /// </summary>
        public event Action PlaybackIndexPositionPropertyChanged;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Computed speed that the user cannot edit. It is also externally read-only while the
        /// state machine is in analysis.
        /// </summary>
        public INumericProperty<double> Speed { get; }

        public IPatch Patch => _patch;

        public IValueProperty<bool> IsPauseEnabled { get; }

        public IChoiceProperty<RestartMode> StartMode { get; }

        /// <summary>
        /// Returns the decorator, whose current source is either the time or the distance property.
        /// </summary>
        public INumericProperty<double> ScanPosition => _scanPositionProperty;

        public INumericProperty<double> IndexPosition => _indexPositionProperty;

        public IValueProperty<bool> IsScanEncoderOutOfPatch => _isScanEncoderOutOfPatchProperty;

        public IValueProperty<bool> IsIndexEncoderOutOfPatch => _isIndexEncoderOutOfPatchProperty;

        public INumericProperty<double> ClickerResetScanPosition => _clickerResetScanPosition;

        public INumericProperty<double> ClickerResetIndexPosition => _clickerResetIndexPosition;

        public INumericProperty<double> AcquisitionStartScanPosition => _acquisitionStartScanPosition;

        public INumericProperty<double> AcquisitionStartIndexPosition => _acquisitionStartIndexPosition;

        public IChoiceProperty<InspectionType> Type => _type;

        public IChoiceProperty<StorageType> Storage { get; }

        public IObservableReadOnlyDictionary<Encoder.EncoderIdentifier, Encoder.IEncoder> Encoders => _encoders;

        public IObservableReadOnlyDictionary<EncoderAxis, IChoiceProperty<Encoder.EncoderIdentifier>> ConfiguredEncoders => _configuredEncoders;

        public IBoundedValue<double> DistanceScanPosition => _scanPositionDistanceValue;

        public IBoundedValue<double> DistanceIndexPosition => _indexPositionValue;

        public IInternalPatch InternalPatch => _patch;

        public IEncoderSimulation EncoderSimulation { get; }

        /// <summary>
        /// Null whenever no synchronizer exists, for example with a Matrix formation or before the
        /// first rebuild.
        /// </summary>
        public IObservableValue<long> PlaybackIndexPosition => _contextIndexSynchronizer?.PlaybackIndexPosition;

        #endregion Properties

        #region Constructors

        // ReSharper disable once UnusedMember.Local
        internal Inspection(IDataAreaWithPlayback dataArea, IBusinessCore businessCore, IDataPipeline dataPipeline, IEncoding businessEncoding)
        {
            // The business encoding is stored first because InitializeType, the encoder
            // dictionaries and the position properties below all read it.
            _businessEncoding = businessEncoding;
            _dataArea = dataArea;
            _businessCore = businessCore;
            _lock = new object();
            // Captures the dispatcher of the current thread, which later runs
            // MainThreadEncoderDataHandler.
            _mainThreadDispatcher = Dispatcher.CurrentDispatcher;
            _temporaryEncoderData = new Dictionary<EncoderIdentifier, Encoder.EncoderData>();
            // Readings are not turned into positions until a real factory is installed by
            // SetToAcquisitionState.
            _encoderDataProcessFactory = new NullEncoderDataProcessFactory();
            EncoderSimulation = new EncoderSimulation(businessEncoding, dataArea);

            // Must follow the assignment of _businessEncoding, whose InspectionType becomes the
            // source value.
            InitializeType(out _type);

            _encoders = new SynchronizedObservableReadOnlyDictionary<Encoder.EncoderIdentifier, Encoder.IEncoder, BusinessCore.Mechanical.EncoderIdentifier, BusinessCore.Mechanical.IEncoder>(_businessEncoding.Encoders, new EncoderIdentifierConverter(), new EncoderConverter(), true);
            _configuredEncoders = new SynchronizedObservableReadOnlyDictionary<EncoderAxis, IChoiceProperty<Encoder.EncoderIdentifier>, Mechanical.EncoderAxis, IChoiceValue<EncoderIdentifier>>(_businessEncoding.InspectionEncoders, ModelEnumsConverter.EncoderAxisConverter, new EncoderIdentifierChoiceConverter(), true, NotificationLockProvider.Instance.PropertyChangedLock);

            var val = ValueBuilderPool.Instance;
            var prop = PropertyBuilderPool.Instance;
            Action<string> handlePropertyLogging = DiagnosticSingleton.HandlePropertyLogging;

            _dataPipeline = dataPipeline;
            {
                // The start mode value keeps no copy of its own: the getter and setter convert to
                // and from the pipeline's RestartMode on every access.
                var restartModeChoiceValueBuilder = val.GetChoiceValueBuilderInstance<RestartMode>(handlePropertyLogging, ".ctor");

                restartModeChoiceValueBuilder = restartModeChoiceValueBuilder.Reset().SetValue(() => ModelEnumsConverter.Convert(_dataPipeline.RestartMode.Value), newValue => 
                {
                    _dataPipeline.RestartMode.Value = ModelEnumsConverter.Convert(newValue);
                });
                _modelRestartModes = new LocalObservableList<RestartMode>();
                // Seeds the model list with every restart mode the pipeline currently offers,
                // converted to the model enum.
                foreach (var restartMode in _dataPipeline.RestartMode.AvailableValues)
                {
                    _modelRestartModes.Add(ModelEnumsConverter.Convert(restartMode));
                }
                // Keeps the model list in step with later changes to the pipeline's available
                // modes.
                _dataPipeline.RestartMode.AvailableValues.CollectionChanged += RestartModeAvailableValuesChanged;

                var startModeValue = restartModeChoiceValueBuilder.SetAvailableItemsExternal(_modelRestartModes).BuildResult("StartMode_Value");
                // Forwards any business change so that bindings re-read the converted value
                // through the getter above.
                _dataPipeline.RestartMode.PropertyChanged += delegate { startModeValue.NotifyValuePropertyChanged(); };

                StartMode = prop.GetChoicePropertyBuilderInstance<RestartMode>(handlePropertyLogging, ".ctor").Reset().SetSourceValue(startModeValue).BuildResult("StartMode_Property");
            }

            // Storage
            {
                // Storage is a local value that starts at Raw and offers every StorageType member.
                // Nothing here links it to the business layer.
                var storageValue = val.GetChoiceValueBuilderInstance<StorageType>(handlePropertyLogging, ".ctor").Reset()
                    .SetValue(StorageType.Raw)
                    .SetAvailableItemsLocal(Enum.GetValues(typeof(StorageType)).Cast<StorageType>()).BuildResult("Storage_Value");
                Storage = prop.GetChoicePropertyBuilderInstance<StorageType>(handlePropertyLogging, ".ctor").Reset()
                    .SetSourceValue(storageValue).BuildResult("Storage_Property");
            }

            // Clicker reset properties wrap the business values, with a single increment equal to
            // the source resolution in each distance unit.
            _clickerResetScanPosition = CreatePositionProperty(_businessEncoding.ClickerResetScanPosition, "ClickerResetScanPosition");
            _clickerResetIndexPosition = CreatePositionProperty(_businessEncoding.ClickerResetIndexPosition, "ClickerResetIndexPosition");

            // Speed
            {
                // Speed increments shared by both speed units. The default step is 1.0, shown with
                // one decimal.
                var increments = new List<double> { 0.1, 1, 10, 100 };
                // Starts at 1.0 and is replaced by rate times resolution at the first rate or
                // resolution change.
                _speedBoundedValue = new BoundedValueBuilder<double>(".ctor")
                    .SetValue(1.0).SetUnitType(Unit.UnitType.Speed).BuildResult("Speed_Value");
                var builder = new NumericPropertyBuilder<double>(".ctor")
                    .SetSourceValue(_speedBoundedValue).SetReadonly(true)
                    .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                    .SetUnit(Units.Instance.ScanSpeedUnitType.ChoiceValue)
                    .AddUnitParameters(Unit.UnitType.Speed, increments, 1.0, 1)
                    .AddUnitParameters(Unit.UnitType.SpeedInch, increments, 1.0, 1);
                Speed = builder.BuildResult("Speed_Property");
                // A change to either factor of the product recomputes the speed.
                _dataArea.ScanResolution.ValueChanged += OnScanResolutionValueChanged;
                _businessCore.AcquisitionSettings.Rate.ValueChanged += OnRateValueChanged;
            }

            // Patch
            _patch = new Patch(dataArea);
            // Created before SetAcquisitionStartIncrements, which reads the resolution of both
            // properties.
            _acquisitionStartScanPosition = CreatePositionProperty(_businessEncoding.AcquisitionStartScanPosition, "AcquisitionStartScanPosition");
            _acquisitionStartIndexPosition = CreatePositionProperty(_businessEncoding.AcquisitionStartIndexPosition, "AcquisitionStartIndexPosition");
            SetAcquisitionStartIncrements();

            // Pause
            var isPauseEnabledValue = val.GetObservableValueBuilderInstance<bool>(handlePropertyLogging, ".ctor").Reset().SetValue(false).BuildResult("IsPauseEnabled_Value");
            {
                var builder = prop.GetValuePropertyBuilderInstance<bool>(handlePropertyLogging, ".ctor");
                IsPauseEnabled = builder.Reset().SetSourceValue(isPauseEnabledValue).BuildResult("IsPauseEnabled_Property");
            }

            // Scan Position
            {
                // Order matters here: InitializeScanPosition reads both the distance and the time
                // properties, so both are built before it.
                InitializeScanPositionDistance(out _scanPositionDistanceValue, out _scanPositionDistanceProperty, _dataArea.ScanResolution);
                InitializeScanPositionTime(out _scanPositionTimeValue, out _scanPositionTimeProperty);
                InitializeScanPosition(out _scanPositionProperty);
            }

            // Index Position
            InitializeIndexPosition(out _indexPositionValue, out _indexPositionProperty, _dataArea.IndexCellResolution);
            // Both out-of-patch flags start false and read-only. Only the encoder process writes
            // them.
            InitializeIsEncoderOutOfPatch(out _isScanEncoderOutOfPatch, out _isScanEncoderOutOfPatchProperty, "IsScanEncoderOutOfPatch");
            InitializeIsEncoderOutOfPatch(out _isIndexEncoderOutOfPatch, out _isIndexEncoderOutOfPatchProperty, "IsIndexEncoderOutOfPatch");

            // Subscription comes last because the handlers touch fields built above. It subscribes
            // to the Scan entry of _configuredEncoders, so that entry must exist at this point.
            RegisterToEvents();
        }

    #endregion Constructors

    #region Methods
        /// <summary>
        /// Recomputes speed when the acquisition rate changes.
        /// </summary>
        private void OnRateValueChanged(object sender, EventArgs e)
        {
            _speedBoundedValue.Value = GetSpeedValue();
        }

        /// <summary>
        /// Recomputes speed when the scan resolution changes.
        /// </summary>
        private void OnScanResolutionValueChanged(object sender, EventArgs e)
        {
            _speedBoundedValue.Value = GetSpeedValue();
        }

        /// <summary>
        /// Product of rate and scan resolution. For example, a rate of 200 and a resolution of 0.5
        /// give 100.
        /// </summary>
        private double GetSpeedValue()
        {

            return _businessCore.AcquisitionSettings.Rate.Value * _dataArea.ScanResolution.Value;
        }

        /// <summary>
        /// Events are removed first so that no handler runs on half-disposed members. The
        /// synchronizer goes before the index value it was given.
        /// </summary>
        public void Dispose()
        {
            UnregisterFromEvents();
            DestroyContextIndexSynchronizer();
            if (_groups != null)
                // This can be null if it's disposed before things are set up.
                _groups.CollectionChanged -= OnGroupCollectionChanged;
            _type.Dispose();
            _encoders.Dispose();
            _configuredEncoders.Dispose();
            _patch.Dispose();
            _modelRestartModes.Dispose();
            _scanPositionProperty.Dispose();
            _scanPositionDistanceProperty.Dispose();
            _scanPositionTimeProperty.Dispose();
            _scanPositionDistanceValue.Dispose();
            _scanPositionTimeValue.Dispose();
            _isScanEncoderOutOfPatch.Dispose();
            _isScanEncoderOutOfPatchProperty.Dispose();
            _isIndexEncoderOutOfPatch.Dispose();
            _isIndexEncoderOutOfPatchProperty.Dispose();
            _indexPositionValue.Dispose();
            _indexPositionProperty.Dispose();
            _clickerResetScanPosition.Dispose();
            _clickerResetIndexPosition.Dispose();
            _acquisitionStartScanPosition.Dispose();
            _acquisitionStartIndexPosition.Dispose();
        }

        /// <summary>
        /// Applies the current formation to the patch's index resolution read-only flag, then
        /// rebuilds the synchronizer. It reads the groups, so SetGroups must have been called.
        /// </summary>
        public void ApplySetup()
        {
            UpdateIndexResolutionReadOnly();
            UpdateContextIndexSynchronizer();
        }

        public void SetToAnalysisState()
        {
            // This is fix for a strange bug.  Basically what happened was the user hit andle and then analysis.  If an
            // encoder error happens and the inspection shutdown, the file is automatically read anyway.  The file 
            // read would overwrite the current encoder values.  If the inspection continues, it will use the revised
            // encoder values instead of the encoders in the data file being read.  So reactivating the pipeline was
            // the best solution.
            if (_dataPipeline.Status == PipelineStatus.Inactive)
            {
                _dataPipeline.Activate();
            }

            // Taken under the lock because EncoderDataHandler may be adding entries on another
            // thread at the same time.
            lock (_lock)
                _savedEncoderData = new Dictionary<EncoderIdentifier, Encoder.EncoderData>(_temporaryEncoderData);
            // The snapshot has to come first, since this call rebuilds the process and clears
            // _temporaryEncoderData. Afterwards incoming readings are no longer turned into
            // positions.
            SetEncoderProcessFactory(new NullEncoderDataProcessFactory());
            // Analysis always shows distance, even when the Scan axis uses the Time encoder.
            _scanPositionProperty.SwapSource(_scanPositionDistanceProperty);
            _scanPositionDistanceValue.IsReadOnly = false;
            // Set before the synchronizer rebuild, which reads this flag for index bounds and
            // synchronization options.
            _inAnalysis = true;
            UpdateIncrementsNumericProperties();

            UpdateContextIndexSynchronizer();
            UpdateIndexResolutionReadOnly();
        }

        public void SetToAcquisitionState()
        {
            // Installs the acquisition factory, which rebuilds the process and discards stale
            // readings.
            SetEncoderProcessFactory(new EncoderDataProcessFactory());
            // Cleared before UpdateScanPositionSource so that a Time scan encoder is honored
            // again.
            _inAnalysis = false;
            UpdateScanPositionSource();
            _scanPositionDistanceValue.IsReadOnly = true;
            UpdateContextIndexSynchronizer();
            SetAcquisitionStartIncrements();
            // Runs before UpdateIndexResolutionReadOnly, so it sees the read-only flag left over
            // from the previous update.
            SetIndexResolutionToClickerResolution();
            UpdateIndexResolutionReadOnly();
        }

        /// <summary>
        /// When the index axis uses a software clicker and the patch index resolution is writable,
        /// the resolution is set to its minimum.
        /// </summary>
        private void SetIndexResolutionToClickerResolution()
        {
            if (IsIndexEncoderClicker())
            {
                if (!_patch.IndexResolution.IsReadOnly)
                {
                    _patch.IndexResolution.Value = _patch.IndexResolution.Minimum;
                }
            }
        }

        /// <summary>
        /// This function is already included in the SetToAcquisitionState and SetToAnalysisState.  All that needs to happen after
        /// initial setup is in the Inspection constructor is to call this function when new groups have been set in group class.
        /// </summary>
        public void UpdateRasterIndexAxis()
        {
            //unsubscribe and dispose hooked-up events
            if (_totalApertureInRaster != null)
            {
                // Detaches from the previous aperture and restores the default increments.
                // Non-Raster types end here with defaults.
                _totalApertureInRaster.PropertyChanged -= OnApertureChanged;
                _totalApertureInRaster = null;
                _patch.SetDefaultIndexIncrement();
                SetAcquisitionStartIncrements();
            }
            //resubscribe events
            if (_type.Value == InspectionType.Raster)
            {
                // Requires groups with a current group. For a formation that is not linear,
                // Linear.Value may be null, and the defaults stay in place.
                ILinearFormation linear = _groups.GetCurrentGroup().FormationSettings.Linear.Value;
                if (linear != null)
                {
                    _totalApertureInRaster = linear.TotalLawsAperture;
                    // In Raster, each index step equals the total aperture of the laws, and
                    // OnApertureChanged keeps the increment in step.
                    _patch.IndexIncrement = _totalApertureInRaster.Value;
                    SetAcquisitionStartIncrements();

                    _totalApertureInRaster.PropertyChanged += OnApertureChanged;
                }
            }
        }

        internal
        void DetachFromBusiness()
        {
            // Unhooks the handlers and clears the business sources. The scan position decorator
            // has no source until AttachToBusiness runs.
            UnregisterFromEvents();
            DestroyContextIndexSynchronizer();
            _type.ChoiceValue = null;
            _encoders.SetObservableDictionary(null);
            _configuredEncoders.SetObservableDictionary(null);
            _patch.DetachFromBusiness();
            _scanPositionProperty.SwapSource(null);
        }

        // ReSharper disable once UnusedMember.Global
        internal
        void AttachToBusiness()
        {
            // Business sources are restored before SetScanPositionSource, which reads
            // ConfiguredEncoders, and before RegisterToEvents, which subscribes to its Scan entry.
            _type.ChoiceValue = _businessEncoding.InspectionType;
            _encoders.SetObservableDictionary(_businessEncoding.Encoders);
            _configuredEncoders.SetObservableDictionary(_businessEncoding.InspectionEncoders);
            _patch.AttachToBusiness();
            SetScanPositionSource();
            // Rebuilds the process for the reattached configuration and clears any readings
            // gathered earlier.
            UpdateEncoderProcess();
            RegisterToEvents();
        }

        public void UpdateScanPositionSource()
        {
            // Time is shown only during acquisition. In analysis the distance property is always
            // the source.
            if (ConfiguredEncoders[EncoderAxis.Scan].Value == Encoder.EncoderIdentifier.Time && !_inAnalysis)
            {
                _scanPositionProperty.SwapSource(_scanPositionTimeProperty);
                // Out-of-patch is reset whenever the source changes, so a flag left from the
                // previous encoder does not persist.
                _isScanEncoderOutOfPatch.SetValue(false);
            }
            else
            {
                _isScanEncoderOutOfPatch.SetValue(false);
                // Re-points the distance property at its own bounded value before it becomes the
                // source again.
                _scanPositionDistanceProperty.BoundedValue = _scanPositionDistanceValue;
                _scanPositionProperty.SwapSource(_scanPositionDistanceProperty);
            }
        }

        public void SetEncoderProcessFactory(IEncoderDataProcessFactory encoderDataProcessFactory)
        {
            // The new factory takes effect at once, because UpdateEncoderProcess recreates the
            // process from it.
            _encoderDataProcessFactory = encoderDataProcessFactory;
            UpdateEncoderProcess();
        }

        public void SetGroups(IInternalGroups groups)
        {
            // Must run before ApplySetup, the state switches and the type or scan encoder
            // handlers, all of which read _groups.
            _groups = groups;
            _groups.CollectionChanged += OnGroupCollectionChanged;
        }

        private void OnGroupCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Adding or removing groups may change the current formation, so the synchronizer is
            // rebuilt.
            UpdateContextIndexSynchronizer();
        }

        public bool IsScanEncoderClicker()
        {
            return IsClickerConfiguredOnAxis(Mechanical.EncoderAxis.Scan);
        }

        public bool IsIndexEncoderClicker()
        {
            return IsClickerConfiguredOnAxis(Mechanical.EncoderAxis.Index);
        }

        public bool IsClickerConfiguredOnAxis(EncoderAxis axis)
        {
            // Maps the model axis to the business axis. Any value other than Scan maps to Index.
            var encoderAxis = axis == EncoderAxis.Scan ? Mechanical.EncoderAxis.Scan : Mechanical.EncoderAxis.Index;
            return IsClickerConfiguredOnAxis(encoderAxis);
        }

        public void DoEncoderSoftwareClick()
        {
            // Throws if no encoder is a software clicker, or if the clicker is not assigned to an
            // axis of the current inspection.
            var clickerEncoder = GetClickerEncoder();
            // The axis opposite the clicker, whose encoder may be preset when the clicker counts.
            var clickerComplementaryAxis = GetClickerAxis(clickerEncoder) == Mechanical.EncoderAxis.Index ? Mechanical.EncoderAxis.Scan : Mechanical.EncoderAxis.Index;
            var clickerComplementaryIdentifier = _businessEncoding.InspectionEncoders[clickerComplementaryAxis].Value;
            Encoder.EncoderData clickerData;
            lock (_lock)
            {
                // With no reading for the clicker yet, there is no raw position to advance, so the
                // click is ignored.
                if (!_temporaryEncoderData.TryGetValue(clickerEncoder.Identifier, out clickerData))
                {
                    return;
                }
                // Raw position copied under the lock, so the handler can update the shared entry
                // while the new value is computed.
                clickerData = new Encoder.EncoderData { RawEncoderPosition = clickerData.RawEncoderPosition };
            }
            // One software click advances the clicker by one raw count. For example, 41 becomes
            // 42.
            var rawPosition = clickerData.RawEncoderPosition + 1;
            //PWR D043 (Clicker reset Scan Position)(Clicker reset index position)
            if (clickerEncoder.ResetOtherEncoderOnCount.Value)
            {

                // When the clicker is set to reset the other encoder on count, the complementary
                // encoder is preset before the raw position is written.
                _businessEncoding.PresetEncoder(clickerComplementaryIdentifier);
            }
            _businessEncoding.SetRawEncoderPosition(clickerEncoder.Identifier, rawPosition);
        }

        public bool IsScanEncoderTime()
        {
            // True when the Scan axis is assigned to the Time pseudo-encoder, which has no
            // physical position to set.
            return ConfiguredEncoders[EncoderAxis.Scan].Value == Encoder.EncoderIdentifier.Time;
        }

        public void SetEncoderPositionsToLastKnownAcquisition()
        {
            // Time inspections have no encoders to restore.
            if (IsScanEncoderTime())
            {
                throw new NotSupportedException("No encoders available with time inspection");
            }
            if (_savedEncoderData.Count == 0)
            {
                // With no snapshot, all encoders are reset, and the write below then carries no
                // entries.
                _businessEncoding.ResetAllEncoders();
            }
            // Maps each encoder identifier in the snapshot to its saved raw position.
            var temp = _savedEncoderData.ToDictionary(identifierData => identifierData.Key, identifierData => identifierData.Value.RawEncoderPosition);
            _businessEncoding.SetRawEncoderPositions(temp);
        }

        public void SetScanPositionPreset(double value)
        {
            // The presets below write encoder positions, which Time scan inspections do not have.
            if (IsScanEncoderTime())
            {
                throw new NotSupportedException("No encoders available with time inspection");
            }
            var converter = new EncoderIdentifierConverter();
            var temp = new Dictionary<BusinessCore.Mechanical.EncoderIdentifier, double>
            {
                [converter.Convert(ConfiguredEncoders[EncoderAxis.Scan].Value)] = Unit.UnitUtils.Convert(value, ScanPosition.Unit, Unit.UnitType.Distance)
            };
            // More than one entry means both axes are assigned. The index encoder is then
            // rewritten with its current position in the same call.
            if (ConfiguredEncoders.Count > 1)
            {
                // We only want to set the other encoder to the last value when setting the scan encoder
                temp.Add(converter.Convert(ConfiguredEncoders[EncoderAxis.Index].Value), Unit.UnitUtils.Convert(IndexPosition.Value, IndexPosition.Unit, Unit.UnitType.Distance));
            }
            _businessEncoding.SetEncoderPositions(temp);
        }

        public void SetIndexPositionPreset(double value)
        {
            if (IsScanEncoderTime())
            {
                throw new NotSupportedException("No encoders available with time inspection");
            }
            var converter = new EncoderIdentifierConverter();
            var temp = new Dictionary<BusinessCore.Mechanical.EncoderIdentifier, double>();
            // When both axes are assigned, the scan encoder keeps its current position and is
            // rewritten with it.
            if (ConfiguredEncoders.Count > 1)
            {
                // We only want to set the other encoder to the last value when setting the rastor encoder
                temp.Add(converter.Convert(ConfiguredEncoders[EncoderAxis.Scan].Value), Unit.UnitUtils.Convert(ScanPosition.Value, ScanPosition.Unit, Unit.UnitType.Distance));
            }
            // The new index value is converted from IndexPosition's display unit into Distance.
            temp.Add(converter.Convert(ConfiguredEncoders[EncoderAxis.Index].Value), Unit.UnitUtils.Convert(value, IndexPosition.Unit, Unit.UnitType.Distance));
            _businessEncoding.SetEncoderPositions(temp);
        }

        public void Start()
        {
            // This is fix for a strange bug.  Basically what happened was the user hit andle and then analysis.  If an
            // encoder error happens and the inspection shutdown, the file is automatically read anyway.  The file 
            // read would overwrite the current encoder values.  If the inspection continues, it will use the revised
            // encoder values instead of the encoders in the data file being read.  So reactivating the pipeline was
            // the best solution.
            if (_dataPipeline.Status == PipelineStatus.Inactive)
            {
                _dataPipeline.Activate();
            }
            // Restart follows activation. The acquisition start positions are written after the
            // restart so they apply to the new run.
            _dataPipeline.Restart();
            // Does nothing for Time scan inspections.
            SetAcquisitionStartPositions();
        }
        public void Resume()
        {
            // This is fix for a strange bug.  Basically what happened was the user hit andle and then analysis.  If an
            // encoder error happens and the inspection shutdown, the file is automatically read anyway.  The file 
            // read would overwrite the current encoder values.  If the inspection continues, it will use the revised
            // encoder values instead of the encoders in the data file being read.  So reactivating the pipeline was
            // the best solution.
            if (_dataPipeline.Status == PipelineStatus.Inactive)
            {
                // Only reactivates an inactive pipeline. It neither restarts the pipeline nor
                // writes start positions.
                _dataPipeline.Activate();
            }
        }
        /// <summary>
        /// Called for every business cycle, possibly off the UI thread. Readings are merged in
        /// place, and at most one dispatcher callback is queued. For example, if three cycles
        /// arrive before the UI thread runs, the first queues the callback, the other two only
        /// update the dictionary, and the callback processes the latest values once.
        /// </summary>
        public void EncoderDataHandler(IBusinessCycleData businessCycleData)
        {
            lock (_lock)
            {
                foreach (var businessEncoderData in businessCycleData.EncoderReadings.Values)
                {
                    var encoderIdentifier = businessEncoderData.Identifier;
                    if (!_temporaryEncoderData.TryGetValue(encoderIdentifier, out Encoder.EncoderData encoderData))
                    {
                        encoderData = new Encoder.EncoderData();
                        _temporaryEncoderData.Add(encoderIdentifier, encoderData);
                    }
                    encoderData.Unit = businessEncoderData.Unit;
                    encoderData.Value = businessEncoderData.Value;
                    encoderData.RawEncoderPosition = businessEncoderData.RawEncoderPosition;
                    encoderData.IsInsideDataArea = businessEncoderData.IsInsideDataArea;
                }
                // A callback is already queued and will see these updated values, so no second one
                // is added.
                if (_pendingProcessCount > 0)
                {
                    return;
                }
                _pendingProcessCount++;
                // Normal priority, so the processing runs among ordinary UI work on the captured
                // dispatcher.
                _mainThreadDispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)MainThreadEncoderDataHandler);
            }
        }

        public void UpdateIncrementsNumericProperties()
        {
            // Re-derives the increment lists from the data area's current index and scan
            // resolutions.
            UpdatePositionProperty(_indexPositionProperty);
            UpdatePositionProperty(_scanPositionDistanceProperty);
        }

        // Encoder Data Handler on the main thread
        private void MainThreadEncoderDataHandler()
        {
            // Processing holds the lock, so EncoderDataHandler blocks until it finishes. The
            // decrement lets the next cycle queue a new callback.
            lock (_lock)
            {
                _encoderDataProcess.Process(_temporaryEncoderData);
                _pendingProcessCount--;
            }
        }

    #endregion Methods

        private static NumericProperty<double> CreatePositionProperty(IBoundedValue<double> sourceValue, string propertyName)
        {
            // The source resolution is converted to both distance units. Each becomes the only
            // increment and the default step, shown with 2 and 3 decimals.
            var defaultInMM = Unit.UnitUtils.Convert(sourceValue.Resolution, sourceValue.Unit, Unit.UnitType.Distance);
            var defaultInInches = Unit.UnitUtils.Convert(sourceValue.Resolution, sourceValue.Unit, Unit.UnitType.DistanceInch);
            return PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                .SetSourceValue(sourceValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(Unit.UnitType.Distance, new[] { defaultInMM }, defaultInMM, 2)
                .AddUnitParameters(Unit.UnitType.DistanceInch, new[] { defaultInInches }, defaultInInches, 3)
                .BuildResult("Inspection." + propertyName);
        }

        /// <summary>
        /// Only the index position and scan distance properties have a matching resolution. Any
        /// other property returns without change.
        /// </summary>
        private void UpdatePositionProperty(NumericProperty<double> property)
        {
            var position = property;
            IObservableValue<double> resolution;
            ChooseDataAreaBoundedValue(property, out resolution);

            if (resolution == null)
            {
                return; // In unit tests, this sometimes can happen because the native way of creating this doesn't have all the properties
            }
            ObtainResolutionLists(resolution, out var millimeterResolution, out var inchesResolution, out var newIncrementListMillimeter, out var newIncrementListInches);

            position.UpdateUnitParameters(Unit.UnitType.Distance, newIncrementListMillimeter, millimeterResolution, 2);
            position.UpdateUnitParameters(Unit.UnitType.DistanceInch, newIncrementListInches, inchesResolution, 3);
        }

        /// <summary>
        /// Maps a property to the data area resolution that governs its steps, or to null if it is
        /// neither of the two known properties.
        /// </summary>
        private void ChooseDataAreaBoundedValue(NumericProperty<double> property, out IObservableValue<double> resolution)
        {
            if (property == _indexPositionProperty)
            {
                resolution = _dataArea.IndexCellResolution;
            }
            else if (property == _scanPositionDistanceProperty)
            {
                resolution = _dataArea.ScanResolution;
            }
            else
            {
                resolution = null;
            }
        }

        private static void ObtainResolutionLists(IObservableValue<double> resolution, out double millimeterResolution, out double inchesResolution,
            out List<double> newIncrementListMillimeter, out List<double> newIncrementListInches)
        {
            // Converter into DistanceInch from the resolution's own unit.
            var converter = new UnitConverter<double>(Unit.UnitType.DistanceInch, resolution.Unit);
            // The millimeter step is resolution.Value rounded to 0.01, and the inch step the
            // converted value rounded to 0.001. Each is then merged into the sorted default list
            // for its unit.
            millimeterResolution = Rounding.RoundToResolutionLikeMXU42(resolution.Value, 0.01);
            inchesResolution = Rounding.RoundToResolutionLikeMXU42(converter.Convert(resolution.Value), 0.001);
            newIncrementListMillimeter = DefaultIncrements.GetSortedListWithValue(DefaultIncrements.GetMillimeterIncrements(), millimeterResolution);
            newIncrementListInches = DefaultIncrements.GetSortedListWithValue(DefaultIncrements.GetInchesIncrements(), inchesResolution);
        }

        private void UpdateIndexPositionBoundedValue()
        {
            // The read-only flag comes first, and bounds are only changed when the value is
            // writable.
            _indexPositionValue.IsReadOnly = IsIndexPositionReadOnly();
            if (!_indexPositionValue.IsReadOnly)
            {
                switch (_type.Value)
                {
                    case InspectionType.Linear:
                        if (_inAnalysis)
                        {
                            // In Linear analysis the index is effectively unbounded, at plus or
                            // minus 9.999999999999e12.
                            _indexPositionValue.Minimum = -9.999999999999e12;
                            _indexPositionValue.Maximum = 9.999999999999e12;
                        }
                        else
                        {
                            // In Linear acquisition the index is clamped to the data area's
                            // IndexStart to IndexEnd, converted into the value's meter unit.
                            _indexPositionValue.Minimum = Unit.UnitUtils.Convert(_dataArea.IndexStart.Value, _dataArea.IndexStart.Unit, _indexPositionValue.Unit);
                            _indexPositionValue.Maximum = Unit.UnitUtils.Convert(_dataArea.IndexEnd.Value, _dataArea.IndexEnd.Unit, _indexPositionValue.Unit);
                        }
                        break;
                    // Raster index positions are effectively unbounded in both states.
                    case InspectionType.Raster:
                        _indexPositionValue.Minimum = -9.999999999999e12;
                        _indexPositionValue.Maximum = 9.999999999999e12;
                        break;
                    default:
                        // Any type other than Linear or Raster throws, but only when the value is
                        // writable.
                        throw new NotSupportedException($"Invalid or unsupported inspection type '{_type.Value}'.");
                }
            }
        }

        /// <summary>
        /// The value is writable in analysis, in Raster, or in Linear with a Linear0 formation. It
        /// is read-only only for Linear acquisition with another formation.
        /// </summary>
        private bool IsIndexPositionReadOnly()
        {
            if (_inAnalysis)
            {
                return false;
            }
            if (HasLinearAtZero() && _type.Value == InspectionType.Linear)
            {
                return false;
            }
            if (_type.Value == InspectionType.Raster)
            {
                return false;
            }
            return true;
        }

        private void UpdateIndexResolutionReadOnly()
        {
            // A Linear0 formation makes the patch's index resolution read-only.
            var isReadOnly = HasLinearAtZero();
            _patch.UpdateIndexResolutionReadOnly(isReadOnly);
        }

        /// <summary>
        /// True when the current group's formation type is Linear0. With no groups it returns
        /// false.
        /// </summary>
        private bool HasLinearAtZero()
        {
            if (_groups.Count < 1)
            {
                return false; // This only happens in unit tests that don't setup the group class
            }
            return _groups.GetCurrentGroup().FormationSettings.Type.Value == FormationType.Linear0;
        }

        private void UpdateContextIndexSynchronizer()
        {
            // Always destroys the old synchronizer first, and PlaybackIndexPositionPropertyChanged
            // is raised whether or not a new one is created.
            DestroyContextIndexSynchronizer();
            if (CanCreateContextIndexSynchronizer())
            {
                // Bounds and read-only flag are set before the synchronizer receives the index
                // value.
                UpdateIndexPositionBoundedValue();
                IInternalGroup group = _groups.GetCurrentGroup();
                bool synchronizeCurrentContextAndIndexPosition = CanSynchronizeCurrentContextAndIndexPosition();
                bool canUpdatePlaybackIndexPosition = CanUpdatePlaybackIndexPosition();
                // The last two flags pass whether the type is Linear and whether the inspection is
                // in acquisition.
                _contextIndexSynchronizer = new ContextIndexSynchronizer(_indexPositionValue, group, _dataArea, synchronizeCurrentContextAndIndexPosition, canUpdatePlaybackIndexPosition, _type.Value == InspectionType.Linear, !_inAnalysis);
            }
            PlaybackIndexPositionPropertyChanged?.Invoke();
        }

        /// <summary>
        /// No synchronizer is created without groups or for a Matrix formation.
        /// </summary>
        private bool CanCreateContextIndexSynchronizer()
        {
            if (_groups.Count < 1)
            {
                return false; // This only happens in unit tests that don't setup the group class
            }
            return _groups.GetCurrentGroup().FormationSettings.Type.Value != FormationType.Matrix;
        }

        /// <summary>
        /// True for Raster in analysis, or for Linear0 with any type other than Raster in either
        /// state. Raster in acquisition gives false.
        /// </summary>
        private bool CanSynchronizeCurrentContextAndIndexPosition()
        {
            var hasLinearAtZero = HasLinearAtZero();
            bool isRaster = _type.Value == InspectionType.Raster;
            return (_inAnalysis && isRaster) || (hasLinearAtZero && !isRaster);
        }

        /// <summary>
        /// The playback index position is updated only in analysis.
        /// </summary>
        private bool CanUpdatePlaybackIndexPosition()
        {
            return _inAnalysis;
        }

        /// <summary>
        /// Idempotent: safe to call again when no synchronizer exists, since it only disposes a
        /// non-null instance.
        /// </summary>
        private void DestroyContextIndexSynchronizer()
        {
            _contextIndexSynchronizer?.Dispose();
            _contextIndexSynchronizer = null;
        }

        /// <summary>
        /// Called by the constructor and AttachToBusiness. Each call has to be paired with
        /// UnregisterFromEvents to avoid duplicate handlers.
        /// </summary>
        private void RegisterToEvents()
        {
            _configuredEncoders.CollectionChanged += OnConfiguredEncodersCollectionChanged;
            _configuredEncoders[EncoderAxis.Scan].PropertyChanged += OnScanEncoderPropertyChanged;
            _dataArea.PatchResizedToFitCapacity += OnBusinessPatchBecomeInvalid;
            _businessEncoding.InspectionType.ValueChanged += OnBusinessInspectionTypeChanged;
            _businessEncoding.InspectionEncoders.CollectionChanged += OnBusinessEncodersChanged;
        }

        private void UnregisterFromEvents()
        {
            // The Scan entry is looked up again at unsubscription, so it must still be present.
            _configuredEncoders.CollectionChanged -= OnConfiguredEncodersCollectionChanged;
            _configuredEncoders[EncoderAxis.Scan].PropertyChanged -= OnScanEncoderPropertyChanged;
            _dataArea.PatchResizedToFitCapacity -= OnBusinessPatchBecomeInvalid;
            _businessEncoding.InspectionType.ValueChanged -= OnBusinessInspectionTypeChanged;
            _businessEncoding.InspectionEncoders.CollectionChanged -= OnBusinessEncodersChanged;
            if (_totalApertureInRaster != null)
            {
                // Only the aperture handler is removed. The reference stays for
                // UpdateRasterIndexAxis to handle.
                _totalApertureInRaster.PropertyChanged -= OnApertureChanged;
            }
        }

        // Link EncoderAxis.Scan Output With Scan Position
        private void OnConfiguredEncodersCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Keeps OnScanEncoderPropertyChanged attached to whichever property currently holds
            // the Scan key. Replace throws, while Move and Reset are ignored.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (KeyValuePair<EncoderAxis, IChoiceProperty<Encoder.EncoderIdentifier>> kv in e.NewItems)
                    {
                        if (kv.Key == EncoderAxis.Scan)
                        {
                            kv.Value.PropertyChanged += OnScanEncoderPropertyChanged;
                            // Only one Scan entry is expected per change, so the search stops at
                            // the first one.
                            break;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    foreach (KeyValuePair<EncoderAxis, IChoiceProperty<Encoder.EncoderIdentifier>> kv in e.OldItems)
                    {
                        if (kv.Key == EncoderAxis.Scan)
                        {
                            kv.Value.PropertyChanged -= OnScanEncoderPropertyChanged;
                            break;
                        }
                    }
                    break;
                case NotifyCollectionChangedAction.Replace:
                    throw new NotSupportedException();
                case NotifyCollectionChangedAction.Move:
                case NotifyCollectionChangedAction.Reset:
                    return;
                default:
                    throw new ArgumentOutOfRangeException("Action");
            }
        }

        private void OnScanEncoderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the assigned encoder matters. Other notifications are ignored.
            if (e.PropertyName != "Value")
            {
                return;
            }
            UpdateScanPositionSource();
            // Rebuilds the process for the new scan encoder and clears the buffered readings.
            UpdateEncoderProcess();
            // Each group also switches its cursor position source to match the new scan encoder.
            foreach (IInternalGroup group in _groups.GetAsInternalGroupCollection())
            {
                group.SwapCursorPositionSource();
            }
        }

        private void InitializeType(out ConvertibleChoiceProperty<Mechanical.InspectionType, Minoza.Model.Inspection.InspectionType> type)
        {
            // Externally read-only while the state machine is in analysis, so the type can only be
            // changed in acquisition.
            type = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<Mechanical.InspectionType, Minoza.Model.Inspection.InspectionType>()
                .SetSourceValue(_businessEncoding.InspectionType)
                .SetConverter(ModelEnumsConverter.InspectionTypeConverter)
                .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                .BuildResult("Type_Property");
            type.UpdateDebugInformation(GetType().FullName, MethodBase.GetCurrentMethod().Name);
        }

        private void InitializeScanPositionDistance(out BoundedValue<double> scanPositionValue, out NumericProperty<double> scanPositionProperty, IBoundedValue<double> resolution)
        {
            // Meter-based distance value. The increments come from the data area's scan
            // resolution.
            scanPositionValue = CreateScanPositionBoundedValue(Unit.UnitType.DistanceMeter);
            InitializeIncrementLists(resolution, out List<double> inchesIncrements, out List<double> millimeterIncrements);
            scanPositionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeScanPositionDistance")
                .SetSourceValue(scanPositionValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(Unit.UnitType.Distance, millimeterIncrements, 1.0, 2)
                .AddUnitParameters(Unit.UnitType.DistanceInch, inchesIncrements, 0.5, 3)
                .BuildResult("ScanPositionDistance_Property");
            scanPositionProperty.UpdateDebugInformation(GetType().FullName,  MethodBase.GetCurrentMethod().Name);
        }

        /// <summary>
        /// Converts the resolution into millimeters and inches and inserts each into the sorted
        /// default increment list for its unit.
        /// </summary>
        private static void InitializeIncrementLists(IObservableValue<double> resolution, out List<double> inchesIncrements, out List<double> millimeterIncrements)
        {
            var toMillimeter = new UnitConverter<double>(Unit.UnitType.Distance, resolution.Unit);
            var toInches = new UnitConverter<double>(Unit.UnitType.DistanceInch, resolution.Unit);
            millimeterIncrements = DefaultIncrements.GetSortedListWithValue(DefaultIncrements.GetMillimeterIncrements(), toMillimeter.Convert(resolution.Value));
            inchesIncrements = DefaultIncrements.GetSortedListWithValue(DefaultIncrements.GetInchesIncrements(), toInches.Convert(resolution.Value));
        }

        private void InitializeScanPositionTime(out BoundedValue<double> scanPositionValue, out NumericProperty<double> scanPositionProperty)
        {
            // Time-based scan value with fixed increments of 0.1, 0.5 and 1, a default of 0.1 and
            // one decimal.
            scanPositionValue = CreateScanPositionBoundedValue(Unit.UnitType.Time);
            {
                var propertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeScanPositionTime")
                    .SetSourceValue(scanPositionValue)
                    .SetUnit(Unit.UnitType.Time)
                    .AddUnitParameters(Unit.UnitType.Time, new double[] { 0.1, 0.5, 1 }, 0.1, 1);
                scanPositionProperty = propertyBuilder.BuildResult("ScanPositionTime_Property");
            }
            scanPositionProperty.UpdateDebugInformation(GetType().FullName, MethodBase.GetCurrentMethod().Name);
        }

        private void InitializeScanPosition(out NumericPropertyDecorator<double> scanPosition)
        {
            var scanPositionIsTime = ConfiguredEncoders[EncoderAxis.Scan].Value == Encoder.EncoderIdentifier.Time;
            // In the constructor _inAnalysis is still false, so time is chosen exactly when the
            // Scan axis uses the Time encoder.
            var usePositionProperty = scanPositionIsTime && !_inAnalysis;
            scanPosition = usePositionProperty ? new NumericPropertyDecorator<double>(_scanPositionTimeProperty) : new NumericPropertyDecorator<double>(_scanPositionDistanceProperty);
        }

        /// <summary>
        /// Builds the index value in meters, with increments derived from the data area's index
        /// cell resolution.
        /// </summary>
        private
        void InitializeIndexPosition(out BoundedValue<double> indexPositionValue, out NumericProperty<double> indexPositionProperty, IObservableValue<double> resolution)
        {
            indexPositionValue = CreateIndexPositionBoundedValue();
            InitializeIncrementLists(resolution, out List<double> inchesIncrements, out List<double> millimeterIncrements);
            indexPositionProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "InitializeIndexPosition")
                .SetSourceValue(indexPositionValue)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(Unit.UnitType.Distance, millimeterIncrements, 1.0, 2)
                .AddUnitParameters(Unit.UnitType.DistanceInch, inchesIncrements, 0.5, 3)
                .BuildResult("ScanPositionDistance_Property");
            indexPositionProperty.UpdateDebugInformation(GetType().FullName, MethodBase.GetCurrentMethod().Name);
        }

        private void InitializeIsEncoderOutOfPatch(out ObservableValue<bool> outOfPathValue, out ValueProperty<bool> outOfPathProperty, string debugName)
        {
            // Read-only value starting at false. Only the encoder process, through SetValue,
            // changes it.
            outOfPathValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset()
                .SetReadOnly(true)
                .SetValue(false)
                .BuildResult(debugName + "_Value");
            outOfPathProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().Reset().SetSourceValue(outOfPathValue).BuildResult(debugName + "_Property");
        }

        #region SetPositions
        // Sets the scan position property to the appropriate source
        // False == Distance (Inches/Millimeter)
        // True == Time (Seconds)
        private void SetScanPositionSource()
        {
            // Same rule as UpdateScanPositionSource, but it neither resets the out-of-patch flag
            // nor re-points the distance bounded value.
            var scanPositionIsTime = ConfiguredEncoders[EncoderAxis.Scan].Value == Encoder.EncoderIdentifier.Time;
            if (scanPositionIsTime && !_inAnalysis)
            {
                _scanPositionProperty.SwapSource(_scanPositionTimeProperty);
                return;
            }
            _scanPositionProperty.SwapSource(_scanPositionDistanceProperty);
        }
        #endregion
        #region CreateBoundObjects

        private static BoundedValue<double> CreateScanPositionBoundedValue(Unit.UnitType unitType)
        {
            // Effectively unbounded and initially 0. It is read-only until analysis makes the
            // distance value writable.
            return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "CreateScanPositionBoundedValue")
                .SetFullBoundary(-9.999999999999e12, 9.999999999999e12)
                .SetUnitType(unitType)
                .SetValue(0)
                .SetReadOnly(true)
                .BuildResult("ScanPosition_Value");
        }

        private BoundedValue<double> CreateIndexPositionBoundedValue()
        {
            // Same range and start as the scan value. IsIndexPositionReadOnly later decides
            // whether it can be edited.
            return ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, "CreateIndexPositionBoundedValue")
                .SetFullBoundary(-9.999999999999e12, 9.999999999999e12)
                .SetUnitType(ScanIndexPositionUnit)
                .SetValue(0)
                .SetReadOnly(true)
                .BuildResult("IndexPosition_Value");
        }
        #endregion

        private void RestartModeAvailableValuesChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // Rebuilds the whole list instead of applying the change, so the order always matches
            // the pipeline's list.
            _modelRestartModes.Clear();

            foreach (var restartMode in _dataPipeline.RestartMode.AvailableValues)
            {
                _modelRestartModes.Add(ModelEnumsConverter.Convert(restartMode));
            }
        }

        private
        void OnBusinessPatchBecomeInvalid(object sender, PatchResizedEventArgs e)
        {
            // Relays the data area's resize event to model listeners without its resize details.
            PatchSizeAdjusted?.Invoke(this, EventArgs.Empty);
        }

        private
        void OnBusinessInspectionTypeChanged(object sender, EventArgs e)
        {
            // Order matters: the process comes first, then raster aperture tracking, increments
            // and read-only flags, and finally the synchronizer, which depends on the new bounds.
            UpdateEncoderProcess();
            UpdateRasterIndexAxis();
            UpdateIncrementsNumericProperties();
            UpdateIndexResolutionReadOnly();
            UpdateContextIndexSynchronizer();
        }

        private
        void OnBusinessEncodersChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change in axis assignments rebuilds the process and discards buffered readings.
            UpdateEncoderProcess();
        }

        private bool IsClickerConfiguredOnAxis(Mechanical.EncoderAxis axis)
        {
            // An axis with no assigned encoder cannot hold a clicker.
            if (!_businessEncoding.InspectionEncoders.ContainsKey(axis))
            {
                return false;
            }
            var encoderIdentifier = _businessEncoding.InspectionEncoders[axis].Value;
            return _businessEncoding.Encoders[encoderIdentifier].EncoderType.Value == Mechanical.EncoderType.SoftwareClicker;
        }

        private Mechanical.EncoderAxis GetClickerAxis(Mechanical.IEncoder clickerEncoder)
        {
            Mechanical.EncoderAxis? axis = null;
            // Returns the first axis whose assigned encoder is the clicker, and throws if there is
            // none.
            foreach (var kv in _businessEncoding.InspectionEncoders)
            {
                if (kv.Value.Value == clickerEncoder.Identifier)
                {
                    axis = kv.Key;
                    break;
                }
            }
            if (axis == null)
            {
                throw new InvalidOperationException("The clicker encoder has not been configured for the current inspection.");
            }
            return axis.Value;
        }

        private Mechanical.IEncoder GetClickerEncoder()
        {
            // If several encoders are software clickers, the first in the dictionary's enumeration
            // order is used.
            var encoder = _businessEncoding.Encoders.Values.FirstOrDefault(e => e.EncoderType.Value == Mechanical.EncoderType.SoftwareClicker);
            if (encoder == null)
            {
                throw new InvalidOperationException("No encoder has been configured as a clicker.");
            }
            return encoder;
        }

        private void UpdateEncoderProcess()
        {
            // Receives every value the process may write, so later writes go to the same instances
            // this class exposes.
            _encoderDataProcess = _encoderDataProcessFactory.Create(_type.Value, _configuredEncoders, _scanPositionTimeValue, _scanPositionDistanceValue, _isScanEncoderOutOfPatch, _indexPositionValue, _isIndexEncoderOutOfPatch);
            // Readings gathered under the old configuration are dropped, so they are not processed
            // with the new one.
            lock (_lock)
                _temporaryEncoderData.Clear();
        }

        private void OnApertureChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }

            // Updates the patch index increment from the aperture's new value and refreshes the
            // acquisition start increments.
            _patch.IndexIncrement = ((INumericProperty<double>)sender).Value;
            SetAcquisitionStartIncrements();
        }

        private void SetAcquisitionStartIncrements()
        {
            // Each acquisition start property gets a single increment equal to its source
            // resolution.
            _acquisitionStartScanPosition.Increments = new[] { _acquisitionStartScanPosition.BoundedValue.Resolution };
            _acquisitionStartIndexPosition.Increments = new[] { _acquisitionStartIndexPosition.BoundedValue.Resolution };
        }

        private void SetAcquisitionStartPositions()
        {
            // Time inspections have no encoder positions to set.
            if (IsScanEncoderTime())
            {
                return;
            }
            var converter = new EncoderIdentifierConverter();
            var temp = new Dictionary<BusinessCore.Mechanical.EncoderIdentifier, double>();
            // Only the axes that are actually assigned get an entry. Values are converted from
            // their display units into Distance.
            if (_configuredEncoders.TryGetValue(EncoderAxis.Scan, out IChoiceProperty<Encoder.EncoderIdentifier> property))
            {
                temp.Add(converter.Convert(property.Value), Unit.UnitUtils.Convert(AcquisitionStartScanPosition.Value, AcquisitionStartScanPosition.Unit, Unit.UnitType.Distance));
            }
            if (_configuredEncoders.TryGetValue(EncoderAxis.Index, out property))
            {
                temp.Add(converter.Convert(property.Value), Unit.UnitUtils.Convert(AcquisitionStartIndexPosition.Value, AcquisitionStartIndexPosition.Unit, Unit.UnitType.Distance));
            }
            _businessEncoding.SetEncoderPositions(temp);
        }

        public void ResetToDefaultScanEnd()
        {
            // Delegates to the data area, which restores its default scan end.
            _dataArea.ResetToDefaultScanEnd();
        }
    }
}
