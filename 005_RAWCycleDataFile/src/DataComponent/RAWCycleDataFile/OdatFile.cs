using Minoza.DataAbstraction.RAWCycleDataFile;
using Minoza.DataAbstraction.RAWCycleDataFile.Format.V1;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.DataLayerToolbox.RawCycleData;
using Minoza.Foundation.ExtensibleFile;
using Minoza.Foundation.ExtensibleFile.Headers;
using System;
using System.Collections.Generic;
using System.IO;
using Version = Minoza.Foundation.ExtensibleFile.Version;
using RawCycleStream = Minoza.DataComponent.RawCycleStream;

namespace Minoza.DataAbstraction.RawCycleFile
{
    /// <summary>
    /// Owns its ExtensibleFile only when built with the parameterless constructor. Instances built
    /// from another OdatFile leave closing and disposing the file to the owner.
    /// </summary>
    public sealed class OdatFile : IRawCycleFile
    {
        /// <summary>
        /// Space reserved for every section other than the data section: 1048576 * 23 = 24,117,248
        /// bytes (23 MiB). RawCycleCountForTotalFileSizeInBytes subtracts it before sizing the data
        /// section.
        /// </summary>
        public const long SizeInBytesForOtherSections = 1048576L * 23;

        public event CapacityChangeHandler CapacityChangeOccured
        {
            add   { _onCapacityChanged += value; }
            remove{ _onCapacityChanged -= value; }
        }
        /// <summary>
        /// The handler field is static, so a subscription made through any instance receives
        /// notifications raised for every instance. A subscriber must also be removed explicitly,
        /// or it stays referenced for the life of the process.
        /// </summary>
        internal static void InvokeCapacityChangeHandler(long streamActualCapacity, long streamMaximumCapacity, IPosition suggestedMin, IPosition suggestedMax)
        {
            _onCapacityChanged?.Invoke(streamActualCapacity, streamMaximumCapacity, suggestedMin, suggestedMax);
        }

        public FileMode FileMode
        {
            get => _fileMode;
        }
        public RawCycleStreamMode StreamMode
        {
            get => GetStreamMode(); 
        }
        public RawCycleDataPlacementType DataPlacement
        {
            get => GetPlacementType(); 
        }
        public string Name
        {
            get => _file?.Path ?? "";
        }
        public long DataSectionRequestedSizeInBytes
        {
            get => _streamAllocator.DataSection.RequestedSizeInBytes;
            set
            {
                RequireClosed();
                _streamAllocator.DataSection.RequestedSizeInBytes = value;
            }
        }

        public ISectionAllocator SectionAllocator => _streamAllocator.SectionAllocator;

        public bool IsOpen
        {
            // Depends only on whether the underlying file is open, not on whether the data section
            // has been created.
            get => StreamMode == RawCycleStreamMode.WriteOnly ||
                   StreamMode == RawCycleStreamMode.ReadOnly;
        }

        // Constructors and factories
        // -----------------------------

        public OdatFile()
        {
            _file = new ExtensibleFile(ExtensibleFile.ExtensibleFileType.ExtensibleFile, ChecksumType.Raw32, false);
            _ownsExtensibleFile = true;
            _isInitializedForWriting = false;
            _streamAllocator = new StreamAllocator();
            _streamAllocator.SectionAllocator = new Details.SectionAllocator(_file);
            _placementTypeForCreatedFile = null;
        }

        /// <summary>
        /// Shares the other instance's file without owning it: closing, discarding or disposing
        /// this instance never closes that file. The source must already be open, or RequireOpened
        /// throws.
        /// </summary>
        public OdatFile(OdatFile osetOdatFile, RawCycleStreamMode mode)
        {
            _file = osetOdatFile._file;
            _ownsExtensibleFile = false;
            _isInitializedForWriting = false;
            _streamAllocator = new StreamAllocator();
            _streamAllocator.SectionAllocator = new Details.SectionAllocator(_file);
            _streamAllocator.OpenMode = mode;
            _placementTypeForCreatedFile = null;

            RequireOpened();
            CreateDataSectionIfNeeded(); // Must be done before save and close.
        }

        // IRawCycleFile
        // --------------

        #region IRawCycleFile

