// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.InspectionToScan;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataComponent;
using Minoza.DataLayerToolbox.GpuBufferAllocator;
using PipelineDataConfiguration = Minoza.BusinessCore.Pipeline.DataConfiguration.DataConfiguration;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// The stand-in data pipeline. It keeps the data configurations the model sets, and at each <see cref="PublishCycle"/> (while active)
    /// acquires a cycle from its group layouts through 002's RawCycleDataBuilder, records it into the recording file, if any, and
    /// hands each configuration the data it asks for; the C-scans and B-scans sent straight to the display's GPU go into a GPU buffer
    /// of its pool (002's GpuBufferAllocator), pushed to their destination.
    /// </summary>
    public sealed class DataPipeline : IDataPipeline
    {
        private const int GpuBufferCount = 8;
        private readonly object _lock = new object();
        private readonly ChoiceValue<RestartMode> _restartMode;
        private IDataConfigurationCollection _configurations = new DataConfigurationCollection();
        private CycleDataProducer _producer;
        private AcquiredCycle _lastCycle;
        private PipelineStatus _status = PipelineStatus.Inactive;
        private ulong _nextCycleId;
        private ulong _configurationNumber;
        private int _pauseCount;
        private bool _softProcessConfigurationChanged;
        private GpuBufferAllocator _gpuBuffers;
        private string _gpuBuffersLayout;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPipeline"/> class.
        /// </summary>
        public DataPipeline()
        {
            var restartModes = new ObservableList<RestartMode>();
            restartModes.Add(Pipeline.RestartMode.Reset);
            restartModes.Add(Pipeline.RestartMode.Resume);
            _restartMode = new ChoiceValue<RestartMode>(new LocalValueAccessor<RestartMode>(Pipeline.RestartMode.Reset), restartModes);
            _producer = new CycleDataProducer(OnTrackedContextChanged);
        }

        /// <inheritdoc />
        public event EventHandler DataCleared;

        /// <inheritdoc />
        public event TrackedContextEventHandler TrackedContextChanged;

        /// <inheritdoc />
        public event Action<IDataPipeline> StatusChanged;

        /// <inheritdoc />
        public event DataOverflowEventHandler DataOverflowed;

        /// <summary>
        /// Gets the acquisition layouts of the context groups, by group identifier; a group the configurations read that has no
        /// layout here is acquired with a default <see cref="GroupLayout"/>.
        /// </summary>
        public IDictionary<uint, GroupLayout> GroupLayouts { get; } = new Dictionary<uint, GroupLayout>();

        /// <summary>Gets or sets what brings the layouts of the groups up to date before a cycle is acquired (the engine's groups).</summary>
        public Action LayoutsUpdater { get; set; }

        /// <summary>Gets or sets the encoding whose encoders are read when a data configuration names none.</summary>
        public IEncoding Encoding { get; set; }

        /// <inheritdoc />
        public IRawCycleFile RecordingFile { get; set; }

        /// <inheritdoc />
        public PipelineStatus Status => _status;

        /// <inheritdoc />
        public IChoiceValue<RestartMode> RestartMode => _restartMode;

        /// <inheritdoc />
        public bool IsClearable => true;

        /// <inheritdoc />
        public List<Group> GetCycleGroups()
        {
            lock (_lock)
            {
                return AcquiredCycle.ToGroups(GetLayouts());
            }
        }

        /// <inheritdoc />
        public IDataConfigurationCollection CreateDataConfigurationCollection()
        {
            return new DataConfigurationCollection();
        }

        /// <inheritdoc />
        public void SetConfigurationCollection(IDataConfigurationCollection configurationCollection)
        {
            lock (_lock)
            {
                _configurations = configurationCollection ?? throw new ArgumentNullException(nameof(configurationCollection));
                _producer = new CycleDataProducer(OnTrackedContextChanged);
                _configurationNumber++;
                _softProcessConfigurationChanged = true;
            }
        }

        /// <inheritdoc />
        public void Activate()
        {
            SetStatus(PipelineStatus.Active);
        }

        /// <inheritdoc />
        public void Deactivate()
        {
            SetStatus(PipelineStatus.Inactive);
        }

        /// <inheritdoc />
        public void Restart()
        {
            if (_restartMode.Value == Pipeline.RestartMode.Reset)
            {
                ClearData();
            }

            Activate();
            DataOverflowed?.Invoke(OverflowStatus.Restarted, nameof(DataPipeline));
        }

        /// <inheritdoc />
        public void ClearData()
        {
            lock (_lock)
            {
                _producer.Clear();
                _lastCycle = null;
            }

            DataCleared?.Invoke(this, EventArgs.Empty);
        }

        /// <inheritdoc />
        public bool GetSoftProcessConfigurationWasChanged()
        {
            lock (_lock)
            {
                bool wasChanged = _softProcessConfigurationChanged;
                _softProcessConfigurationChanged = false;
                return wasChanged;
            }
        }

        /// <inheritdoc />
        public ScopeWrapper GetScopePauseUnpause()
        {
            return new ScopeWrapper(() => _pauseCount++, () => _pauseCount--);
        }

        /// <inheritdoc />
        public ScopeWrapper GetScopeStopStarter()
        {
            bool wasActive = _status != PipelineStatus.Inactive;
            return new ScopeWrapper(Deactivate, () =>
            {
                if (wasActive)
                {
                    Activate();
                }
            });
        }

        /// <summary>
        /// Acquires a cycle and hands its data to the handlers of the data configurations; does nothing while inactive or paused.
        /// </summary>
        /// <returns>True when a cycle was published.</returns>
        public bool PublishCycle()
        {
            AcquiredCycle cycle;
            lock (_lock)
            {
                if (_status == PipelineStatus.Inactive || _pauseCount > 0)
                {
                    return false;
                }

                cycle = AcquiredCycle.Acquire(GetLayouts(), _nextCycleId++);
                _lastCycle = cycle;
                RecordingFile?.WriteNext(cycle.Raw);
            }

            Deliver(cycle);
            return true;
        }

        /// <summary>
        /// Hands the data of the last acquired cycle again to the handlers of the data configurations (a playback).
        /// </summary>
        /// <returns>True when a cycle was acquired since the last clear.</returns>
        public bool ReplayLastCycle()
        {
            AcquiredCycle cycle = _lastCycle;
            if (cycle == null)
            {
                return false;
            }

            Deliver(cycle);
            return true;
        }

        /// <summary>
        /// Gets the groups the data configurations read.
        /// </summary>
        /// <returns>The group identifiers.</returns>
        public IReadOnlyList<uint> GetConfiguredGroupIds()
        {
            lock (_lock)
            {
                return GetGroupIds().ToList();
            }
        }

        private void Deliver(AcquiredCycle cycle)
        {
            List<PipelineDataConfiguration> configurations;
            CycleDataProducer producer;
            ulong configurationNumber;
            lock (_lock)
            {
                configurations = _configurations.ToList();
                producer = _producer;
                configurationNumber = _configurationNumber;
            }

            var gpuBuffers = new Dictionary<IGpuDestination, IGpuBufferData>();
            foreach (PipelineDataConfiguration configuration in configurations)
            {
                CycleData data = producer.Produce(configuration, cycle, configurationNumber, Encoding);
                configuration.CycleHandler?.Invoke(data);
                BufferContainer buffers = producer.ProduceBuffers(configuration, cycle, data);
                configuration.BufferHandler?.Invoke(buffers);
                producer.ProduceGpuData(configuration, cycle, destination => GetGpuBuffer(gpuBuffers, destination, cycle));
            }

            foreach (KeyValuePair<IGpuDestination, IGpuBufferData> pair in gpuBuffers)
            {
                pair.Key.Push(pair.Value);
            }
        }

        // The buffer a cycle fills for a GPU destination, from the pipeline's pool of GPU buffers for the layouts of the cycle's groups;
        // null when the destinations hold them all (the cycle is not drawn).
        private IGpuBufferData GetGpuBuffer(Dictionary<IGpuDestination, IGpuBufferData> buffers, IGpuDestination destination, AcquiredCycle cycle)
        {
            if (!buffers.TryGetValue(destination, out IGpuBufferData buffer))
            {
                List<Group> groups = AcquiredCycle.ToGroups(cycle.Layouts);
                string layout = string.Join(";", groups.Select(g => $"{g.AscanCount},{g.AscanPointCount},{g.CscanCountPerAscan},{g.TfmColumnCount},{g.TfmPointCountPerColumn}"));
                if (_gpuBuffers == null || layout != _gpuBuffersLayout)
                {
                    _gpuBuffers = new GpuBufferAllocator(groups, GpuBufferCount, 1);
                    _gpuBuffersLayout = layout;
                }

                buffer = _gpuBuffers.Acquire(nameof(DataPipeline));
                if (buffer == null)
                {
                    return null;
                }

                buffer.Positions_ScanAxis[0] = (long)cycle.CycleId;
                buffer.Positions_ScanAxis_Count = 1;
                buffers[destination] = buffer;
            }

            return buffer;
        }

        private IReadOnlyDictionary<uint, GroupLayout> GetLayouts()
        {
            LayoutsUpdater?.Invoke();
            var layouts = new Dictionary<uint, GroupLayout>(GroupLayouts);
            foreach (uint groupId in GetGroupIds())
            {
                if (!layouts.ContainsKey(groupId))
                {
                    layouts[groupId] = new GroupLayout();
                }
            }

            return layouts;
        }

        private IEnumerable<uint> GetGroupIds()
        {
            return _configurations.SelectMany(configuration =>
                    configuration.SingleContextAScans.Select(c => c.Source.ContextGroupIndex)
                        .Concat(configuration.SingleContextCScanDatas.Select(c => c.Source.ContextGroupIndex))
                        .Concat(configuration.GateWindows.Select(c => c.Source.ContextGroupIndex))
                        .Concat(configuration.BScans.Select(c => c.ContextGroupId))
                        .Concat(configuration.AScanFormations.SelectMany(c => c.SourceContextGroups))
                        .Concat(configuration.MultiContextCScanDatas.SelectMany(c => c.SourceContextGroupsIds))
                        .Concat(configuration.MultiContextEnvelopeCScanDatas.SelectMany(c => c.SourceContextGroups))
                        .Concat(configuration.TotalFocusingMethodEndScanDatas.SelectMany(c => c.SourceContextGroups))
                        .Concat(configuration.TotalFocusingMethodSideScanDatas.SelectMany(c => c.SourceContextGroups))
                        .Concat(configuration.TotalFocusingMethodTopScanDatas.SelectMany(c => c.SourceContextGroups)))
                .Distinct();
        }

        private void SetStatus(PipelineStatus status)
        {
            if (_status == status)
            {
                return;
            }

            _status = status;
            StatusChanged?.Invoke(this);
        }

        private void OnTrackedContextChanged(uint contextId)
        {
            TrackedContextChanged?.Invoke(contextId);
        }
    }
}
