/*
 * Reads and writes raw cycle data in an extensible file through two sections, one for descriptors
 * and one for data, plus a positioning object (historical or encoder) that maps each position to a
 * byte offset in the data section. The constructor loads existing section headers or writes
 * defaults into newly created sections. Before writing, Initialize takes capacities from the
 * on-file size of the incoming cycle, clears the stream when that size or a pending patch or
 * descriptor setting changes, and then applies those settings. Each write finds a byte offset,
 * tags the cycle with a descriptor keyed by stopping id and reference-counted, serializes it and
 * marks the stream dirty. Save and Close then rewrite the data custom header, the descriptors and
 * the positions; reads deserialize into a single reused cycle instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using BaseUtil.Net.MemoryZone;
using Minoza.DataAbstraction.RAWCycleDataFile.Extension;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.DiagnosticFoundation;
using Minoza.Foundation.ExtensibleFile;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// One instance serves either reading or writing: the mode comes from the allocator's OpenMode
    /// at construction, and the writing members check for ReadWrite before touching the sections.
    /// </summary>
    internal class StreamReaderWriter : IStreamReader,
                                        IStreamPositionsAccessor,
                                        IRawCycleDataSerializer,
                                        IDisposable,
                                        IHistoricalReaderForTest,
                                        IPositionalStreamWriter,
                                        IHistoricalStreamWriter
    {
        /// <summary>
        /// Stays null unless the developer setting ValidateRawCycleDataOnWrite is on, so every
        /// `_validator?.Validate` call becomes a no-op by default.
        /// </summary>
        private RawCycleDataConsistencyValidator _validator = null;

        private RawCycleStreamMode _mode = RawCycleStreamMode.Closed;
        private readonly RawCycleDataPlacementType _placementType = RawCycleDataPlacementType.Undefined;
        /// <summary>
        /// Descriptor slots available; computed from the descriptor section capacity in
        /// UpdateMaximumCapacity, or set to twice the stored count when an existing file is opened.
        /// </summary>
        private long _descriptorMaxCount = 0;
        /// <summary>
        /// Raw cycles that fit in the data section; from UpdateMaximumCapacity when writing, or
        /// from the header's Axis0ReservedCountInFile when an existing file is opened.
        /// </summary>
        private long _rawCycleMaxCount = 0;
        /// <summary>
        /// Value given to the DescriptorCapacity setter; zero makes UpdateDescriptorCountToKeep
        /// fall back to _descriptorMaxCount.
        /// </summary>
        private long _descriptorCountRequested = 0;
        /// <summary>
        /// Effective descriptor limit; WriteDescriptors throws when the dictionary holds more
        /// entries than this, and RequireSectionCapacityIsLargeEnough rejects zero or negative
        /// values.
        /// </summary>
        private long _descriptorCountToKeep = 0;
        /// <summary>
        /// Set by writes, clears and setting updates; Save rewrites the metadata only while this is
        /// true and then resets it.
        /// </summary>
        private bool _isDirty = false;
        private readonly ILogger _logger = null;
        /// <summary>
        /// Pending-change flag: while it or _patchSizeHasChanged is set, InitializeIsDone reports
        /// false and the next Initialize clears the stream.
        /// </summary>
        private bool _descriptorCountToKeepHasChanged = false;

        private bool DescriptorCountToKeepHasChanged
        {
            // Reads and writes go through Volatile so a change made on one thread is seen by
            // another.
            get { return Volatile.Read(ref _descriptorCountToKeepHasChanged); }
            set { Volatile.Write(ref _descriptorCountToKeepHasChanged, value); }
        }

        private bool _patchSizeHasChanged = false;

        private bool PatchSizeHasChanged
        {
            get => Volatile.Read(ref _patchSizeHasChanged);
            set => Volatile.Write(ref _patchSizeHasChanged, value);
        }

        /// <summary>
        /// Holds the patch given to the PatchSize setter until UpdatePatchSize passes it to the
        /// positioning object.
        /// </summary>
        private PositionExtrema _patchDimensionRequested;
        private StreamAllocator _streamAllocator = null;
        private ReaderOrWriterSection<DescriptorSectionCustomHeader> _descriptorReaderOrWriter = null;
        private ReaderOrWriterSection<DataSectionCustomHeader> _dataReaderOrWriter = null;
        /// <summary>
        /// Size info that every capacity calculation uses: the [0] descriptor entry after a load,
        /// or the cycle passed to Initialize; null until one of those happens and after Close.
        /// </summary>
        private CachedValues.DataStreamSizeInfo _laskKnownSizeInfo = null;
        /// <summary>
        /// Descriptors keyed by the cycle's StoppingAcquisition config id; each value's UseCount
        /// tracks how many stored cycles reference it.
        /// </summary>
        private OrderedDictionary<uint, CachedValues.DataStreamSizeInfo> _descriptors = null;
        /// <summary>
        /// One reused buffer: ReadAt deserializes into it and hands it out, so the next read
        /// overwrites what an earlier caller received.
        /// </summary>
        private RawCycleDataImpl _rawCycleData = null;
        private DescriptorMemoryAllocator _descriptorAllocator = null;
        /// <summary>
        /// Extent of the positions actually written (not the reserved patch); it supplies the
        /// Axis*WrittenCountInFile header fields and is rebuilt from stored positions when a file
        /// is read.
        /// </summary>
        private PositionExtrema _positionExtrema;
        /// <summary>
        /// HistoricalPositioning or EncoderPositioning, chosen by placement type; owns the mapping
        /// from positions to byte offsets in the data section.
        /// </summary>
        private StreamPositioning _positioning = null;

        #region Property

        public RawCycleStreamMode Mode => _mode;
        public RawCycleDataPlacementType PlacementType => _placementType;
        public bool IsOpen => IsOpenForReading || IsOpenForWriting;
        public bool IsOpenForReading => _mode == RawCycleStreamMode.ReadOnly;
        public bool IsOpenForWriting => _mode == RawCycleStreamMode.ReadWrite;
        public bool IsReadonly => _mode == RawCycleStreamMode.ReadOnly;

        /// <summary>
        /// Get Axes count
        /// </summary>
        public uint AxesQuantity
        {
            // Historical placement uses one axis and encoder placement two; the constructor
            // rejects every other placement type, so 0 is not expected on an open stream.
            get
            {
                if (_placementType == RawCycleDataPlacementType.Historical)
                    return 1;
                if (_placementType == RawCycleDataPlacementType.Encoder)
                    return 2;
                return 0;
            }
        }

        /// <summary>
        /// Equal to the position count, because each stored position holds exactly one raw cycle.
        /// </summary>
        public long RawCycleCurrentCountInFile => PositionCurrentCountInFile;

        /// <summary>
        /// Get the Raw Cycle capacity
        /// </summary>
        public long DataCapacity
        {
            // In read-only mode reports the cycles stored in the file; in writing mode reports the
            // limit set by UpdateMaximumCapacity or read from the header.
            get => IsReadonly ? RawCycleCurrentCountInFile : _rawCycleMaxCount;

            // The setter always throws; capacity follows from the patch size instead.
            set => throw new InvalidOperationException("Use SetPatchSize() in positional mode");
        }

        /// <summary>
        /// Max raw positions that can be saved in active writer
        /// </summary>
        public long DataMaximumCapacity
        {
            // Recomputed each time from the data section capacity and the on-file size of one
            // cycle; stays 0 while no header or size info is known.
            get
            {
                if (IsReadonly)
                    return RawCycleCurrentCountInFile;

                if (_dataReaderOrWriter.Header == null || _laskKnownSizeInfo == null)
                    return 0;

                return BinarySerializer.RawCycleQuantity(_dataReaderOrWriter.Header.SectionCapacity,
                                                         _laskKnownSizeInfo.RawCycleSizeInfo);
            }
        }

        /// <summary>
        /// Get the count of descriptors already saved in the open file
        /// </summary>
        public long DescriptorCurrentCountInFile
        {
            get
            {
                // In read-only mode the count comes from the descriptor section header; in writing
                // mode from the in-memory dictionary, which is null after Close, hence the 0
                // fallback.
                if (IsReadonly)
                    return _descriptorReaderOrWriter.CustomHeader.Count;

                return _descriptors?.Count ?? 0;
            }
        }

        /// <summary>
        /// Get/set the count of descriptors that can be saved.  
        /// The count of descriptors in the open file is DescriptorCurrentCountInFile
        /// </summary>
        public long DescriptorCapacity
        {
            get => IsReadonly ? DescriptorCurrentCountInFile : _descriptorMaxCount;

            set
            {
                // Accepted only while initialization is pending. Setting the flag below makes
                // InitializeIsDone false again, so the value can be changed repeatedly until the
                // next Initialize applies it and clears the stream.
                RequireOpenForWriting();
                if (InitializeIsDone())
                {
                    throw new InvalidOperationException("Can not change after the initialization has been done");
                }

                // Zero means use every slot the descriptor section can hold.
                _descriptorCountRequested = value;
                DescriptorCountToKeepHasChanged = true;
            }
        }

        /// <summary>
        /// Max raw descriptors that can be saved
        /// </summary>
        public long DescriptorMaximumCapacity
        {
            get
            {
                if (IsReadonly)
                    return DescriptorCurrentCountInFile;

                // Returns 0 until the descriptor section header exists; otherwise asks the
                // serializer how many descriptors of the known size fit.
                if (_descriptorReaderOrWriter.Header == null)
                    return 0;

                return BinarySerializer.DescriptorQuantity(_descriptorReaderOrWriter.Header.SectionCapacity,
                                                           _laskKnownSizeInfo);
            }
        }

        /// <summary>
        /// Get the count of TLM Cycle positions already saved IN THE FILE BEING READ or WRITTEN BY THE CURRENT PROCESS.
        /// It is not the same as the Wrapped Around count saved.
        /// </summary>
        public long PositionCurrentCountInFile => _positioning?.PositionCurrentCountInFile() ?? 0;

        /// <summary>
        /// Get the count of positions that can be saved in historical / scan count in encoders   
        /// </summary>
        public long PositionCapacity
        {
            get => IsReadonly ? RawCycleCurrentCountInFile : _rawCycleMaxCount;

            set => throw new InvalidOperationException("Use SetPatchSize() in positional mode");
        }

        /// <summary>
        /// Max count of positions that can be saved in the position section
        /// </summary>
        public long PositionMaximumCapacity
        {
            get
            {
                // Throws in read-only mode; the count of positions that fit in the position
                // section is asked of the serializer using the positioning section capacity.
                RequireOpenForWriting();

                if (_positioning == null)
                    return 0;

                return BinarySerializer.PositionQuantity(_positioning.SectionCapacity(), _laskKnownSizeInfo);
            }
        }

        /// <summary>
        /// Get/set the size of the encoder or historical patch 
        /// </summary>
        public PositionExtrema PatchSize
        {
            get { return _positioning.GetPatchSize(); }

            set
            {
                RequireOpenForWriting();

                // Silently ignored when the data section already existed in the file, so an opened
                // file keeps its stored patch.
                if (!_dataReaderOrWriter.SectionWasCreated)
                    return;

                // The patch can change only on an empty stream; the caller must Clear first.
                if (DescriptorCurrentCountInFile != 0 ||
                    PositionCurrentCountInFile != 0 ||
                    RawCycleCurrentCountInFile != 0)
                {
                    throw new InvalidOperationException("You should clear the stream before changing the DataCapacity");
                }

                // Only an initialized extrema is validated; an uninitialized one is stored as
                // given.
                if (value.IsInitialized())
                {
                    value.Validate();
                }

                // A clone is stored so that later changes to the caller's object do not alter the
                // request.
                _patchDimensionRequested = value.Clone();
                // Nothing is resized here; the next Initialize sees this flag, clears the stream
                // and calls UpdatePatchSize.
                PatchSizeHasChanged = true;
            }
        }

        /// <summary>
        /// Get the expected raw cycle data write capacity based on current encoder patch size
        /// </summary>
        public long RequestedCapacity
        {
            get
            {
                RequireOpenForWriting();

                // Uses the patch already applied to the positioning object, not the pending
                // request, so it reflects the request only after Initialize.
                return ComputeRawCycleCountInPatch(_positioning.GetPatchSize(), _laskKnownSizeInfo);
            }
        }

        public ISectionReader DataSectionReader => _dataReaderOrWriter.Reader;
        public long DataSectionPosition => _dataReaderOrWriter.Reader.Position;
        public long CurrentPositionIndex => _positioning.CurrentPositionIndex();

        /// <summary>
        /// Updated only by a successful ReadAt.
        /// </summary>
        public Position CurrentPosition { get; private set; }
        public long RawCycleTotalCountWrittenInFile => _dataReaderOrWriter.CustomHeader.TotalCount;

        #endregion

        #region constructors


        public StreamReaderWriter(StreamAllocator allocator, RawCycleDataPlacementType placementType)
        {
            // The allocator and its section allocator must exist before any section wrapper is
            // built from them.
            RequireNotNull(allocator);
            RequireNotNull(allocator.SectionAllocator);
            _logger = DiagnosticSingleton.Instance.Logger;
            _mode = allocator.OpenMode;
            _placementType = placementType;
            _streamAllocator = allocator;
            ValidateMode(_mode);
            ValidatePlacementType(_placementType);

            // The consistency validator is only created when the developer setting enables it.
            if (DeveloperSettingsFile.Current.ValidateRawCycleDataOnWrite)
                _validator = new RawCycleDataConsistencyValidator();

            _descriptorAllocator = new DescriptorMemoryAllocator();
            _descriptors = new OrderedDictionary<uint, CachedValues.DataStreamSizeInfo>();
            _positionExtrema = new PositionExtrema();
            CurrentPosition = new Position();
            _patchDimensionRequested = new PositionExtrema();

            // The read-only flag passed to each section wrapper follows the allocator's open mode.
            _descriptorReaderOrWriter = new ReaderOrWriterSection<DescriptorSectionCustomHeader>
                (_streamAllocator.SectionAllocator, DescriptorSection.Guid, DescriptorSection.Version,
                 _streamAllocator.DescriptorSection, "RawCycleDescriptor", IsReadonly);

            _dataReaderOrWriter = new ReaderOrWriterSection<DataSectionCustomHeader>
                (_streamAllocator.SectionAllocator, DataSection.Guid, DataSection.Version,
                 _streamAllocator.DataSection, "RawCycleData", IsReadonly);

            // Order matters: the data section wrapper must exist because ReadDescriptors sets its
            // reader granularity; the positioning object must exist before
            // ReadOrInitializeDataSection, whose header read enumerates stored positions.
            ReadOrInitializeDescriptorSection();
            ReadOrInitializePositionSection();
            ReadOrInitializeDataSection();
            
            // Pre-allocates the reused cycle from the [0] descriptor when the file already has
            // descriptors.
            AllocateRawCycle();

            // Headers written during construction do not count as pending changes, so an unchanged
            // stream is not rewritten on Save.
            Volatile.Write(ref _isDirty, false);
        }

        #endregion

        #region Public functions

        public void Dispose()
        {
            // Dispose and Close are the same path.
            Close();
        }

        /// <summary>
        /// Close file
        /// </summary>
        public void Close()
        {
            // Save runs first so dirty metadata is written while the section wrappers and
            // positioning still exist; after that they are disposed and released.
            Save();

            _positionExtrema.Clear();
            _descriptorMaxCount = 0;
            _rawCycleMaxCount = 0;
            _laskKnownSizeInfo = null;
            _rawCycleData = null;
            _descriptors = null;
            _descriptorAllocator = null;
            _descriptorReaderOrWriter?.Dispose();
            _descriptorReaderOrWriter = null;

            _dataReaderOrWriter?.Dispose();
            _dataReaderOrWriter = null;

            _positioning?.Dispose();
            _positioning = null;

            _streamAllocator = null;
        }

        public void Clear()
        {
            // Resets the in-memory descriptors, positions and written extent in both modes; the
            // sections are rewritten only when open for writing.
            _logger?.LogInformation("RawCycleStream.Positional.Clear() called");

            _descriptors.Clear();
            _positioning.Clear();

            _positionExtrema.Clear();
            
            // The data counter restarts from zero for both modes.
            _dataReaderOrWriter.WrittenCount = 0;

            if (IsOpenForWriting)
            {
                // The section is emptied with the cursor left at offset 0; the header is then
                // written with StayThereAfterWrite so the max position moves past the header and
                // the next cycle goes after it.
                _dataReaderOrWriter.Clear(ClearPositionBehaviorEnum.StayAtPositionZero);

                WriteDataCustomHeader(WritePositionBehaviorEnum.StayThereAfterWrite);
                // Descriptors and positions are written now, both empty, so the file on disk
                // matches the cleared state.
                WriteDescriptors();
                WritePositions();

                Volatile.Write(ref _isDirty, true);
            }
        }

        /// <summary>
        /// Save meta data
        /// </summary>
        public void Save()
        {
            // A read-only stream and an unchanged stream are left untouched.
            if (IsOpenForWriting == false)
                return;

            if (Volatile.Read(ref _isDirty) == false)
                return;

            _logger?.LogInformation("RawCycleStream.Positional.Save() called");

            // ReturnToCurrentPositionAfterWrite puts the cursor back where it was, so writes can
            // continue after a mid-stream save.
            WriteDataCustomHeader(WritePositionBehaviorEnum.ReturnToCurrentPositionAfterWrite);
            WriteDescriptors();
            WritePositions();

            Volatile.Write(ref _isDirty, false);
        }

        public ICollection<Position> GetAllPositionsInNaturalOrder()
        {
            RequireOpen();

            return _positioning.GetAllPositionsInNaturalOrder();
        }

        public PositionDimension Dimension()
        {
            return _positioning.Dimension;
        }

        public long PositionCountInFile => PositionCurrentCountInFile;

        public bool PositionIsOutOfPatch(Position position)
        {
            RequireOpen();
            RequireValidPosition(position);

            return _positioning.PositionIsOutOfPatch(position);
        }

        public bool StreamContainsPosition(Position position)
        {
            RequireOpen();
            RequireValidPosition(position);

            return _positioning.PatchContainsPosition(position);
        }

        public ISerializableDescription GetDescription()
        {
            var description = new SerializableDescription(GetType().Name);
            return description;
        }

        public Position GetFirstPosition()
        {
            RequireOpen();
            return _positioning.GetFirstPosition();
        }

        public Position GetLastPosition()
        {
            RequireOpen();
            return _positioning.GetLastPosition();
        }

        public Position GetCurrentPosition()
        {
            RequireOpen();
            return _positioning.GetCurrentPosition();
        }

        public IReadOnlyList<Position> GetPositions()
        {
            RequireOpen();
            return _positioning.GetPositions();
        }

        /// <summary>
        /// Counts the discrete memory zones of the reused cycle's 16-bit A-scan amplitude; throws
        /// ArgumentNullException if the cycle or that buffer is not allocated.
        /// </summary>
        public int CycleContextCount()
        {
            RequireNotNull(_rawCycleData);
            RequireNotNull(_rawCycleData.AscanAmplitude16);

            return _rawCycleData.AscanAmplitude16.DiscreteMemoryZones.Count;
        }

        public long DataReaderPositionInBytes()
        {
            return _dataReaderOrWriter.Reader.Position;
        }

        public long DataWriterPositionInBytes()
        {
            RequireOpenForWriting();

            return _dataReaderOrWriter.Writer.Position;
        }

        /// <summary>
        /// Same as the private overload, with the byte offset discarded.
        /// </summary>
        public PositionStatus GetPositionStatus(Position position)
        {
            var positionInBytes = 0L;

            return GetPositionStatus(position, out positionInBytes);
        }

        #endregion

        #region IStreamWriter

        /// <summary>
        /// Call this method BEFORE saving data.
        /// It WILL DESTROY ALL CURRENT DATA IF ANY ONE OF THE NEW DIMENSIONS IS INCOMPATIBLE WITH THE CLOSED FILE TO BE WRITTEN
        /// This method should be called prior to writing data, before finding out not enough space will be available to save data.
        /// </summary>
        /// <param name="rawCycleData"></param>
        /// <returns>if stream has been cleared</returns>
        public bool Initialize(IRawCycleData rawCycleData)
        {
            // The cycle and its descriptor must be present, and the stream must be writable.
            RequireNotNull(rawCycleData);
            RequireNotNull(rawCycleData.Descriptor);
            RequireOpenForWriting();

            _validator?.Validate(rawCycleData);

            // Size info of the incoming cycle; its on-file byte total decides compatibility with
            // the known size.
            var otherSizeInfo = new CachedValues.DataStreamSizeInfo(rawCycleData);

            // True only when a size is already known and the incoming cycle has the same total
            // on-file size. This is the value returned, so true can still come with a clear caused
            // by a pending patch or descriptor change.
            var alreadyinitialized = CycleIsCompatible(otherSizeInfo);

            // A different cycle size or any pending setting change empties the stream, because
            // stored offsets and capacities depend on them.
            if (alreadyinitialized == false || PatchSizeHasChanged || DescriptorCountToKeepHasChanged)
            {
                _logger?.LogInformation("RawCycleStream.Positional.Initialize() has cleared the stream");

                Clear();
            }

            // Capacities and the reused buffer are rebuilt when nothing was allocated yet or the
            // cycle size changed.
            var needToInitializeRawCycle = 
                _rawCycleData == null || 
                _laskKnownSizeInfo == null     || 
                alreadyinitialized == false;
            if (needToInitializeRawCycle)
            {
                // Must run before the two updates below, which depend on the known size,
                // _descriptorMaxCount and _rawCycleMaxCount.
                UpdateMaximumCapacity(otherSizeInfo);
                AllocateRawCycle(rawCycleData.Descriptor);
            }

            // Pending flags are applied even when the size is unchanged; each update resets its
            // flag and marks the stream dirty.
            if (needToInitializeRawCycle || DescriptorCountToKeepHasChanged)
            {
                UpdateDescriptorCountToKeep();
            }

            if (needToInitializeRawCycle || PatchSizeHasChanged)
            {
                UpdatePatchSize();
            }

            // Last gate: throws if the descriptor limit or the patch cycle count is not positive,
            // or if either exceeds what the sections can hold.
            RequireSectionCapacityIsLargeEnough();

            return alreadyinitialized;
        }

        public PositionStatus WriteRawCscanAt(Position position, IRawCycleData rawCycleData)
        {
            // Serializes only the raw C-scan part of the cycle at the given position.
            const bool onlyWriteRawCscan = true;

            return WriteAt(position, rawCycleData, onlyWriteRawCscan);
        }

        public PositionStatus WriteAt(Position position, IRawCycleData rawCycleData)
        {
            const bool onlyWriteRawCscan = false;

            return WriteAt(position, rawCycleData, onlyWriteRawCscan);
        }

        /// <summary>
        /// Appends at the next wrap-around slot chosen by the positioning object; true means the
        /// cycle was stored, either as a new position or over an existing one.
        /// </summary>
        public bool Write(IRawCycleData rawCycleData)
        {
            var emplacement = _positioning.NextPositionToWriteForWrapAroundFile();
            var status = WriteAt(emplacement, rawCycleData);

            return (status == PositionStatus.Existing) || (status == PositionStatus.New);
        }

        #endregion

        #region IStreamReader

        /// <summary>
        /// Read positional data at position
        /// </summary>
        /// <param name="position">position to scan, must match desired RawCycle dimension</param>
        /// <param name="rawCycleData">RawCycle</param>
        /// <returns>status</returns>
        public PositionStatus ReadAt(Position position, out RawCycleDataImpl rawCycleData)
        {
            // Throws until the reused cycle has been allocated, which the constructor does.
            RequireNotNull(_rawCycleData);

            var positionInBytes = 0L;
            var status = _positioning.TryGetPositon(position, _laskKnownSizeInfo, out positionInBytes);
            if (status != PositionStatus.Existing)
            {
                rawCycleData = null;

                return status;
            }

            // The cursor is moved to the cycle's offset before deserializing from the data section
            // reader.
            _dataReaderOrWriter.MoveCursorTo(positionInBytes);

            // The deserializer fills this inter-cycle header, whose StoppingId selects the
            // descriptor below.
            var customHeader = InterDataCustomHeader.Default;
            BinarySerializer.DeserializeRawCycleData(_dataReaderOrWriter.Header, _dataReaderOrWriter.Reader, _rawCycleData, ref customHeader);

            CachedValues.DataStreamSizeInfo descriptor = null;
            // An unknown stopping id falls back to the [0] descriptor entry, as AddDescriptor does
            // when the descriptor slots are full.
            if (_descriptors.TryGetValue(customHeader.StoppingId, out descriptor) == false)
                descriptor = _descriptors[0];
            _rawCycleData.Descriptor = descriptor.Descriptor;

            _validator?.Validate(_rawCycleData);

            rawCycleData = _rawCycleData;
            // Remembered for the CurrentPosition property.
            CurrentPosition = position;

            return PositionStatus.Existing;
        }
        #endregion

        /// <summary>
        /// Return stored descriptor (IRawCycleDescriptor)
        /// </summary>
        /// <returns></returns>
        public IReadOnlyList<IRawCycleDescriptor> GetDescriptors()
        {
            // Builds a new list on each call, in the dictionary's value order.
            RequireOpen();

            var descriptors = new List<IRawCycleDescriptor>();
            foreach (var pair in _descriptors.Values)
                descriptors.Add(pair.Descriptor);

            return descriptors;
        }

        #region Privates
        private void RequireOpen()
        {
            if (IsOpen == false)
                throw new InvalidOperationException("PositionalReaderWriter is not opened");
        }

        public void RequireOpenForWriting()
        {
            if (IsOpenForWriting == false)
                throw new InvalidOperationException("PositionalReaderWriter is not opened for writing");
        }

        /// <summary>
        /// The exception names the argument's type rather than the parameter.
        /// </summary>
        private void RequireNotNull<T>(T patente) where T : class
        {
            if (patente == null)
            {
                throw new ArgumentNullException(typeof(T).Name);
            }
        }

        /// <summary>
        /// Rejects a null position, a positioning object with no patch set, or a position whose
        /// dimension differs from the patch, for example a 1D position on a 2D encoder patch.
        /// </summary>
        private void RequireValidPosition(Position position)
        {
            RequireNotNull(position);

            if (_positioning.IsInitialized() == false)
                throw new InvalidOperationException("Patch dimension is not set");

            if (position.Dimension != _positioning.Dimension)
                throw new InvalidOperationException("Position does not have same dimension than predefined patch");
        }

        /// <summary>
        /// With no stored descriptor, an empty unallocated cycle is created; Initialize reallocates
        /// it once a descriptor is known.
        /// </summary>
        private void AllocateRawCycle()
        {
            if (_descriptors.Count > 0)
            {
                var first = _descriptors[0];
                AllocateRawCycle(first.Descriptor);
                return;
            }

            _rawCycleData = new RawCycleDataImpl();
        }

        /// <summary>
        /// Replaces the reused cycle with a new one whose memory matches the descriptor.
        /// </summary>
        private void AllocateRawCycle(IRawCycleDescriptor descriptor)
        {
            _rawCycleData = new RawCycleDataImpl();
            _rawCycleData.PreAllocateMemory(descriptor);
        }

        /// <summary>
        /// Shared throw helpers for capacity errors.
        /// </summary>
        private static class Exceptions
        {
            public static void ThrowNotEnoughSpaceAllocated(string argument)
            {
                throw new ArgumentException("Not enough space allocated in section " + argument);
            }

            public static void ThrowInvalidDescriptorCount(long requestedQuantity, long maxQuantity)
            {
                throw new InvalidOperationException(string.Format("Request to save {0} descriptor, but only {1} could be saved", requestedQuantity, maxQuantity));
            }
        }

        #region Private functions

        /// <summary>
        /// Checks that the stream is open and the position is valid, then returns the status along
        /// with the byte offset.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private PositionStatus GetPositionStatus(Position position, out long positionInBytes)
        {
            RequireOpen();
            RequireValidPosition(position);

            return _positioning.GetPositionStatus(position, out positionInBytes);
        }

        /// <summary>
        /// Load and initialize descriptor section
        /// </summary>
        private void ReadOrInitializeDescriptorSection()
        {
            // A newly created section requires write mode; it gets a default header, and the flag
            // forces UpdateDescriptorCountToKeep at the first Initialize.
            if (_descriptorReaderOrWriter.SectionWasCreated)
            {
                RequireOpenForWriting();
                _descriptorReaderOrWriter.CustomHeader = DescriptorSectionCustomHeader.Default;
                DescriptorCountToKeepHasChanged = true;              
            }
            else
            {
                // An existing file keeps its stored descriptor count as the limit. For example, 3
                // stored descriptors give a maximum of 6 slots but a keep limit of 3, so
                // WriteDescriptors rejects more than 3.
                ReadDescriptors();
                DescriptorCountToKeepHasChanged = false;
                _descriptorMaxCount = _descriptors.Count * 2;
                _descriptorCountRequested = _descriptors.Count;
                _descriptorCountToKeep = _descriptors.Count; //do not allow appending in the middle of file
            }
        }

        private void ReadDescriptors()
        {
            // Descriptors are deserialized from the section's offset 0, filling the dictionary and
            // the section header's count.
            _descriptorReaderOrWriter.MoveCursorTo(0);

            BinarySerializer.DeserializeDescriptors(_descriptorReaderOrWriter.Header,
                                                    _descriptorReaderOrWriter.Reader,
                                                    _descriptorAllocator,
                                                    ref _descriptorReaderOrWriter.CustomHeader,
                                                    _descriptors);

            // The [0] entry becomes the reference size, and the data reader granularity is set to
            // one cycle's on-file byte size.
            if (_descriptors.Count > 0)
            {
                _laskKnownSizeInfo = _descriptors[0];
                _dataReaderOrWriter.Reader.AllocationGranularity = (int) _laskKnownSizeInfo.RawCycleSizeInfo.TotalSizeInBytesOnFile;
            }
        }

        private void ReadOrInitializePositionSection()
        {
            // Historical positioning works from the data section alone; encoder positioning also
            // takes the allocator and the read-only flag.
            if (_placementType == RawCycleDataPlacementType.Historical)
            {
                _positioning = new HistoricalPositioning(_dataReaderOrWriter);              
            }
            else if (_placementType == RawCycleDataPlacementType.Encoder)
            {
                _positioning = new EncoderPositioning(_dataReaderOrWriter, _streamAllocator, IsReadonly);
            }
            else
            {
                // The constructor's placement type check runs first, so this throw only guards
                // direct misuse.
                throw new Exception($"Unsupported placement type {_placementType}");
            }
        }

        private void ReadOrInitializeDataSection()
        {
            // A new data section requires write mode. Its default header is written at once with
            // StayThereAfterWrite so cycles start after it, and the flag forces the patch to be
            // applied at the first Initialize.
            if (_dataReaderOrWriter.SectionWasCreated)
            {
                RequireOpenForWriting();
                _dataReaderOrWriter.CustomHeader = DataSectionCustomHeader.Default;
                PatchSizeHasChanged = true; //force reset
                WriteDataCustomHeader(WritePositionBehaviorEnum.StayThereAfterWrite);
            }
            else
            {
                // An existing file takes its raw cycle limit from the header's reserved count on
                // axis 0.
                ReadDataCustomHeader();
                PatchSizeHasChanged = false;
                _rawCycleMaxCount = _dataReaderOrWriter.CustomHeader.Axis0ReservedCountInFile;
            }
        }

        private void ReadDataCustomHeader()
        {
            // The header is read from offset 0 of the data section.
            _dataReaderOrWriter.MoveCursorTo(0);
            BinarySerializer.ReadDataCustomHeader(_dataReaderOrWriter.Reader, ref _dataReaderOrWriter.CustomHeader);

            var dataInfoFlags = new Flags<DataSectionCustomHeader.DataInfoEnum>(_dataReaderOrWriter.CustomHeader.DataInfoMask);
            // Files flagged as neither positional nor historical are refused.
            if (!dataInfoFlags.IsSet(DataSectionCustomHeader.DataInfoEnum.PositionalFile) &&
                !dataInfoFlags.IsSet(DataSectionCustomHeader.DataInfoEnum.HistoricalFile)) 
            {
                throw new NotSupportedException("Can not read this stream: This is not a Encoder/Positional file or a Historical file");
            }

            // For non-historical files, the extent of the stored positions is rebuilt and compared
            // with each axis count recorded in the header. For example, positions spanning 10
            // values on axis 0 against a recorded 12 throws.
            if (!dataInfoFlags.IsSet(DataSectionCustomHeader.DataInfoEnum.HistoricalFile))
            {
                foreach (var position in _positioning.GetPositions())
                    _positionExtrema.UpdateExtrema(position);

                if (_dataReaderOrWriter.CustomHeader.Axis0WrittenCountInFile != _positionExtrema.Axis0SizeAsUint32())
                {
                    throw new InvalidProgramException($"Invalid file: {_dataReaderOrWriter.CustomHeader.Axis0WrittenCountInFile} position written in axis 0, but {_positionExtrema.Axis0SizeAsUint32()} position read");
                }

                if (_dataReaderOrWriter.CustomHeader.Axis1WrittenCountInFile != _positionExtrema.Axis1SizeAsUint32())
                {
                    throw new InvalidProgramException($"Invalid file: {_dataReaderOrWriter.CustomHeader.Axis1WrittenCountInFile} position written in axis 1, but {_positionExtrema.Axis1SizeAsUint32()} position read");
                }

                if (_dataReaderOrWriter.CustomHeader.Axis2WrittenCountInFile != _positionExtrema.Axis2SizeAsUint32())
                {
                    throw new InvalidProgramException($"Invalid file: {_dataReaderOrWriter.CustomHeader.Axis2WrittenCountInFile} position written in axis 2, but {_positionExtrema.Axis2SizeAsUint32()} position read");
                }
            }
        }

        private static void ValidateMode(RawCycleStreamMode mode)
        {
            // Only read-only and read-write are accepted; a closed or other mode throws.
            if (mode == RawCycleStreamMode.ReadOnly || mode == RawCycleStreamMode.ReadWrite)
                return;

            throw new Exception($"{mode} is not valid here");
        }

        private static void ValidatePlacementType(RawCycleDataPlacementType type)
        {
            // Only encoder and historical placements are accepted.
            if (type == RawCycleDataPlacementType.Encoder || type == RawCycleDataPlacementType.Historical)
                return;

            throw new Exception($"{type} is not valid here");
        }

        [SuppressMessage("ReSharper", "InvertIf", Justification = "Readability")]
        private bool InitializeIsDone()
        {
            if (PatchSizeHasChanged || DescriptorCountToKeepHasChanged)
                return false;

            if (_rawCycleData == null)
                return false;

            if (_laskKnownSizeInfo == null)
                return false;

            if (_descriptors.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Get expected count of Raw cycle data in given patch size
        /// </summary>
        /// <param name="patchSize"></param>
        /// <param name="laskKnownSizeInfo"></param>
        /// <returns></returns>
        private static long ComputeRawCycleCountInPatch(PositionExtrema patchSize, CachedValues.DataStreamSizeInfo laskKnownSizeInfo)
        {
            switch (patchSize.Dimension)
            {
                case PositionDimension.Undefined:
                    return 0;
                case PositionDimension.OneD:
                    return ComputeRawCycleCountInPatch_1D(patchSize, laskKnownSizeInfo);
                case PositionDimension.TwoD:
                    return ComputeRawCycleCountInPatch_2D(patchSize, laskKnownSizeInfo);
                default:
                    throw new NotSupportedException($"{patchSize.Dimension} not supported yet");
            }
        }

        /// <summary>
        /// In 1D each position holds one cycle, so the size info is not used.
        /// </summary>
        private static long ComputeRawCycleCountInPatch_1D(PositionExtrema patchSize, CachedValues.DataStreamSizeInfo laskKnownSizeInfo)
        {
            return patchSize.PositionsCount();
        }

        /// <summary>
        /// In 2D each scan line needs the index positions divided by the cycle's context count,
        /// rounded up, times the scan positions. For example, scan 100, index 10 and 4 contexts
        /// give 10/4 = 2 remainder 2, so 3 cycles per scan and 300 in total.
        /// </summary>
        private static long ComputeRawCycleCountInPatch_2D(PositionExtrema patchSize, CachedValues.DataStreamSizeInfo laskKnownSizeInfo)
        {
            var scanAxisCount = patchSize.AxisSizeAsUint32(0);
            var indexAxisCount = patchSize.AxisSizeAsUint32(1);
            var contextCount = laskKnownSizeInfo.Descriptor.AscanDescriptors.DiscreteMemoryZones.Count;
            // Rejects an index axis smaller than the context count, so each scan line needs at
            // least one cycle.
            Validate2DCycleAndPatch(scanAxisCount, indexAxisCount, contextCount);

            long remainder;
            var rawCyclesFor1scan = Math.DivRem(indexAxisCount, contextCount, out remainder);
            if (remainder != 0)
                rawCyclesFor1scan++;

            return Convert.ToInt64(rawCyclesFor1scan * scanAxisCount);
        }

        /// <summary>
        /// Throws ArgumentException naming the expected dimension when the patch differs.
        /// </summary>
        private static void RequireDimension(PositionExtrema patchSize, PositionDimension requiredDimension)
        {
            if (patchSize.Dimension != requiredDimension)
            {
                throw new ArgumentException($"This should be {requiredDimension}");
            }
        }

        /// <summary>
        /// The scan axis count is not checked here; only the index axis is compared with the
        /// context count.
        /// </summary>
        private static void Validate2DCycleAndPatch(long scanAxisCount, long indexAxisCount, long contextCount)
        {
            if (indexAxisCount < contextCount)
                {
                    throw new InvalidOperationException($"Invalid patch size Patch Position in index count < Context Count: {indexAxisCount} < {contextCount}");
                }
        }

        private void WriteDataCustomHeader(WritePositionBehaviorEnum behavior)
        {
            // The writer position is saved so ReturnToCurrentPositionAfterWrite can restore it
            // after the header is written at offset 0.
            var backupPosition = _dataReaderOrWriter.Writer.Position;

            // Records how far the data reaches; with nothing written yet this becomes the header's
            // own size, so data is assumed to follow it directly.
            _dataReaderOrWriter.CustomHeader.PositionInBytes = _dataReaderOrWriter.MaxPositionReached;
            if (_dataReaderOrWriter.CustomHeader.PositionInBytes == 0L)
                _dataReaderOrWriter.CustomHeader.PositionInBytes = DataSectionCustomHeader.StaticSizeOf; //assume data starts just after DataCustomHeader

            _dataReaderOrWriter.CustomHeader.DataInfoMask = DataSectionCustomHeaderFlags();
            // Total, head, tail and next index come from the positioning object's wrap-around
            // tracking.
            _dataReaderOrWriter.CustomHeader.TotalCount = _positioning.TotalcountForWrapAroundFile();
            _dataReaderOrWriter.CustomHeader.DataSavedMask = BinarySerializer.DataToSave;
            // Reserved counts come from the applied patch, or from the written extent when no
            // positioning object exists; written counts always come from the extent.
            var patchSize = _positioning?.GetPatchSize() ?? _positionExtrema;
            _dataReaderOrWriter.CustomHeader.Axis0ReservedCountInFile = patchSize.Axis0SizeAsUint32();
            _dataReaderOrWriter.CustomHeader.Axis1ReservedCountInFile = patchSize.Axis1SizeAsUint32();
            _dataReaderOrWriter.CustomHeader.Axis2ReservedCountInFile = patchSize.Axis2SizeAsUint32();
            _dataReaderOrWriter.CustomHeader.Axis0WrittenCountInFile = _positionExtrema.Axis0SizeAsUint32();
            _dataReaderOrWriter.CustomHeader.Axis1WrittenCountInFile = _positionExtrema.Axis1SizeAsUint32();
            _dataReaderOrWriter.CustomHeader.Axis2WrittenCountInFile = _positionExtrema.Axis2SizeAsUint32();
            // The wrap-around indices are stored as 32-bit unsigned values.
            _dataReaderOrWriter.CustomHeader.HeadIndex = (uint)_positioning.HeadPositionForWrapAroundFile();
            _dataReaderOrWriter.CustomHeader.TailIndex = (uint)_positioning.TailPositionForWrapAroundFile();
            _dataReaderOrWriter.CustomHeader.NextPositionIndex = (uint)_positioning.TailEmplacementForWrapAroundFile();

            _dataReaderOrWriter.MoveCursorTo(0);
            BinarySerializer.WriteDataCustomHeader(_dataReaderOrWriter.Writer, ref _dataReaderOrWriter.CustomHeader);

            // StayThereAfterWrite instead extends the max position to the end of the header, which
            // is what Clear and new sections need.
            if (behavior == WritePositionBehaviorEnum.ReturnToCurrentPositionAfterWrite)
                _dataReaderOrWriter.MoveCursorTo(backupPosition);
            else
                _dataReaderOrWriter.UpdateMaxPosition();

            // The log string is built only when information logging is enabled.
            if (_logger?.IsInformationEnabled == true)
                _logger.LogInformation($"{PositionSectionCustomHeader.DataInfoEnum.PositionalFile}: " +
                                       $"Writing {RawCycleCurrentCountInFile} Raw Cycle Data; " +
                                       $"Axis0 Written Count: {_dataReaderOrWriter.CustomHeader.Axis0WrittenCountInFile}; " +
                                       $"Axis1 Written Count: {_dataReaderOrWriter.CustomHeader.Axis1WrittenCountInFile}; " +
                                       $"Axis2 Written Count: {_dataReaderOrWriter.CustomHeader.Axis2WrittenCountInFile}"
                    );
        }

        private void WriteDescriptors()
        {
            // The whole descriptor section is rewritten from offset 0 on every save.
            _descriptorReaderOrWriter.Clear(ClearPositionBehaviorEnum.StayAtPositionZero);

            // More descriptors than the keep limit cannot be saved.
            if (_descriptors.Count > _descriptorCountToKeep)
            {
                throw new Exception(
                    $"Not enough space to save All Descriptors in file (max {_descriptorCountToKeep}, current {_descriptors.Count})");
            }

            // Max position is updated so the section records how far the descriptors reach.
            BinarySerializer.SerializeDescriptors(_descriptorReaderOrWriter.Writer, _descriptors.Values);
            _descriptorReaderOrWriter.UpdateMaxPosition();

            if (_logger?.IsInformationEnabled == true)
            {
                var valuesStr = "";
                // Lists each data type flagged in DataToSave, each followed by a comma, for the
                // log.
                foreach (var value in EnumerationExtensions.GetValues<BinarySerializer.DataTypeToSave>())
                {
                    if (BinarySerializer.DataToSave.IsSet(value))
                        valuesStr += $"{value}, ";
                }

                _logger.LogInformation(
                    $"{PositionSectionCustomHeader.DataInfoEnum.PositionalFile}: Writing {_descriptors.Count} Descriptors; " +
                    $"Saved data: {valuesStr}; ");
            }
        }

        private void WritePositions()
        {
            // The positioning object writes its own section.
            _positioning.WritePositions();
        }

        /// <summary>
        /// Check if given cycle is compatible (like same size, so fit in same zones/sample size)
        /// </summary>
        /// <param name="otherSizeInfo"></param>
        /// <returns></returns>
        private bool CycleIsCompatible(CachedValues.DataStreamSizeInfo otherSizeInfo)
        {
            // Compares only the total on-file byte size; two cycles with different layouts but
            // equal totals count as compatible.
            if (_laskKnownSizeInfo == null)
                return false;

            if (otherSizeInfo.RawCycleTotalSizeInBytesOnFile != _laskKnownSizeInfo.RawCycleTotalSizeInBytesOnFile)
                return false;

            return true;
        }

        /// <summary>
        /// Sets raw cycle byte size constraint
        /// </summary>
        /// <param name="sizeInfo"></param>
        private void UpdateMaximumCapacity(CachedValues.DataStreamSizeInfo sizeInfo)
        {
            // The new size becomes the reference. The writer is flushed before its granularity
            // changes to one cycle's on-file size.
            _laskKnownSizeInfo = sizeInfo;
            _dataReaderOrWriter.Writer.Flush();
            _dataReaderOrWriter.Writer.AllocationGranularity = (int)_laskKnownSizeInfo.RawCycleSizeInfo.TotalSizeInBytesOnFile;

            // Both limits come from section capacity divided by per-item size; if less than one
            // descriptor or one cycle fits, an ArgumentException is thrown.
            _descriptorMaxCount = BinarySerializer.DescriptorQuantity(_descriptorReaderOrWriter.Header.SectionCapacity, sizeInfo);
            if (_descriptorMaxCount < 1)
                Exceptions.ThrowNotEnoughSpaceAllocated("Descriptor");

            _rawCycleMaxCount = BinarySerializer.RawCycleQuantity(_dataReaderOrWriter.Header.SectionCapacity, sizeInfo.RawCycleSizeInfo);
            if (_rawCycleMaxCount < 1)
                Exceptions.ThrowNotEnoughSpaceAllocated("RawCycleData");
        }

        private void UpdateDescriptorCountToKeep()
        {
            // Examples with 8 slots: a request of 0 gives 8, a request of 3 gives 3, and a request
            // of 20 is clamped to 8.
            if (_descriptorCountRequested == 0)
            {
                _descriptorCountToKeep = _descriptorMaxCount;
            }
            else
            {
                _descriptorCountToKeep = _descriptorCountRequested;
            }

            if (_descriptorCountToKeep > _descriptorMaxCount)
            {
                _descriptorCountToKeep = _descriptorMaxCount;
            }

            DescriptorCountToKeepHasChanged = false;
            Volatile.Write(ref _isDirty, true);
        }

        private void UpdatePatchSize()
        {
            // A patch needing more cycles than the section holds, or at most one cycle, triggers
            // capacity change notifications; the patch is still applied, and
            // RequireSectionCapacityIsLargeEnough throws later if it does not fit.
            var rawCyclesPerPatch = ComputeRawCycleCountInPatch(_patchDimensionRequested, _laskKnownSizeInfo);
            if (rawCyclesPerPatch > _rawCycleMaxCount || rawCyclesPerPatch <= 1)
            {
                RequestCapacityChange();
            }

            _positioning.SetPatchSize(_patchDimensionRequested);
            PatchSizeHasChanged = false;
            Volatile.Write(ref _isDirty, true);
        }

        private void RequestCapacityChange()
        {
            // The cycle's context count is passed as descriptors per patch when asking the
            // positioning object for a suggested capacity.
            var descriptorsPerPatch = _laskKnownSizeInfo.Descriptor.AscanDescriptors.DiscreteMemoryZones.Count;
            _positioning.GetSuggestedSize(_patchDimensionRequested,
                descriptorsPerPatch,
                _rawCycleMaxCount,
                out var recommendedCapacity,
                out var recommendedMaximumCapacity);

            // The allocator field is read once into a local before the optional callback is
            // invoked.
            var streamAllocatorCopy = _streamAllocator;
            streamAllocatorCopy?.CapacityChangedCallback?.Capacitychanged(recommendedCapacity, recommendedMaximumCapacity);

            // The static file-level handler also receives the current capacity and maximum
            // alongside the recommendation.
            RawCycleFile.OdatFile.InvokeCapacityChangeHandler(DataCapacity, DataMaximumCapacity,
                recommendedCapacity, recommendedMaximumCapacity);
        }

        private void RequireSectionCapacityIsLargeEnough()
        {
            // Non-positive values mean DescriptorCapacity or PatchSize was never applied;
            // over-limit values mean the sections are too small.
            if (_descriptorCountToKeep <= 0)
                throw new InvalidOperationException(
                    $"Request to save {_descriptorCountToKeep} descriptor.  DestinationStream.DescriptorCapacity not set? ");

            var rawCyclesPerPatch = RequestedCapacity;
            if (rawCyclesPerPatch <= 0)
                throw new InvalidOperationException(
                    $"Request to save {rawCyclesPerPatch} RawCycle.  DestinationStream.PatchSize not set? ");

            if (_descriptorCountToKeep > _descriptorMaxCount)
                throw new InvalidOperationException(
                    $"Request to save {_descriptorCountToKeep} descriptor, but only {_descriptorMaxCount} could be saved in ExtensibleFile's Descriptor section");

            if (rawCyclesPerPatch > _rawCycleMaxCount)
                throw new InvalidOperationException(
                    $"Request to save {rawCyclesPerPatch} RawCycle, but only {_rawCycleMaxCount} could be saved in ExtensibleFile's Data section");

        }

        private PositionStatus WriteAt(Position position, IRawCycleData rawCycleData, bool writeOnlyRawCscan)
        {
            // Initialization runs lazily on the first write and again after a pending change or
            // Clear; the checks below then apply to the initialized state.
            if (InitializeIsDone() == false)
            {
                Initialize(rawCycleData);
            }

            RequireNotNull(rawCycleData);
            RequireOpenForWriting();
            RequireValidPosition(position);
            _validator?.Validate(rawCycleData);

            var prevPositionInBytes = 0L;
            // Returns New for an added position or Existing for a stored one, with its byte
            // offset; Invalid returns without writing.
            var status = _positioning.TryGetOrAddPositon(position, _laskKnownSizeInfo, out prevPositionInBytes);
            if (status == PositionStatus.Invalid)
                return status;


            CachedValues.DataStreamSizeInfo descriptor = null;
            // An unseen stopping id is added as a new descriptor, or mapped to the [0] entry when
            // the slots are full.
            if (_descriptors.TryGetValue(rawCycleData.Descriptor.ConfigId.StoppingAcquisition, out descriptor) == false)
                descriptor = AddDescriptor(rawCycleData);

            // The new reference is counted before the old one is released. When a cycle overwrites
            // one with the same stopping id, the count goes from 1 to 2 and back to 1, so the
            // entry is not removed.
            ++descriptor.UseCount;

            _dataReaderOrWriter.MoveCursorTo(prevPositionInBytes);
            // When overwriting, the old inter-cycle header is read at the offset to release its
            // descriptor, and the cursor is moved back so the new cycle lands in the same slot.
            if (status == PositionStatus.Existing)
            {
                var oldCustomHeader = default(InterDataCustomHeader);
                _dataReaderOrWriter.Writer.Read<InterDataCustomHeader>(ref oldCustomHeader);
                DecrementDescriptorUseCount(oldCustomHeader.StoppingId);
                _dataReaderOrWriter.MoveCursorTo(prevPositionInBytes);
            }

            //write cycle.  position is positioned where data should be written
            var customHeader = InterDataCustomHeader.Default;
            if (writeOnlyRawCscan)
                BinarySerializer.SerializeOnlyRawCscan(_dataReaderOrWriter.Writer, rawCycleData, descriptor.RawCycleSizeInfo, ref customHeader);
            else
                BinarySerializer.SerializeRawCycleData(_dataReaderOrWriter.Writer, rawCycleData, descriptor.RawCycleSizeInfo, ref customHeader);
            // Counted for both new and overwritten positions; the max position grows past the
            // bytes just written.
            _dataReaderOrWriter.WrittenCount++;
            _dataReaderOrWriter.UpdateMaxPosition();

            // Only new positions can widen the written extent.
            if (status == PositionStatus.New)
            {
                _positionExtrema.UpdateExtrema(position);
            }

            Volatile.Write(ref _isDirty, true);

            return status;
        }

        private CachedValues.DataStreamSizeInfo AddDescriptor(IRawCycleData cycle)
        {
            // Preconditions: capacities computed, a keep limit set, a patch applied, and the same
            // total on-file size as the reference; otherwise InvalidOperationException.
            var cycleSizeInfo = new CachedValues.DataStreamSizeInfo(cycle);

            if (_descriptorMaxCount == 0 || _rawCycleMaxCount == 0)
                throw new InvalidOperationException("Initialize must be called first");

            if (_descriptorCountToKeep == 0 || _positioning.IsInitialized() == false)
                throw new InvalidOperationException("Initialize must be called first");

            if (cycleSizeInfo.RawCycleTotalSizeInBytesOnFile !=
                _laskKnownSizeInfo.RawCycleTotalSizeInBytesOnFile)
            {
                throw new InvalidOperationException(
                    "New Raw Cycle to be saved do not have the same size as the current Raw Cycles saved.  Process.Initialize() should have been called.");
            }

            // The new descriptor is stored only while slots remain and is counted in the
            // descriptor section's written count.
            if (_descriptors.Count < _descriptorMaxCount)
            {
                // ReSharper disable once PossibleNullReferenceException
                _descriptors.Add(cycle.Descriptor.ConfigId.StoppingAcquisition, cycleSizeInfo);
                _descriptorReaderOrWriter.WrittenCount++;
                return cycleSizeInfo;
            }

            // When full, the cycle is tagged with the [0] entry, whose use count the caller then
            // increments.
            return _descriptors[0];
        }

        /// <summary>
        /// Remove descriptor in list or decrement use count (careful: do not call it on first descriptor because it will always save some data)
        /// </summary>
        /// <param name="stoppingId">Stopping id that match key of _descriptors</param>
        private void DecrementDescriptorUseCount(uint stoppingId)
        {
            CachedValues.DataStreamSizeInfo prevDescriptor = null;
            // At zero uses the descriptor is removed, so the next save no longer writes it; an
            // unknown id throws.
            if (_descriptors.TryGetValue(stoppingId, out prevDescriptor))
            {
                --prevDescriptor.UseCount;
                if (prevDescriptor.UseCount == 0)
                {
                    _descriptors.Remove(stoppingId);
                }

            }
            else
            {
                throw new InvalidOperationException($"Could not found descriptor with Stopping ID {stoppingId} in list");
            }
        }

        private Flags<DataSectionCustomHeader.DataInfoEnum> DataSectionCustomHeaderFlags()
        {
            // Without a positioning object the data is flagged as historical with axis 0 present;
            // otherwise the positioning object supplies the flags.
            if (_positioning == null)
            {
                return new Flags<DataSectionCustomHeader.DataInfoEnum>(0)
                       .Set(DataSectionCustomHeader.DataInfoEnum.HistoricalFile)
                       .Set(DataSectionCustomHeader.DataInfoEnum.Axis0Present);
            }

            return _positioning.DataSectionCustomHeaderFlags();
        }
        #endregion
        #endregion
    }
}