        /// <summary>
        /// Create empty odat file for writing to it.
        /// </summary>
        /// <param name="fullFilePathName">Full path to the file.</param>
        /// <param name="fileMode">Create or overwrite</param>
        /// <param name="placementType">Historical or Realtime or ScanningIndexed.</param>
        public void Create(string fullFilePathName, FileMode fileMode, RawCycleDataPlacementType placementType)
        {
            _deleteFileOnClose = false;
            _fileMode = fileMode;
            // Create always opens for writing. Until the data section exists, the placement given
            // here is what GetPlacementType reports.
            _file.Open(fullFilePathName, fileMode, -1, allowWrite: true);          
            _streamAllocator.OpenMode = RawCycleStreamMode.WriteOnly;
            _placementTypeForCreatedFile = placementType;
            _isInitializedForWriting = false;
        }

        /// <summary>
        /// Opens a file in the given stream mode.
        /// </summary>
        /// <param name="fullFilePathName">Full path to the file.</param>
        /// <param name="deleteFileOnClose">If Open fails, the file will be deleted. If Close is called, the file will be deleted.</param>
        public void Open(string fullFilePathName, RawCycleStreamMode mode, FileMode fileMode, bool deleteFileOnClose, FileShare fileShare = FileShare.None)
        {
            _deleteFileOnClose = deleteFileOnClose;
            _fileMode = fileMode;

            // Only ReadOnly and WriteOnly are accepted. Any other mode throws before the file is
            // opened, but the delete flag and file mode above are already stored.
            if (mode == RawCycleStreamMode.ReadOnly)
            {
                _file.Open(fullFilePathName, fileMode, -1, allowWrite: false, deleteFileOnClose, fileShare);
            }
            else if (mode == RawCycleStreamMode.WriteOnly)
            {
                _file.Open(fullFilePathName, fileMode, -1, allowWrite: true, deleteFileOnClose, fileShare);
            }
            else
            {
                throw new Exception($"Invalid mode {mode}");
            }

            _streamAllocator.OpenMode = mode;
            _placementTypeForCreatedFile = null;
            _isInitializedForWriting = false;
        }

        /// <summary>
        /// Saves the changes (if any) and closes the file for reading or writing.
        /// </summary>
        public void SaveAndClose()
        {
            // Save requires an open, writable file, so this throws on a file opened read-only.
            Save(); // need to close writers first
            if(_ownsExtensibleFile)
            {
                _file?.Close(); // no need to close sections.
            }
        }

        /// <summary>
        /// Save the file changes without closing for reading or writing.
        /// </summary>
        public void Save()
        {
            RequireOpened();
            RequireWritable();
            // Besides flushing the data section's writers before the file is saved, this forgets
            // the placement type given to Create. Later accesses recreate the data section with
            // the placement worked out from the sections present in the file.
            CloseAndResetMembers(); // Close the stream reader/writer
            _file?.Save();          // Save the file to disk
        }

        /// <summary>
        /// Discard pending writings, if any. This does not close the file.
        /// </summary>
        public void Clear()
        {
            // Keeps the data section open; only pending data and the writing-initialized flag are
            // reset, so the next write initializes again.
            _dataSection?.Clear();
            _isInitializedForWriting = false;
        }

        /// <summary>
        /// Discard the changes (if any) and closes the file for reading or writing.
        /// </summary>
        public void DiscardAndClose()
        {
            CloseAndResetMembers();
            // A non-owning instance only drops its data section; the shared file stays open for
            // its owner.
            if(_ownsExtensibleFile)
            {
                // Stream are open readonly or they have been saved to disk with a Save() call.
                _file?.DiscardPendingChangesAndClose(); // no need to close sections.
            }
        }

        public void Dispose()
        {
            // Does not save; only the data section is closed, and the file is disposed only when
            // this instance owns it.
            CloseAndResetMembers();
            if(_ownsExtensibleFile)
            {
                _file?.Dispose();
            }
        }

        public bool HasPreviewSection()
        {
            RequireOpened();
            return _file.SectionExists(DataFileDefinition.PreviewSection.Guid);
        }

        public bool HasBusinessSetupSection()
        {
            RequireOpened();
            return _file.SectionExists(DataFileDefinition.BusinessSection.Guid);
        }

        public bool HasModelSetupSection()
        {
            RequireOpened();
            return _file.SectionExists(DataFileDefinition.ModelSection.Guid);
        }

        public bool HasDescriptorSection()
        {
            RequireOpened();
            return _file.SectionExists(DataFileDefinition.DescriptorSection.Guid);
        }

