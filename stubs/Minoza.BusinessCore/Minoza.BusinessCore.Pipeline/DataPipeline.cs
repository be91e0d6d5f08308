// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.InspectionToScan;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.GpuBufferAllocator;
using PipelineDataConfiguration = Minoza.BusinessCore.Pipeline.DataConfiguration.DataConfiguration;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// The stand-in data pipeline. It keeps the data configurations the model sets, and at each <see cref="PublishCycle"/> (while active)
    /// acquires a cycle from its group layouts through 002's RawCycleDataBuilder, records it into the recording file, if any, and
    /// hands each configuration the data it asks for; the C-scans and B-scans sent straight to the display's GPU go into a GPU buffer
    /// of its pool (002's GpuBufferAllocator), pushed to their destination. While the model pauses it, the cycles acquired wait in
    /// its buffer of <see cref="BufferCapacity"/> cycles and are handed on at the next cycle after the pause; a cycle acquired while
    /// the buffer is full is lost and the pipeline tells it overflowed. After each cycle recorded it tells whether the disk of the
    /// recording file keeps <see cref="MinimumFreeDiskSpace"/>.
    /// </summary>
    public sealed class DataPipeline : IDataPipeline
    {
        /// <summary>The number of acquired cycles the buffer holds while the pipeline is paused.</summary>
        public const int BufferCapacity = 16;

        private const int GpuBufferCount = 8;
        private readonly object _lock = new object();
        private readonly Queue<AcquiredCycle> _buffer = new Queue<AcquiredCycle>();
        private bool _isOverflowed;
        private HardDiskSpaceStatus _diskSpaceStatus;
        private readonly ChoiceValue<RestartMode> _restartMode;
        private IDataConfigurationCollection _configurations = new DataConfigurationCollection();
        private CycleDataProducer _producer;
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

        /// <summary>
        /// Gets or sets the free space, in bytes, the disk of the recording file keeps before its space is low; the space the
        /// data file planning keeps (<see cref="X3FileDiskSpace.FreeDiskSpaceToKeep"/>) at first.
        /// </summary>
        public long MinimumFreeDiskSpace { get; set; } = X3FileDiskSpace.FreeDiskSpaceToKeep;

        /// <summary>Gets the A-scans, with their envelopes, of the last cycle handed to the data configurations.</summary>
        public IReadOnlyList<AScanSamples> LastAScans { get; private set; } = new AScanSamples[0];

        /// <summary>Gets or sets what is told when the space left on the disk of the recording file becomes low or sufficient.</summary>
        internal Action<HardDiskSpaceStatus> HardDiskSpaceStatusChanged { get; set; }

        /// <inheritdoc />
        public IRawCycleFile PlaybackFile { get; set; }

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
                _buffer.Clear();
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
                _buffer.Clear();
                _isOverflowed = false;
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
        /// Acquires a cycle and hands it, after the cycles waiting in the buffer, to the handlers of the data configurations; while
        /// paused, keeps it in the buffer, or loses it when the buffer is full. Does nothing while inactive.
        /// </summary>
        /// <returns>True when the cycles were published; false while inactive or paused.</returns>
        public bool PublishCycle()
        {
            List<AcquiredCycle> cycles;
            bool overflowed = false;
            HardDiskSpaceStatus? diskSpaceStatus = null;
            lock (_lock)
            {
                if (_status == PipelineStatus.Inactive)
                {
                    return false;
                }

                AcquiredCycle cycle = AcquiredCycle.Acquire(GetLayouts(), _nextCycleId++);
                if (_pauseCount > 0)
                {
                    if (_buffer.Count < BufferCapacity)
                    {
                        _buffer.Enqueue(cycle);
                    }
                    else
                    {
                        overflowed = !_isOverflowed;
                        _isOverflowed = true;
                    }

                    cycles = null;
                }
                else
                {
                    cycles = _buffer.ToList();
                    cycles.Add(cycle);
                    _buffer.Clear();
                    _isOverflowed = false;
                    foreach (AcquiredCycle published in cycles)
                    {
                        RecordingFile?.WriteNext(published.Raw);
                    }

                    diskSpaceStatus = RecordingFile == null ? (HardDiskSpaceStatus?)null : GetDiskSpaceStatus(RecordingFile.Name);
                }
            }

            if (overflowed)
            {
                DataOverflowed?.Invoke(OverflowStatus.Overflowed, nameof(DataPipeline));
            }

            if (diskSpaceStatus.HasValue && diskSpaceStatus.Value != _diskSpaceStatus)
            {
                _diskSpaceStatus = diskSpaceStatus.Value;
                HardDiskSpaceStatusChanged?.Invoke(_diskSpaceStatus);
            }

            if (cycles == null)
            {
                return false;
            }

            foreach (AcquiredCycle published in cycles)
            {
                Deliver(published);
            }

            return true;
        }

        /// <summary>
        /// Gets the positions of the cycles of the data file played back (<see cref="PlaybackFile"/>, else <see cref="RecordingFile"/>).
        /// </summary>
        /// <returns>The positions, none without a file.</returns>
        public IReadOnlyList<Position> GetRecordedPositions()
        {
            return (PlaybackFile ?? RecordingFile)?.GetAllPositions() ?? new List<Position>();
        }

        /// <summary>
        /// Hands the data of the cycle recorded at <paramref name="position"/> in the data file played back again to the handlers of
        /// the data configurations (a playback), read with the group layouts of the pipeline.
        /// </summary>
        /// <param name="position">The position of the cycle in the file.</param>
        /// <returns>True when the file holds a cycle there.</returns>
        public bool Replay(Position position)
        {
            IRawCycleFile file = PlaybackFile ?? RecordingFile;
            if (file == null || file.ReadAt(position, out IRawCycleData raw) != PositionStatus.Existing)
            {
                return false;
            }

            Deliver(AcquiredCycle.FromRecorded(raw, GetLayouts()));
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
            var aScans = new List<AScanSamples>();
            foreach (PipelineDataConfiguration configuration in configurations)
            {
                CycleData data = producer.Produce(configuration, cycle, configurationNumber, Encoding);
                aScans.AddRange(data.AScanSampleList);
                configuration.CycleHandler?.Invoke(data);
                BufferContainer buffers = producer.ProduceBuffers(configuration, cycle, data);
                configuration.BufferHandler?.Invoke(buffers);
                producer.ProduceGpuData(configuration, cycle, destination => GetGpuBuffer(gpuBuffers, destination, cycle));
            }

            LastAScans = aScans;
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

        private HardDiskSpaceStatus GetDiskSpaceStatus(string recordingFilePath)
        {
            var drive = new DriveInfo(Path.GetPathRoot(Path.GetFullPath(recordingFilePath)));
            return drive.IsReady && drive.AvailableFreeSpace >= MinimumFreeDiskSpace ? HardDiskSpaceStatus.Sufficient : HardDiskSpaceStatus.Low;
        }

        private void SetStatus(PipelineStatus status)
        {
            if (_status == status)
            {
                return;
            }

            _status = status;
            if (status == PipelineStatus.Inactive)
            {
                lock (_lock)
                {
                    _buffer.Clear();
                }
            }

            StatusChanged?.Invoke(this);
        }

        private void OnTrackedContextChanged(uint contextId)
        {
            TrackedContextChanged?.Invoke(contextId);
        }
    }
}
