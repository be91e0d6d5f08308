using System;
using System.Collections.Generic;
using Minoza.DataComponent;
using Minoza.DiagnosticFoundation;
using Minoza.DataAbstraction.RAWCycleDataFile.Extension;
using Position = Minoza.DataComponent.Position;
using PositionDimension = Minoza.DataComponent.PositionDimension;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// This base class maps record positions in one section to byte offsets, and it is the base for
    /// the historical layout.
    /// </summary>
    internal abstract class StreamPositioning : IDisposable
    {
        protected readonly ILogger _logger;
        /// <summary>
        /// This is index 0 and is shared by all calls on an instance.
        /// </summary>
        protected readonly Position DefaultPosition = new Position(0);

        public abstract RawCycleDataPlacementType PlacementType { get; }

        protected StreamPositioning()
        {
            // The logger is captured once at construction from the diagnostic singleton.
            _logger = DiagnosticSingleton.Instance.Logger;
        }

        public abstract bool IsReadOnly();
        public abstract PositionDimension Dimension { get; }

        /// <summary>
        /// In HistoricalPositioning, Clear keeps the capacity and resets the counts and head.
        /// </summary>
        public abstract void Clear();
        public abstract Position GetFirstPosition();
        public abstract Position GetLastPosition();
        public abstract Position GetCurrentPosition();
        public abstract long CurrentPositionIndex();
        public abstract IReadOnlyList<Position> GetPositions();
        public abstract ICollection<Position> GetAllPositionsInNaturalOrder();
        public abstract void WritePositions();

        public abstract Flags<DataSectionCustomHeader.DataInfoEnum> DataSectionCustomHeaderFlags();

        public abstract PositionExtrema GetPatchSize();
        public abstract void SetPatchSize(PositionExtrema newPatchSize);

        // The hosting File (usually V1.RawCycleListRW or V1.HistoricalRW) has a particular notion of patch.
        // It must implement this method
        public abstract bool PatchContainsPosition(Position position);
        public abstract bool IsInitialized();

        /// <summary>
        /// The count is in positions, while SectionCapacity is in bytes. MoveCursorTo compares byte
        /// offsets against the latter.
        /// </summary>
        public abstract long PositionCurrentCountInFile();
        public abstract long SectionCapacity();
        /// <summary>
        /// For a read-only historical file this is the written count rather than the reserved
        /// capacity.
        /// </summary>
        public abstract long PositionCapacity();
        /// <summary>
        /// The historical implementation ignores the requested size and context count and bases the
        /// result only on rawCycleMaxCount.
        /// </summary>
        public abstract void GetSuggestedSize(PositionExtrema requestedSize, long contextCount, long rawCycleMaxCount, out Position suggestedMin, out Position suggestedMax);

        /// <summary>
        /// Determine if position is out of the current patch.
        /// </summary>
        public abstract bool PositionIsOutOfPatch(Position position);

        /// <summary>
        /// Determine if position is specified
        /// </summary>
        public abstract PositionStatus GetPositionStatus(Position position, out long positionInBytes);

        /// <summary>
        /// If the position does not exists, it will be created as a side effect
        /// If the position exists, it will be obtained.
        /// </summary>
        /// <param name="position">The position to manage</param> 
        /// <param name="laskKnownSizeInfo">As positions have a uniform size, no need to ask RawCycleIO, we keep the size it the sizeof Position</param>
        /// <param name="positionInBytes">Start position for the RawCycleData on file</param>
        /// <returns>Position status</returns>
        public abstract PositionStatus TryGetOrAddPositon(Position position, CachedValues.DataStreamSizeInfo laskKnownSizeInfo, out long positionInBytes);

        /// <summary>
        /// If the position exists, it will be obtained, otherwise a status will signal the non-existence of the position.
        /// This is not the same as calling PatchContainsPosition. Here we ask about unknown positions.
        /// For example in HistoricalPositioning, after a read patch(50, 100), no positions were added... One must ask what are the
        /// "valid" positions that are pre loaded...
        /// </summary>
        public abstract PositionStatus TryGetPositon(Position position, CachedValues.DataStreamSizeInfo laskKnownSizeInfo, out long positionInBytes);

        /// <summary>
        /// In the historical layout the tail emplacement is a slot index below the capacity. The
        /// total count can exceed the capacity once the file has wrapped.
        /// </summary>
        public abstract Position NextPositionToWriteForWrapAroundFile();
        public abstract long TailEmplacementForWrapAroundFile();
        public abstract long TotalcountForWrapAroundFile();
        public abstract long HeadPositionForWrapAroundFile();
        public abstract long TailPositionForWrapAroundFile();
        /// <summary>
        /// The historical implementation releases nothing, because its section is owned by its
        /// creator.
        /// </summary>
        public abstract void Dispose();
    }
}