        public bool HasDataSection()
        {
            RequireOpened();
            return _file.SectionExists(DataFileDefinition.DataSection.Guid);
        }

        public bool HasPositionSection()
        {
            RequireOpened();
            return _file.SectionExists(DataFileDefinition.PositionSection.Guid);
        }

        public byte[] ReadPreview(ref Version version)
        {
            RequireOpened();
            return ReadAllBytes(DataFileDefinition.PreviewSection.Guid, ref version);
        }

        public void WritePreview(byte[] buffer, Version version)
        {
            RequireOpened();
            RequireWritable();
            CreateSectionIfNeeded(DataFileDefinition.PreviewSection.Guid,
                                  DataFileDefinition.PreviewSection.Version,
                                  1024*1024, // 1 MB
                                  buffer.Length);
            WriteAllBytes(DataFileDefinition.PreviewSection.Guid, buffer);
        }

        public byte[] ReadBusinessSetup(ref Version version)
        {
            RequireOpened();
            return ReadAllBytes(DataFileDefinition.BusinessSection.Guid, ref version);
        }

        public void WriteBusinessSetup(byte[] buffer, Version version)
        {
            RequireOpened();
            RequireWritable();
            CreateSectionIfNeeded(DataFileDefinition.BusinessSection.Guid,
                                  version,
                                  1024*1024, // 1 MB
                                  buffer.Length);

            WriteAllBytes(DataFileDefinition.BusinessSection.Guid, buffer);
        }

        public byte[] ReadModelSetup(ref Version version)
        {
            RequireOpened();
            return ReadAllBytes(DataFileDefinition.ModelSection.Guid, ref version);
        }

        public void WriteModelSetup(byte[] buffer, Version version)
        {
            RequireOpened();
            RequireWritable();
            CreateSectionIfNeeded(DataFileDefinition.ModelSection.Guid,
                                  version,
                                  1024*1024, // 1 MB
                                  buffer.Length);


            WriteAllBytes(DataFileDefinition.ModelSection.Guid, buffer);
        }

        public Position GetPositionMin()
        {
            RequireOpened();
            CreateDataSectionIfNeeded();
            return _dataSection.GetFirstPosition();
        }

        public Position GetPositionMax()
        {
            RequireOpened();
            CreateDataSectionIfNeeded();
            return _dataSection.GetLastPosition();
        }

        public IReadOnlyList<Position> GetAllPositions()
        {
            RequireOpened();
            CreateDataSectionIfNeeded();
            return _dataSection.GetPositions();
        }

        public PositionStatus ReadAt(Position position,
                                     out IRawCycleData rawCycleData)
        {
            RequireOpened();
            CreateDataSectionIfNeeded();
            var status = _dataSection.ReadAt(position, out RawCycleDataImpl data);
            rawCycleData = data;
            return status; 
        }

        /// <summary>
        /// This is the first (and must) call after openning data stream for writing.
        /// </summary>
        /// <param name="rawCycleData"></param>
        /// <param name="scanOffsetPerBeam"></param>
        public void Initialize(IRawCycleData rawCycleData, IEnumerable<int> scanOffsetPerBeam = null)
        {
            RequireOpened();
            RequireWritable();
            CreateDataSectionIfNeeded();
            // Forces the data section to be re-initialized with this data even if an earlier write
            // already initialized it.
            _isInitializedForWriting = false; // Clear or reset anything from a previous instance.
            InitializeForWritingIfNeeded(rawCycleData); // this make sure stream quantity is pre-known.
        }

        /// <summary>
        /// Writes after the last entry written in the file.
        /// </summary>
        /// <param name="rawCycleData"></param>
        /// <returns></returns>
        public bool WriteNext(IRawCycleData rawCycleData)
        {
            RequireOpened();
            RequireWritable();
            // Appending is only allowed for historical placement; the other placements must use
            // WriteAt.
            RequirePlacementTypeIsHistorical();

            CreateDataSectionIfNeeded();
            InitializeForWritingIfNeeded(rawCycleData); // this make sure stream quantity is pre-known.
            var status = _dataSection.Write(rawCycleData);
            return status; // The other write overloads can throw.
        }

