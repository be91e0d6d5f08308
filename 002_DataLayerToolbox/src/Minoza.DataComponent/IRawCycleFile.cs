using System;
using System.Collections.Generic;
using System.IO;
using Minoza.DataComponent.RawData;
using Minoza.Foundation.ExtensibleFile;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A RAW cycle file (.odat or HDF5): cycles written and read at positions of a patch.
    /// </summary>
    public interface IRawCycleFile : IDisposable
    {
        /// <summary>Raised when the file can't hold the patch asked for.</summary>
        event CapacityChangeHandler CapacityChangeOccured;

        /// <summary>How the file was opened.</summary>
        FileMode FileMode { get; }

        /// <summary>How the file's stream is open.</summary>
        RawCycleStreamMode StreamMode { get; }

        /// <summary>Path of the file.</summary>
        string Name { get; }

        /// <summary>The sections of the file.</summary>
        ISectionAllocator SectionAllocator { get; }

        /// <summary>Size asked for the data section.</summary>
        long DataSectionRequestedSizeInBytes { get; set; }

        /// <summary>True while open.</summary>
        bool IsOpen { get; }

        /// <summary>Creates the file for writing.</summary>
        void Create(string fullFilePathName, FileMode fileMode, RawCycleDataPlacementType placementType);

        /// <summary>Opens the file.</summary>
        void Open(string fullFilePathName, RawCycleStreamMode mode, FileMode fileMode, bool deleteFileOnClose, FileShare fileShare = FileShare.None);

        /// <summary>Saves what was written.</summary>
        void Save();

        /// <summary>Discards the cycles written.</summary>
        void Clear();

        /// <summary>Discards the cycles and sizes the data section anew.</summary>
        void ClearAndResizeDataSection(long dataSectionNewSizeInBytes);

        /// <summary>Closes the file without saving.</summary>
        void DiscardAndClose();

        /// <summary>True when the file holds a preview.</summary>
        bool HasPreviewSection();

        /// <summary>True when the file holds a business setup.</summary>
        bool HasBusinessSetupSection();

        /// <summary>True when the file holds a model setup.</summary>
        bool HasModelSetupSection();

        /// <summary>True when the file holds cycle descriptors.</summary>
        bool HasDescriptorSection();

        /// <summary>True when the file holds cycles.</summary>
        bool HasDataSection();

        /// <summary>Sets the patch the cycles are written in.</summary>
        void SetPatchSize(RawCycleStream.Size capacity);

        /// <summary>The patch the cycles are written in.</summary>
        RawCycleStream.Size GetPatchSize();

        /// <summary>Prepares the file for cycles laid out as <paramref name="rawCycleData"/>.</summary>
        void Initialize(IRawCycleData rawCycleData, IEnumerable<int> scanOffsets = null);

        /// <summary>Writes a cycle after the last one.</summary>
        bool WriteNext(IRawCycleData rawCycleData);

        /// <summary>Writes a cycle at a position.</summary>
        PositionStatus WriteAt(Position position, IRawCycleData rawCycleData);

        /// <summary>Writes the gate measurements of a cycle at a position.</summary>
        PositionStatus OverwriteRawCscanAt(Position position, IRawCycleData rawCycleData);

        /// <summary>Reads the cycle at a position.</summary>
        PositionStatus ReadAt(Position position, out IRawCycleData rawCycleData);

        /// <summary>The first position written.</summary>
        Position GetPositionMin();

        /// <summary>The last position written.</summary>
        Position GetPositionMax();

        /// <summary>Every position written.</summary>
        IReadOnlyList<Position> GetAllPositions();

        /// <summary>The descriptors of the cycles.</summary>
        IReadOnlyList<IRawCycleDescriptor> GetDescriptors();
    }
}
