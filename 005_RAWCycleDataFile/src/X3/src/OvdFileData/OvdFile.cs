/*
 * Reads and writes raw cycle data (A-scans, A-scan metadata and C-scans) through a native HDF5
 * handle kept in _h5FilePtr. Create or Open sets the handle and the open flags, and SetPatchSize
 * fixes the grid plus the tracker that WriteNext draws positions from. Initialize chooses whether
 * each write stores the whole cycle at one cell or spreads its discrete zones over scan offsets.
 * WriteAt and WriteNext dispatch through that choice after checking the file is initialized and
 * open for writing, and drop cells that fall outside the scan axis. ReadAt fills one cached cycle
 * built from the file's descriptors, and Close releases the handle, clears the flags and the
 * cache, and forces reinitialization.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseUtil.Net.MemoryZone;
using Minoza.DataAbstraction.RAWCycleDataFile.Format.V1;
using Minoza.DataAbstraction.RawCycleFile.Hdf5;
using Minoza.DataComponent;
using Minoza.DataComponent.RawCycleStream;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.Foundation.ExtensibleFile;
using RawCycleStream = Minoza.DataComponent.RawCycleStream;
using Version = Minoza.Foundation.ExtensibleFile.Version;

namespace Minoza.DataAbstraction.RawCycleFile
{
    /// <summary>
    /// Definition of the RawCycleFile interface for ODT and HD5 file format
    /// </summary>
    public sealed partial class OvdFile : IRawCycleFile
    {
        
        #region Fields
        
        /// <summary>
        /// Set by Create; Open clears it, so a file opened through Open fails
        /// RequireOpenForWriting.
        /// </summary>
        private bool _isOpenForWriting;
        private bool _isOpenForReading;
        private bool _isInitialized;
        /// <summary>
        /// Static, so handlers added through CapacityChangeOccured on any instance land in one list
        /// shared by all instances.
        /// </summary>
        private static CapacityChangeHandler _onCapacityChanged;
        /// <summary>
        /// Read cache built lazily by ReadAt and reused; every ReadAt returns this same object, so
        /// data from an earlier read is overwritten by the next one.
        /// </summary>
        private RawCycleDataImpl _rawCycleData;
        private RawCycleStream.Size _patchSize;
        /// <summary>
        /// Built in SetPatchSize; WriteNext needs SetPatchSize to have run first or this is null.
        /// </summary>
        private NextPositionTracker _nextPositionTracker;
        /// <summary>
        /// Kept from Initialize and walked in order by WriteDecomposedCycleAtPositions, where the
        /// offset at index k pairs with discrete zone k.
        /// </summary>
        private IEnumerable<int> _scanOffsets;
        private IntPtr _h5FilePtr;
        /// <summary>
        /// Chosen in Initialize: WriteDecomposedCycleAtPositions when any offset is non-zero,
        /// otherwise WriteWholeCycleAtPosition.
        /// </summary>
        private Action<Position, IRawCycleData> _writeCycleAtPosition;

        #endregion
        
        #region IRawCycleFile implementation
        
        /// <summary>
        /// Fixed, whatever placement type is passed to Create.
        /// </summary>
        public RawCycleDataPlacementType DataPlacement => RawCycleDataPlacementType.Continuous;

        /// <inheritdoc cref="IRawCycleFile.FileMode" />
        public System.IO.FileMode FileMode { get; private set; }
        /// <inheritdoc cref="IRawCycleFile.StreamMode" />
        public RawCycleStreamMode StreamMode { get; private set; }

        /// <inheritdoc cref="IRawCycleFile.Name" />
        public string Name { get; private set; }

        /// <inheritdoc cref="IRawCycleFile.SectionAllocator" />
        public ISectionAllocator SectionAllocator => throw new NotImplementedException();

        /// <inheritdoc cref="IRawCycleFile.DataSectionRequestedSizeInBytes" />
        public long DataSectionRequestedSizeInBytes
        {
            get;
            set;
        }

        /// <inheritdoc cref="IRawCycleFile.IsOpen" />
        public bool IsOpen => _isOpenForReading || _isOpenForWriting;

        /// <inheritdoc cref="IRawCycleFile.CapacityChangeOccured" />
        public event CapacityChangeHandler CapacityChangeOccured
        {
            // Writes to the static field, so the subscription outlives this instance and is seen
            // by every other OvdFile.
            add => _onCapacityChanged += value;
            remove => _onCapacityChanged -= value;
        }
        
        /// <summary>
        /// Factory method to create a instance of the mapped X3 file
        /// </summary>
        public OvdFile()
        {
            // Stays Unitialized until Create or Open sets a real mode; Close then sets Closed.
            StreamMode = RawCycleStreamMode.Unitialized;
        }


        /// <inheritdoc cref="IRawCycleFile.Clear" />
        public void Clear()
        {
            // Not documented in the IRawCycleFile interface
        }

        /// <inheritdoc cref="IRawCycleFile.ClearAndResizeDataSection" />
        public void ClearAndResizeDataSection(long dataSectionNewSizeInBytes)
        {
            // Not documented in the IRawCycleFile interface
        }

        /// <inheritdoc cref="IRawCycleFile.Create" />
        public void Create(string fullFilePathName, System.IO.FileMode fileMode, RawCycleDataPlacementType placementType)
        {
            Name = fullFilePathName;
            FileMode = fileMode;
            StreamMode = RawCycleStreamMode.ReadWrite;

            // The native create is told to overwrite only when the mode is FileMode.Create; any
            // other mode passes false.
            _h5FilePtr = Hdf5Ultrasound.Create(fullFilePathName, fileMode == System.IO.FileMode.Create);
            // Create does not set _isInitialized, so the first write still runs initialization
            // before RequireOpenForWriting passes.
            _isOpenForWriting = true;
        }

        /// <inheritdoc cref="IRawCycleFile.DiscardAndClose" />
        public void DiscardAndClose()
        {
            Close();
        }
        
        
        public void Dispose()
        {
            // Saves through the handle before Close releases and zeroes it; the reverse order
            // would save through a zeroed handle.
            Save();
            Close();
        }
        
        /// <inheritdoc cref="IRawCycleFile.GetAllPositions" />
        public IReadOnlyList<Position> GetAllPositions()
        {
            var size = GetPatchSize();
            // One-dimensional sizes give one position per scan cell; otherwise positions run
            // scan-major, e.g. size (2,3) gives (0,0),(0,1),(0,2),(1,0),(1,1),(1,2).
            return size.Dimension == PositionDimension.OneD
                ? CreatePositionsOneLineScan((int) size[0])
                : CreatePositionsRaster((int) size[0], (int) size[1]);
        }

        /// <inheritdoc cref="IRawCycleFile.GetDescriptors" />
        public IReadOnlyList<IRawCycleDescriptor> GetDescriptors()
        {
            var descriptor = new RawCycleDescriptorImpl();
            var ascanDescriptorCount = Hdf5Ultrasound.GetAscanDescriptorCount(_h5FilePtr);
            var cscanDescriptorCount = Hdf5Ultrasound.GetCscanDescriptorCount(_h5FilePtr);
            // Each allocator is resized to the descriptor count read from the file, then one
            // single-item zone is taken per descriptor.
            var descriptorMemoryAllocator = new DescriptorMemoryAllocator();
            descriptorMemoryAllocator.AScan16DescriptorAllocator.Resize((int) ascanDescriptorCount);
            for (var i = 0; i < (int) ascanDescriptorCount; ++i)
            {
                var ascansZone = descriptorMemoryAllocator.AScan16DescriptorAllocator.Allocate(1);
                descriptor.AscanDescriptors.Add(ascansZone);
            }

            descriptor.AscanDescriptors.UpdateAdjacentsMemoryZones();

            descriptorMemoryAllocator.CScanDescriptorAllocator.Resize((int) cscanDescriptorCount);
            for (var i = 0; i < (int) cscanDescriptorCount; ++i)
            {
                var cscanZone = descriptorMemoryAllocator.CScanDescriptorAllocator.Allocate(1);
                descriptor.CscanDescriptors.Add(cscanZone);
            }

            descriptor.CscanDescriptors.UpdateAdjacentsMemoryZones();

            unsafe
            {
                // Only the first adjacent zone of each list is pinned and handed to the native
                // reader, which fills all A-scan and C-scan descriptors through those two
                // pointers.
                fixed (AscanDescriptor* ascanDesc = descriptor.AscanDescriptors.AdjacentsMemoryZones[0].Memory)
                fixed (CscanDescriptor* cscanDesc =
                    descriptor.CscanDescriptors.AdjacentsMemoryZones[0].Memory)
                {
                    Hdf5Ultrasound.ReadDescriptors(_h5FilePtr, ascanDesc, cscanDesc);
                }
            }

            // The whole file is described by one descriptor, so the list always has a single
            // entry.
            var ret = new List<IRawCycleDescriptor>
            {
                descriptor
            };
            return ret;
        }

        /// <inheritdoc cref="IRawCycleFile.GetPatchSize" />
        public RawCycleStream.Size GetPatchSize()
        {
            return _patchSize;
        }

        /// <inheritdoc cref="IRawCycleFile.GetPositionMax" />
        public Position GetPositionMax()
        {
            RequireOpened();
            // Scan-major order puts the last cell last, e.g. (1,2) for size (2,3); with a
            // zero-cell patch Last throws InvalidOperationException.
            return GetAllPositions().Last();
        }

        /// <inheritdoc cref="IRawCycleFile.GetPositionMin" />
        public Position GetPositionMin()
        {
            RequireOpened();
            // With a zero-cell patch First throws InvalidOperationException.
            return GetAllPositions().First();
        }

        /// <inheritdoc cref="IRawCycleFile.HasBusinessSetupSection" />
        public bool HasBusinessSetupSection()
        {
            // not saved in this version
            return true;
        }

        /// <inheritdoc cref="IRawCycleFile.HasDataSection" />
        public bool HasDataSection()
        {
            return true;
        }

        /// <inheritdoc cref="IRawCycleFile.HasDescriptorSection" />
        public bool HasDescriptorSection()
        {
            return true;
        }

        /// <inheritdoc cref="IRawCycleFile.HasModelSetupSection" />
        public bool HasModelSetupSection()
        {
            return true;
        }

        /// <inheritdoc cref="IRawCycleFile.HasPreviewSection" />
        public bool HasPreviewSection()
        {
            return true;
        }

        /// <summary>
        /// Allows the user to decompose the rawCycleData into sparse positions with specific calculations
        /// </summary>
        /// <param name="rawCycleData">The rawCycleData base to create capacity of the file</param>
        /// <param name="scanOffsets">For each offset rawCycleData x total Scan offsets, will decompose scan in sparse positions to store the rawCycleData</param>
        public void Initialize(IRawCycleData rawCycleData, IEnumerable<int> scanOffsets = null)
        {
            _scanOffsets = scanOffsets;

            if (NeedToDecomposeCycle())
            {
                _writeCycleAtPosition = WriteDecomposedCycleAtPositions;
            }
            else
            {
                _writeCycleAtPosition = WriteWholeCycleAtPosition;
            }
            Initialize(rawCycleData);
        }

        private bool NeedToDecomposeCycle()
        {
            // Null, empty or all-zero offsets keep whole-cycle writing: {0,0} gives false, {0,1}
            // gives true.
            if (_scanOffsets == null || !_scanOffsets.Any())
            {
                return false;
            }

            foreach (var scanOffset in _scanOffsets)
            {
                if (scanOffset != 0)
                {
                    return true;
                }
            }
            return false;
        }

        private void InitializeForWritingIfNeeded(IRawCycleData rawCycleData)
        {
            // A no-op once initialized; Close clears the flag, so the first write after a reopen
            // initializes again.
            if (_isInitialized)
            {
                return;
            }

            Initialize(rawCycleData);
        }

        private void RequireOpened()
        {
            if (!IsOpen)
            {
                throw new Exception("File is closed and was expected to be opened.");
            }
        }

        /// <inheritdoc cref="IRawCycleFile.Open" />
        public void Open(string fullFilePathName, RawCycleStreamMode mode, System.IO.FileMode fileMode, bool deleteFileOnClose, FileShare fileShare = FileShare.None)
        {
            Name = fullFilePathName;
            FileMode = fileMode;
            // FileMode.Open maps to ReadOnly and any other mode to ReadWrite, yet only the reading
            // flag is set, so writes after Open are refused.
            StreamMode = fileMode == System.IO.FileMode.Open ? RawCycleStreamMode.ReadOnly : RawCycleStreamMode.ReadWrite;
            _h5FilePtr = Hdf5Ultrasound.Open(fullFilePathName, true);
            _isOpenForReading = true;
            _isOpenForWriting = false;
        }

        /// <inheritdoc cref="IRawCycleFile.OverwriteRawCscanAt" />
        public PositionStatus OverwriteRawCscanAt(Position position, IRawCycleData rawCycleData)
        {
            return PositionStatus.Success;
        }

        /// <inheritdoc cref="IRawCycleFile.ReadAt" />
        public PositionStatus ReadAt(Position position, out IRawCycleData rawCycleData)
        {
            // The cache is sized from the file's single descriptor on first read and kept until
            // Close sets it back to null.
            if (_rawCycleData == null)
            {
                // initialize this rawCycleData cache like it is done in the odt file
                _rawCycleData = new RawCycleDataImpl();
                var descriptor = GetDescriptors()[0];
                _rawCycleData.PreAllocateMemory(descriptor);
                _rawCycleData.Descriptor = descriptor;
            }
            rawCycleData = _rawCycleData;
            
            long offset = 0;
            // For raster positions the second index selects the index-axis cell; one-dimensional
            // positions read cell 0 of that axis.
            if (position.Dimension == PositionDimension.TwoD)
            {
                // for raster scan positions contains indexes for decomposed and whole cycles, this removes the decomposed cycle index
                offset = position.Index[1];
            }
            // Metadata and C-scans are read only after every A-scan zone succeeded; a failed
            // A-scan read reports the cell as empty and leaves the cache partly filled.
            if (ReadAScans(position.Index[0], offset, rawCycleData))
            {
                ReadAscanMetadata(position.Index[0], offset, rawCycleData);
                ReadCScans(position.Index[0], offset, rawCycleData);
                return PositionStatus.Success;
            }
            return PositionStatus.EmptyCell;
        }

        private unsafe bool ReadAscanMetadata(long scanCell, long indexCell, IRawCycleData rawCycleData)
        {
            for (var zoneId = 0; zoneId < rawCycleData.AscanData.AdjacentsMemoryZones.Count; ++zoneId)
            {
                var memory = rawCycleData.AscanData.AdjacentsMemoryZones[zoneId].Memory;
                // Pinning the first element pins the whole array for the native call; an empty
                // zone makes memory[0] throw IndexOutOfRangeException.
                fixed (RawAScan* ascanMetadataBluffer = &memory[0])
                {
                    // Stops at the first zone the native reader rejects; later zones are not read.
                    if (!Hdf5Ultrasound.ReadAScanMetadataAt(_h5FilePtr, scanCell, indexCell, 
                        ascanMetadataBluffer, memory.Length))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public static int TotalPointCapacity(IReadOnlyList<IMemoryZone<AscanDescriptor>> discreteZones)
        {
            // Takes only the first descriptor of each zone, e.g. zones holding capacities 100 and
            // 250 sum to 350; each value is cast to int.
            var total = 0;
            for (var i = 0; i < discreteZones.Count; ++i)
            {
                total += (int) discreteZones[i][0].SampleCapacity;
            }
            return total;
        }

        /// <inheritdoc cref="IRawCycleFile.Save" />
        public void Save()
        {
            Hdf5Ultrasound.Save(_h5FilePtr);
        }

        /// <inheritdoc cref="IRawCycleFile.SetPatchSize" />
        public void SetPatchSize(RawCycleStream.Size capacity)
        {
            // Stored before the dimension check, so an unsupported dimension throws after
            // _patchSize has changed but before the tracker and native patch are set.
            _patchSize = capacity;
            // One-dimensional patches pass 1 as the index-axis size to the native layer;
            // two-dimensional ones pass their second dimension.
            long fuzzyDimSize = 1; // not used in OVD, need to be the same as OdatFile minimal
            switch (capacity.Dimension)
            {
                case PositionDimension.OneD:
                    _nextPositionTracker = new EncoderPositionTracker(capacity.TotalCount());
                    break;
                case PositionDimension.TwoD:
                    fuzzyDimSize = _patchSize[1];
                    _nextPositionTracker = new EncoderPositionTracker(capacity.TotalCount());
                    break;
                default:
                    throw new NotSupportedException($"Invalid or unsupported dimension {capacity.Dimension}");
            }

            // The tracker's capacity is the total cell count of the patch, which
            // GetPositionWithWrapAround compares against the scan index.
            _nextPositionTracker.SetCapacity(capacity.TotalCount());
            Hdf5Ultrasound.SetPatchSize(_h5FilePtr, _patchSize[0], fuzzyDimSize);
        }


        /// <inheritdoc cref="IRawCycleFile.WriteAt" />
        public PositionStatus WriteAt(Position position, IRawCycleData rawCycleData)
        {
            // Initialization has to run before the open check because RequireOpenForWriting also
            // requires _isInitialized.
            InitializeForWritingIfNeeded(rawCycleData);
            RequireOpenForWriting();

            _writeCycleAtPosition(position, rawCycleData);
            // Success is returned even when the target cell lay outside the patch and nothing was
            // written.
            return PositionStatus.Success;
        }

        private void WriteWholeCycleAtPosition(Position position, IRawCycleData rawCycleData)
        {
            // Only the scan axis is bounds-checked here: with a patch of 100 scan cells, indexes
            // 100 and -1 are dropped silently.
            var maxPosition = _patchSize[0];

            long offset = 0;
            if (position.Dimension == PositionDimension.TwoD)
            {
                // for raster scan positions contains indexes for decomposed and whole cycles, this removes the decomposed cycle index
                offset = position.Index[1];
            }

            if (position.Index[0] >= maxPosition || position.Index[0] < 0)
            {
                // file is fixed size, nothing can be written, discard data
                return;
            }

            // write ASCAN, AscanMetadatas and CScans  at given position if bounds allow
            WriteAScans(position.Index[0], offset, rawCycleData);
            // A-scans, metadata and C-scans go to the same scan and index cell, one adjacent zone
            // after another.
            WriteAScanMetadata(position.Index[0], offset, rawCycleData);
            WriteCScans(position.Index[0], offset, rawCycleData);
        }

        private unsafe void WriteAScanMetadata(long scanCell, long indexCell, IRawCycleData rawCycleData)
        {
            for (var zoneId = 0; zoneId < rawCycleData.AscanData.AdjacentsMemoryZones.Count; ++zoneId)
            {
                var memory = rawCycleData.AscanData.AdjacentsMemoryZones[zoneId].Memory;
                fixed (RawAScan* ascanMetadataBluffer = &memory[0])
                {
                    Hdf5Ultrasound.WriteAScanMetadataAt(_h5FilePtr, scanCell, indexCell, ascanMetadataBluffer, memory.Length);
                }
            }
        }

        private void WriteDecomposedCycleAtPositions(Position position, IRawCycleData rawCycleData)
        {
            var maxPosition = _patchSize[0];

            long offset = 0;
            if (position.Dimension == PositionDimension.TwoD)
            {
                // for raster scan positions contains indexes for decomposed and whole cycles, this removes the decomposed cycle index
                offset = position.Index[1];
            }

            // The counter advances for skipped offsets too, so zone k always pairs with offset k;
            // e.g. offsets {0,1,2} at index 98 with 100 scan cells write zone 0 to cell 98, zone 1
            // to cell 99, and drop zone 2.
            var cnt = 0;
            foreach (var scanOffset in _scanOffsets)
            {
                if (position.Index[0] + scanOffset >= maxPosition ||                        
                    position.Index[0] + scanOffset < 0)
                {
                    // file is fixed size, nothing can be written, discard data
                    cnt++;
                    continue;
                }

                // write ASCAN, AscanMetadatas and CScans  at given position if bounds allow
                WriteSingleAScans(position.Index[0] + scanOffset, offset, rawCycleData, cnt);
                WriteSingleAScanMetadatas(position.Index[0] + scanOffset, offset, rawCycleData, cnt);
                WriteSingleCScans(position.Index[0] + scanOffset, offset, rawCycleData, cnt);

                cnt++;
            }            
        }

        private unsafe void WriteSingleAScanMetadatas(long scanCell, long indexCell,
            IRawCycleData rawCycleData, int cnt)
        {
            // Writes the single discrete zone selected by cnt instead of every adjacent zone.
            var memory = rawCycleData.AscanData.DiscreteMemoryZones[cnt].Memory;
            fixed (RawAScan* ascanMetadataBluffer = &memory[0])
            {
                Hdf5Ultrasound.WriteAScanMetadataAt(_h5FilePtr, scanCell, indexCell, ascanMetadataBluffer, memory.Length);
            }
        }

        /// <inheritdoc cref="IRawCycleFile.WriteNext" />
        public bool WriteNext(IRawCycleData rawCycleData)
        {
            // Initialization comes before the position is taken; WriteAt's own call then finds the
            // file already initialized.
            InitializeForWritingIfNeeded(rawCycleData);
            return WriteAt(GetPositionWithWrapAround(), rawCycleData) == PositionStatus.Success;
        }

        public void SaveAndClose()
        {
            Save();
            Close();
        }

        public void WritePreview(byte[] buffer, Version version)
        {
            // not implemented in this version
        }

        public byte[] ReadPreview(ref Version version)
        {
            // not implemented in this version
            return null;
        }

        public void WriteBusinessSetup(byte[] buffer, Version version)
        {
            // not implemented in this version
        }

        public byte[] ReadBusinessSetup(ref Version version)
        {
            // not implemented in this version
            return null;
        }

        public void WriteModelSetup(byte[] buffer, Version version)
        {
            // not implemented in this version
        }

        public byte[] ReadModelSetup(ref Version version)
        {
            // not implemented in this version
            return null;
        }
        public uint ComputeChecksumOnData()
        {
            // not implemented in this version
            return 0;
        }

        #endregion

        #region Private / protected methods

        private void Close()
        {
            // The native close gets the current handle whatever the open state, after which the
            // handle is zeroed.
            StreamMode = RawCycleStreamMode.Closed;
            Hdf5Ultrasound.Close(_h5FilePtr);
            _h5FilePtr = new IntPtr();
            
            // force reinitialization when processing prior to next writeAt
            _isInitialized = false;
            
            // close the file
            _isOpenForWriting = false;
            _isOpenForReading = false;
            _rawCycleData = null;
        }

        private IReadOnlyList<Position> CreatePositionsRaster(int scanAxisCellCount, int indexAxisCellCount)
        {
            // The capacity is the product of both cell counts in int.
            var ret = new List<Position>(scanAxisCellCount * indexAxisCellCount);
            for (var scanIndex = 0; scanIndex < scanAxisCellCount; scanIndex++)
            {
                for (var indexIndex = 0; indexIndex < indexAxisCellCount; indexIndex++)
                {
                    ret.Add(new Position(scanIndex, indexIndex));
                }
            }

            return ret;
        }

        private IReadOnlyList<Position> CreatePositionsOneLineScan(int scanAxisCellCount)
        {
            var ret = new List<Position>(scanAxisCellCount);
            for (var scanIndex = 0; scanIndex < scanAxisCellCount; scanIndex++)
            {
                ret.Add(new Position(scanIndex));
            }

            return ret;
        }

        private void InitializeCacheRawCycleData(IRawCycleData rawCycleData)
        {
            _rawCycleData = new RawCycleDataImpl();
            _rawCycleData.PreAllocateMemory(rawCycleData.Descriptor);
        }

        private Position GetPositionWithWrapAround()
        {
            var position = _nextPositionTracker.NextPositionToWrite();
            // Once the tracker runs past its capacity it is reset, so writing restarts at the
            // first position and overwrites earlier cells.
            if (position.Index[0] >= _nextPositionTracker.Capacity)
            {
                _nextPositionTracker.ResetPosition();
                position = _nextPositionTracker.NextPositionToWrite();
            }
            return position;
        }

        private unsafe void WriteAScans(long scanCell, long indexCell, IRawCycleData rawCycleData)
        {
            // Each adjacent zone is written in its own native call with its own element count.
            for (var zoneId = 0; zoneId < rawCycleData.AscanAmplitude16.AdjacentsMemoryZones.Count; ++zoneId)
            {
                var memory = rawCycleData.AscanAmplitude16.AdjacentsMemoryZones[zoneId].Memory;
                // need access to pointer of zone
                fixed(short* ascanBuffer = &memory[0])
                {
                    Hdf5Ultrasound.WriteAScanAt(_h5FilePtr, scanCell, indexCell, ascanBuffer, memory.Length);
                }
            }
        }

        private unsafe void WriteCScans(long scanCell, long indexCell, IRawCycleData rawCycleData)
        {
            for (var zoneId = 0; zoneId < rawCycleData.CscanData.AdjacentsMemoryZones.Count; ++zoneId)
            {
                var memory = rawCycleData.CscanData.AdjacentsMemoryZones[zoneId].Memory;
                fixed (RawCScan* cscanBuffer = &memory[0])
                {
                    Hdf5Ultrasound.WriteCScanAt(_h5FilePtr, scanCell, indexCell, cscanBuffer, memory.Length);
                }
            }
        }

        private unsafe void WriteSingleCScans(long scanCell, long indexCell, IRawCycleData rawCycleData, int contextId)
        {
            // contextId selects one discrete zone, matching the offset that produced scanCell.
            var memory = rawCycleData.CscanData.DiscreteMemoryZones[contextId].Memory;
            fixed (RawCScan* cscanBuffer = &memory[0])
            {
                Hdf5Ultrasound.WriteCScanAt(_h5FilePtr, scanCell, indexCell, cscanBuffer, memory.Length);
            }
        }

        private unsafe void WriteSingleAScans(long scanCell, long indexCell, IRawCycleData rawCycleData, int contextId)
        {
            var memory = rawCycleData.AscanAmplitude16.DiscreteMemoryZones[contextId].Memory;
            // need access to pointer of zone
            fixed (short* ascanBuffer = &memory[0])
            {
                Hdf5Ultrasound.WriteAScanAt(_h5FilePtr, scanCell, indexCell, ascanBuffer, memory.Length);
            }
        }

        private unsafe bool ReadAScans(long scanCell, long indexCell, IRawCycleData rawCycleData)
        {
            // Returns false at the first zone the native reader rejects, which ReadAt reports as
            // an empty cell.
            for (var zoneId = 0; zoneId < rawCycleData.AscanAmplitude16.AdjacentsMemoryZones.Count; ++zoneId)
            {
                var memory = rawCycleData.AscanAmplitude16.AdjacentsMemoryZones[zoneId].Memory;
                // need access to pointer of zone
                fixed (short* ascanBuffer = &memory[0])
                {
                    if (!Hdf5Ultrasound.ReadAScanAt(_h5FilePtr, scanCell, indexCell, ascanBuffer, memory.Length))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        private unsafe bool ReadCScans(long scanCell, long indexCell, IRawCycleData rawCycleData)
        {
            for (var zoneId = 0; zoneId < rawCycleData.CscanData.AdjacentsMemoryZones.Count; ++zoneId)
            {
                var memory = rawCycleData.CscanData.AdjacentsMemoryZones[zoneId].Memory;
                fixed (RawCScan* cscanBuffer = &memory[0])
                {
                    if (!Hdf5Ultrasound.ReadCScanAt(_h5FilePtr, scanCell, indexCell, cscanBuffer, memory.Length))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        
        private void RequireOpenForWriting()
        {
            // Both conditions are needed: initialization is set outside this class's shown
            // members, and writing is set only by Create.
            if (!(_isInitialized && _isOpenForWriting))
            {
                throw new InvalidOperationException("File must be opened for writing and initialized before any write.");
            }
        }
        
        #endregion

        [Flags]
        private enum FileAccessFlag : uint
        {
            /// <summary>
            /// None, ReadWrite, Truncate, CreateNew and Create each use a distinct bit, so they can
            /// be combined with |.
            /// </summary>
            None      = 0,    // No wish to read or write, but query last modified for instance
            ReadWrite = 0x01, // Indicates that we would like to read from and write to the file.
            Truncate  = 0x02, // Existing file will completely be erased (overwritten in principe, but have the
                              // effect of erasing all datas.
            CreateNew = 0x04,
            Create    = 0x10, // Explicitly indicates that a new file is to be created. IF and only if the file
                              // does not already exist. Otherwise nothing happens.
        }
    }

}