        /// <summary>
        /// Writes the raw data at the given location.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rawCycleData"></param>
        /// <returns></returns>
        public PositionStatus WriteAt(Position position, IRawCycleData rawCycleData)
        {
            RequireOpened();
            RequireWritable();

            CreateDataSectionIfNeeded();
            InitializeForWritingIfNeeded(rawCycleData); // this make sure stream quantity is pre-known.
            return _dataSection.WriteAt(position, rawCycleData);
        }

        /// <summary>
        /// Writes the Cscan counts ranges only.
        /// </summary>
        /// <param name="position"></param>
        /// <param name="rawCycleData"></param>
        /// <returns></returns>
        public PositionStatus OverwriteRawCscanAt(Position position, IRawCycleData rawCycleData)
        {
            RequireOpened();
            RequireWritable();

            CreateDataSectionIfNeeded();
            // Does not initialize for writing, so a C-scan-only overwrite does not trigger the
            // extra save a full initialization would cause.
            return _dataSection.WriteRawCscanAt(position, rawCycleData); // this is NOT supposed to pre-initialize on data (forced unecessary save to take place).
        }
     
        public void SetPatchSize(RawCycleStream.Size capacity)
        {
            RequireOpened();
            RequireWritable();
            // Cleared so that the next write re-initializes the data section with the new patch
            // size.
            _isInitializedForWriting = false;
            CreateDataSectionIfNeeded();
            switch (capacity.Dimension)
            {
                case PositionDimension.OneD:
                    // A capacity of n is stored as the inclusive range 0..n-1. GetPatchSize adds
                    // the 1 back, so a 2D capacity of 100 x 20 is stored as (0,0)-(99,19) and read
                    // back as 100 x 20.
                    _dataSection.PatchSize =
                        new PositionExtrema(new Position(0),
                                            new Position(capacity[0] -1));
                    break;
                case PositionDimension.TwoD:
                    _dataSection.PatchSize =
                        new PositionExtrema(new Position(0,0),
                                            new Position(capacity[0] - 1,
                                                         capacity[1] - 1) );       
                    break;
                default:
                    throw new NotSupportedException($"Invalid or unsupported dimension {capacity.Dimension}");
            }
        }

        public RawCycleStream.Size GetPatchSize()
        {
            RequireOpened();
            CreateDataSectionIfNeeded();

            var patchSize = _dataSection.PatchSize;
            var p1 = patchSize.MinPosition();
            var p2 = patchSize.MaxPosition();
            if (!patchSize.IsInitialized())
            {
                return RawCycleStream.Size.Invalid;
            }

            // Inclusive extrema, so (0,0)-(99,19) gives width 99 - 0 + 1 = 100.
            var width = p2.Index[0] - p1.Index[0] + 1;
            switch (p1.Dimension)
            {
                case PositionDimension.OneD:
                    return new RawCycleStream.Size(width);

                case PositionDimension.TwoD:
                    var height = p2.Index[1] - p1.Index[1] + 1;
                    return new RawCycleStream.Size(width, height);
                default:
                    throw new NotSupportedException($"Invalid or unsupported dimension {p1.Dimension}");
            }
        }

        public IReadOnlyList<IRawCycleDescriptor> GetDescriptors()
        {
            RequireOpened();
            CreateDataSectionIfNeeded();
            return _dataSection.GetDescriptors();
        }

        public uint ComputeChecksumOnData()
        {
            RequireOpened();
            CreateDataSectionIfNeeded();
            uint? crc = _dataSection?.DataSectionReader?.ComputeCrcOnData();
            // Returns 0 when the data section has no reader. A real CRC of 0 cannot be told apart
            // from that case.
            return crc ?? 0;
        }

        // Recommended method because this doesn't reduce scanning resolution (unchanged Scan
        // command toggling between essential and non-essential and writting non-essential would
        // result in a reduced resolution.
        public void ClearAndResizeDataSection(long dataSectionNewSizeInBytes)
        {
            // Save parameters so we can re-create with the same settings
            var path = Name;
            // Path, mode and placement must be captured before closing. After DiscardAndClose the
            // data section and the created placement type are reset, so DataPlacement would read
            // as Invalid.
            FileMode mode = FileMode;
            var openMode = StreamMode;
            var placementType = DataPlacement;

            
            Clear(); // Then clear the acquisition data.
            DiscardAndClose(); // Close the file and discard any pending writing (which was clear above).
            // The requested size can only be set while the file is closed, so this must come after
            // DiscardAndClose. On an instance sharing another instance's file, the file stays open
            // and this setter throws.
            DataSectionRequestedSizeInBytes = dataSectionNewSizeInBytes;
            Create(path, mode, placementType); // Re-create the file and empty data section with new Scan and Index counts (and ydecimation etc.) 
        }

        public static long DataSectionSizeInBytesFor(long rawCycleQuantity, List<Group> groups)
        {
            // A throwaway raw cycle is built from a cloned descriptor only to obtain per-cycle
            // size information for the size calculation.
            IRawCycleDescriptor reference = new RawCycleDataBuilder(groups).GetDescriptor();
            var descritorClone = RawCycleDescriptorImpl.Factory.CloneFrom(reference);
            var rawcycleReferenceTempForSizeCalculation = new RawCycleDataImpl(descritorClone);
            var refSizeInfo = new CachedValues.DataStreamSizeInfo(rawcycleReferenceTempForSizeCalculation);
            return BinarySerializer.RawCycleSpaceNeeded(rawCycleQuantity, refSizeInfo.RawCycleSizeInfo);
        }

        public static long RawCycleCountForTotalFileSizeInBytes(long fileSizeInBytes, List<Group> groups)
        {
            if (fileSizeInBytes < SizeInBytesForOtherSections)
            {
                return 0;
            }
            var remaining = fileSizeInBytes - SizeInBytesForOtherSections;
            // A file needs at least 24,117,248 + 512,000 = 24,629,248 bytes before any raw cycle
            // count above 0 is returned. Anything smaller yields 0 rather than a negative or tiny
            // capacity.
            if(remaining < 500*1024) // Changing this can have backward compatibility repercussions.
            {
                // not enough space for DataSection capacity(countOfRawCycles) with at least 0
                return 0;
            }
            IRawCycleDescriptor reference = new RawCycleDataBuilder(groups).GetDescriptor();
            var descritorClone = RawCycleDescriptorImpl.Factory.CloneFrom(reference);
            var rawcycleReferenceTempForSizeCalculation = new RawCycleDataImpl(descritorClone);
            var refSizeInfo = new CachedValues.DataStreamSizeInfo(rawcycleReferenceTempForSizeCalculation);
            return BinarySerializer.RawCycleQuantity(remaining, refSizeInfo.RawCycleSizeInfo);
        }

        /// <summary>
        /// Once the data section exists, its placement type takes precedence over the one given to
        /// Create. With neither, the result is Invalid.
        /// </summary>
        internal RawCycleDataPlacementType GetPlacementType()
        {
            if (_dataSection != null)
            {
                return _dataSection.PlacementType;
            }
            return _placementTypeForCreatedFile ?? RawCycleDataPlacementType.Invalid;
        }

        internal IStreamPositionsAccessor GetStreamPositionsAccessor()
        {
            return _dataSection;
        }

        #endregion

        // Implementation
        // ----------------
        #region Implementation


        private ExtensibleFile _file;
        private StreamReaderWriter _dataSection;
        private StreamAllocator _streamAllocator;
        private bool _ownsExtensibleFile;
        private bool _isInitializedForWriting; // reset also in clear().
        private RawCycleDataPlacementType? _placementTypeForCreatedFile;
        private static CapacityChangeHandler _onCapacityChanged;
        private bool _deleteFileOnClose;
        private FileMode _fileMode;

        /// <summary>
        /// No save with this call.
        /// </summary>
        private void CloseAndResetMembers()
        {
            _dataSection?.Close();
            _dataSection = null;
            _placementTypeForCreatedFile = null;
            _isInitializedForWriting = false; // Clear or reset anything from a previous instance.
        }

        /// <summary>
        /// Created lazily on first use. Its placement type is fixed at that moment, so it is only
        /// re-evaluated after CloseAndResetMembers clears it.
        /// </summary>
        private void CreateDataSectionIfNeeded()
        {
            if(_dataSection != null) 
                return;
            var placementType = FindOutPlacementTypeToUseForStreamReaderWriter();
            _dataSection = new StreamReaderWriter(_streamAllocator, 
                                                  placementType);
        }
        private void InitializeForWritingIfNeeded(IRawCycleData rawCycleData)
        {
            // Only the first write after an open, Initialize, Clear or patch size change
            // initializes the data section. Later writes are not checked against that first
            // layout.
            if(!_isInitializedForWriting)
            {
                _dataSection.Initialize(rawCycleData);
                _isInitializedForWriting = true;
            }
        }

        private RawCycleStreamMode GetStreamMode()
        {
            // A null file counts as Closed. An open file is WriteOnly when writable, otherwise
            // ReadOnly.
            if (_file?.IsClosed ?? true)
            {
                return RawCycleStreamMode.Closed;
            }
            if(_file.IsWritable)
            {
                return RawCycleStreamMode.WriteOnly;
            }
            return RawCycleStreamMode.ReadOnly;
        }

        /// <summary>
        /// The order of checks matters. A type given to Create wins even before any data section
        /// exists, and a position section is what distinguishes ScanningIndexed from Historical.
        /// </summary>
        private RawCycleDataPlacementType FindOutPlacementTypeToUseForStreamReaderWriter()
        {
            RequireOpened();

            // When created, the placement type is the one given to Create.
            if (_placementTypeForCreatedFile != null)
            {
                return _placementTypeForCreatedFile.Value;
            }

            // DataSection must exist, else the placement type is invalid.
            if (!HasDataSection()) 
            {
                return RawCycleDataPlacementType.Invalid;
            }

            // Opened for read, the placement type is defined either in the extensible file
            // has a separated PositionSection, or assumed old historical (not updated yet).
            if (HasPositionSection()) 
            {
                return RawCycleDataPlacementType.ScanningIndexed;
            }

            // old, not updated yet. Since option1d was not yet used (Realtime)
            // that kind of data was always old historical.
            return RawCycleDataPlacementType.Historical; 
        }

        private void RequireOpened()
        {
            if (_file?.IsClosed ?? true)
            {
                throw new Exception("File is closed and was expected to be opened.");
            }
        }

        private void RequireClosed()
        {
            if (_file?.IsOpened ?? true)
            {
                throw new Exception("File is openned and was expected to be closed.");
            }
        }

        private void RequireWritable()
        {
            if(StreamMode != RawCycleStreamMode.WriteOnly)
            {
                throw new Exception("File is not writable.");
            }
        }
        private void RequirePlacementTypeIsHistorical()
        {
            if (GetPlacementType() != RawCycleDataPlacementType.Historical)
            {
                throw new Exception("Placement type is not historical.");
            }
        }

        /// <summary>
        /// A missing section returns null and leaves version unchanged. An existing but empty
        /// section returns an empty array and still updates version.
        /// </summary>
        private byte[] ReadAllBytes(Guid sectionGuid, ref Version version)
        {
            var sectionHeader = _file.GetSectionHeader(sectionGuid);
            if (sectionHeader is null)
            {
                return null;
            }
            version = sectionHeader.Version;
            if (sectionHeader.DataSize == 0)
            {
                return new byte[0];
            }
            using (ISectionReader reader = _file.GetSectionReader(sectionGuid, 0, clearCacheIfLast: true))
            {
                return reader.ReadAllBytes();
            }
        }

        private void WriteAllBytes(Guid sectionGuid, byte[] data)
        {
            // The writer starts with at least 65,535 bytes whatever the data length.
            int initialSize = Math.Max(65535, data.Length);
            using (ISectionWriter writer =
                        _file.GetSectionWriter(sectionGuid, initialSize, clearCacheWhenDisposed: true))
            {
                // An empty buffer empties the section, so a later read returns an empty array
                // rather than null.
                if (data.Length == 0)
                {
                    writer.Clear();
                    return; // Nothing to write.
                }
                // writes to section file.
                writer.Write(data, 0, data.Length);
            }
        }

        /// <summary>
        /// The minimum size only applies to a new section: a 300-byte buffer gets 1,048,576 bytes.
        /// An existing section is replaced at exactly the buffer length, shrinking if needed, so a
        /// 300-byte rewrite leaves a 300-byte section.
        /// </summary>
        private void CreateSectionIfNeeded(Guid sectionGuid, Version version, long requested, long minimumSize)
        {
            requested = Math.Max(requested, minimumSize);
            if (_file.SectionExists(sectionGuid))
            {
                _file.ReplaceSection(sectionGuid, minimumSize, version, ExtensibleFile.ResizeOption.AllowShrink);
                return;
            }
            _file.AddSection(sectionGuid, version, requested);
        }
        #endregion
    }
}
