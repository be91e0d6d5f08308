/*
 * Maps a one-dimensional historical scan index onto fixed-size record slots in a data section that
 * is used as a ring buffer. The number of slots is the capacity. _writtenCount counts every record
 * ever added. HeadEmplacementInFile is the slot that holds scan index 0, so index i lives in slot
 * (head + i) modulo capacity, and its byte offset is the custom header size plus the slot number
 * times the record size. Once the written count reaches capacity, each added record overwrites the
 * head slot and moves the head forward by one. The constructor must load capacity, count and head
 * before it builds the tracker, which is sized from PositionCapacity().
 */
using System;
using System.Collections.Generic;
using Minoza.DataComponent;
using Minoza.DataAbstraction.RAWCycleDataFile.Extension;
using Position = Minoza.DataComponent.Position;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    // These objects can only be disposed by the object that created them
    internal sealed class HistoricalPositioning : StreamPositioning
    {
        /// <summary>
        /// Shared instance that GetFirstPosition returns and that serves as the patch start, so
        /// every caller gets the same object.
        /// </summary>
        private static readonly Position StartPosition = new Position(0);

        // Reference to an externaly provided class (not to be disposed here)
        private readonly ReaderOrWriterSection<DataSectionCustomHeader> _dataSection;
        /// <summary>
        /// Separate counter behind NextPositionToWriteForWrapAroundFile. TryGetOrAddPositon does
        /// not advance it; only its own calls do, and Clear or SetPatchSize reset it.
        /// </summary>
        private readonly HistoricalPositionTracker _nextPosition;

        /// <summary>
        /// Number of record slots. Zero means the size is unknown, and then ModuloCapacity maps
        /// every index to slot 0.
        /// </summary>
        private long _capacity;
        /// <summary>
        /// Total number of records added, which keeps growing past _capacity after wrap-around;
        /// PositionCurrentCountInFile is the value that clamps it.
        /// </summary>
        private long _writtenCount;
        private long _currentPositionIndex;

        /// <summary>
        /// Slot holding scan index 0, the oldest kept record. It is 0 until the buffer wraps, then
        /// it moves forward one slot for each added record.
        /// </summary>
        internal long HeadEmplacementInFile { get; private set; }

        /// <summary>
        /// Slot just past the newest record. Before wrap-around, head 0 with 3 written and capacity
        /// 5 gives slot 3. After wrap-around the result equals the head slot, because adding the
        /// capacity changes nothing modulo capacity.
        /// </summary>
        internal long TailEmplacementInFile
        {
            get
            {
                // As tail is after the head
                //  index 0    1    2    3    4
                // WrapA (pos [T]) [ H)   
                // WrapB (pos    ) [ H] [T]
                // Not wrapping around (pos    ) [H ] [T]
                if (HasWrappedAround())
                {
                    // WrapA:      4   1  (4+5)%5= 4 expected
                    // WrapB:      1   0 =(1+5)%5 = 1 expected

                    return ModuloCapacity(this.HeadEmplacementInFile + this._capacity);
                }
                else
                {
                    // Not wrapping around  0  0 1  1 2  2 3 3 4 4
                    return ModuloCapacity(this.HeadEmplacementInFile + this._writtenCount);
                }
            }
        }

        public override RawCycleDataPlacementType PlacementType => RawCycleDataPlacementType.History;

        public HistoricalPositioning(ReaderOrWriterSection<DataSectionCustomHeader> dataSection)
        {
            this._dataSection = dataSection;
            // Initial capacity comes from the header's written count; for an existing section,
            // ReadPositions later overwrites it with the reserved count once the header has been
            // read.
            _capacity = this._dataSection.CustomHeader.Axis0WrittenCountInFile;

            if (dataSection.SectionWasCreated)
            {
                // A new section starts empty with its head at slot 0.
                this.InitializePositions();
            }
            else
            {
                // Rewinds to byte 0 so the custom header is deserialized from the section start
                // before ReadPositions uses its counts.
                this._dataSection.MoveCursorTo(0);
                // y should have been read from DataLogSection Section
                //  x read from reader
                BinarySerializer.ReadDataCustomHeader(this._dataSection.Reader, ref this._dataSection.CustomHeader);
                this.ReadPositions();
            }

            // Built last because PositionCapacity() depends on _capacity and, for read-only files,
            // on the header just read.
            this._nextPosition = new HistoricalPositionTracker(this.PositionCapacity());
        }

        #region Implementation of Interface PositioningBase

        public override PositionDimension Dimension => PositionDimension.Historical;

        public override void Clear()
        {
            // Resets only the head, cursor and counters; the bytes in the section stay, but no
            // index is below a written count of zero, so none of them can be looked up.
            InitializePositions();
            _writtenCount = 0;
            _nextPosition.ResetPosition();
        }

        /// <summary>
        /// A missing section counts as read-only.
        /// </summary>
        public override bool IsReadOnly() => _dataSection?.IsReadOnly ?? true;

        public override Position GetFirstPosition() => StartPosition;

        public override Position GetLastPosition() => LastPosition();

        /// <summary>
        /// Wraps _currentPositionIndex in a new Position on each call.
        /// </summary>
        public override Position GetCurrentPosition() => new Position(_currentPositionIndex);

        public override long CurrentPositionIndex() => this._currentPositionIndex;

        public override IReadOnlyList<Position> GetPositions() => this.GetAllPositionsList();

        public override ICollection<Position> GetAllPositionsInNaturalOrder() => this.GetAllPositionsList();

        public override void WritePositions()
        {
            // No need, in historical file, because everything was written in the header.
        }

        /// <summary>
        /// Starts from empty flags and marks the section as a historical file with axis 0 present.
        /// </summary>
        public override Flags<DataSectionCustomHeader.DataInfoEnum> DataSectionCustomHeaderFlags() =>
            new Flags<DataSectionCustomHeader.DataInfoEnum>(0)
                .Set(DataSectionCustomHeader.DataInfoEnum.HistoricalFile)
                .Set(DataSectionCustomHeader.DataInfoEnum.Axis0Present);

        public override PositionExtrema GetPatchSize()
        {
            // With unknown capacity, the extrema is built from the index unit alone instead of
            // from bounds.
            if (_capacity == 0)
            {
                // Patch start position is 0, but we did not know the patch size in advance.
                return new PositionExtrema(PositionUnitType.Index);
            }
            else
            {
                Position a = StartPosition;
                // With capacity 5 the patch is 0..4, no matter how many records were written.
                Position b = LastPossiblePosition();
                // [=================)[=================)[---------)   variables/TotalNbOfPositions
                //                                   [====)          read patch 
                return new PositionExtrema(a, b);
            }
        }

        public override void SetPatchSize(PositionExtrema newPatchSize)
        {
            if (newPatchSize.Dimension != PositionDimension.Historical)
            {
                throw new Exception(string.Format("size need to be {0}", PositionDimension.Historical));
            }
            // Changes only the slot count and restarts the tracker. _writtenCount and the head
            // slot keep their values, so later modulo mappings use the new capacity.
            _capacity = newPatchSize.PositionsCount();
            _nextPosition.SetCapacity(_capacity);
        }

        // Answer "Do-I know this position in this file"

        public override bool PatchContainsPosition(Position position)
        {
            long currentPosition = position.Index[0];

            // Negative indices are never in the patch.
            if (currentPosition < 0)
            {
                return false;
            }

            // The upper bound is the last written index before wrap-around and capacity-1 after
            // it. With nothing written it is still 0, so index 0 counts as contained.
            long maxPossible = LastScanPosition();

            return currentPosition <= maxPossible;
        }

        public override bool IsInitialized() => true;


        public override long PositionCurrentCountInFile()
        {
            // Example for a writable file: capacity 5 with 8 records written reports 5, and
            // capacity 5 with 3 written reports 3.
            if (IsReadOnly())
            {
                return _dataSection.CustomHeader.Axis0WrittenCountInFile;
            }
            else
            {
                // In read/write file, the custom header does not hold the true
                // number of samples in order to allow continuous regeneration
                // of the file.
                // Hence the capacity and the totalCount are computed from the section header data.
                return Math.Min(_capacity, _writtenCount);
            }
        }
        public override long SectionCapacity() => _dataSection?.Header?.SectionCapacity ?? 0;
        /// <summary>
        /// Read-only files report the stored record count and writable ones the slot count; the
        /// constructor sizes the tracker from this value.
        /// </summary>
        public override long PositionCapacity() => IsReadOnly() ? this.PositionCurrentCountInFile() : _capacity;

        public override void GetSuggestedSize(PositionExtrema requestedSize, long contextCount, long rawCycleMaxCount, out Position suggestedMin, out Position suggestedMax)
        {
            suggestedMin = StartPosition;
            // requestedSize and contextCount are not used: rawCycleMaxCount 10 suggests 0..9, and
            // a value of 0 or less clamps to 0..0.
            long max = Math.Max(rawCycleMaxCount - 1, 0);
            suggestedMax = new Position(max);
        }

        public override PositionStatus TryGetOrAddPositon(Position position, CachedValues.DataStreamSizeInfo lastKnownSizeInfo, out long positionInBytes)
        {
            long scanAxisPosition = position.Index[0];
            // Indices below the written count are already stored and only need mapping to bytes;
            // any other index is appended.
            if (scanAxisPosition < this._writtenCount)
            {
                // Existing position
                return this.GetExistingPositon(scanAxisPosition, lastKnownSizeInfo, out positionInBytes);
            }
            else if (this.HasWrappedAround())
            {
                // Buffer full: the new record overwrites the oldest slot, whatever index was
                // requested.
                return this.AddPositonWithWrapAround(scanAxisPosition, lastKnownSizeInfo, out positionInBytes);
            }
            else
            {
                // Still filling: the record goes into the slot for its own index.
                return this.AddPositonWithoutWrapAround(scanAxisPosition, lastKnownSizeInfo, out positionInBytes);
            }
        }

        public override PositionStatus TryGetPositon(Position position, CachedValues.DataStreamSizeInfo lastKnownSizeInfo, out long positionInBytes)
        {
            // Case: buffer (in the first n-10 for example)
            // Case: CycleCount

            // one dimension is enough to answer exists
            if (position.Dimension != PositionDimension.Historical) // should not be reachable
                throw new ArgumentException("Position must only have one dimension");

            // Unlike TryGetOrAddPositon, this never appends; an unwritten index reports Ignored
            // with offset -1.
            long scanAxispPosition = position.Index[0];
            if (scanAxispPosition < this._writtenCount)
            {
                // Cass: existing position
                return this.GetExistingPositon(scanAxispPosition, lastKnownSizeInfo, out positionInBytes);
            }
            else
            {
                // Case: one of the suggested buffers
                positionInBytes = -1;
                return PositionStatus.Ignored;
            }
        }

        public override bool PositionIsOutOfPatch(global::Minoza.DataComponent.Position position)
        {
            long p = position.Index[0];
            if (p < 0)
            {
                return true;
            }

            // The bound is capacity-1 regardless of what has been written, so with capacity 0 only
            // index 0 is inside the patch.
            long max = LastPossibleScanPosition();

            return p > max;
        }

        public override PositionStatus GetPositionStatus(Position position, out long positionInBytes)
        {
            // This method never computes a byte offset, so the out value is always -1.
            positionInBytes = -1;

            // one dimension is enough to answer exists
            long scanAxisPosition = position.Index[0];

            // When we wrap around under-development should use modulus capacity
            if (_capacity != 0)
            {
                // Folds the index into the ring: with capacity 5 and 3 written, index 7 becomes 2
                // and reports Wrote, while index 8 becomes 3 and reports Ignored.
                scanAxisPosition %= _capacity;
            }

            if (scanAxisPosition >= this._writtenCount)
            {
                return PositionStatus.Ignored;
            }

            return PositionStatus.Wrote;
        }
        #endregion


        public override long TailEmplacementForWrapAroundFile() => this.TailEmplacementInFile;
        /// <summary>
        /// Raw count, which can exceed capacity after wrap-around.
        /// </summary>
        public override long TotalcountForWrapAroundFile() => this._writtenCount;
        /// <summary>
        /// Each call advances the tracker, so this is not a side-effect-free query.
        /// </summary>
        public override Position NextPositionToWriteForWrapAroundFile() => this._nextPosition.NextPositionToWrite();
        /// <summary>
        /// Head and tail positions for wrap-around are both the constant 0.
        /// </summary>
        public override long HeadPositionForWrapAroundFile() => 0;
        public override long TailPositionForWrapAroundFile() => 0;

        public override void Dispose()
        {
            // Reader/Header/CustomHeader are provided externally
        }

        private void InitializePositions()
        {
            this.HeadEmplacementInFile = 0;
            _currentPositionIndex = 0;
        }

        /// <summary>
        /// With capacity 5 this becomes true when the fifth record is added. With capacity 0 it is
        /// always true, so every add goes through the wrap path into slot 0.
        /// </summary>
        private bool HasWrappedAround() => _writtenCount >= _capacity;

        private void ReadPositions()
        {
            // Runs only after the custom header was deserialized, and restores count, slot count
            // and head from it.
            this._writtenCount = this._dataSection.CustomHeader.TotalCount;
            _capacity = this._dataSection.CustomHeader.Axis0ReservedCountInFile;
            // The file is created with a given size as read-only
            //  position 0 is the head
            //  position >0 is the tail
            if (HasWrappedAround())
            {
                // Once the buffer has wrapped, the header's next index is taken as the head, which
                // is both where the oldest record sits and where the next overwrite goes.
                this.HeadEmplacementInFile = this._dataSection.CustomHeader.NextPositionIndex;
            }
            else
            {
                this.HeadEmplacementInFile = 0;
            }
        }

        private PositionStatus GetExistingPositon(long scanAxisPosition, CachedValues.DataStreamSizeInfo lastKnownSizeInfo, out long positionInBytes)
        {
            // Example: with head 2 and capacity 5, index 4 maps to slot (2+4)%5 = 1.
            long emplacementInFile = this.ModuloCapacity(this.HeadEmplacementInFile + scanAxisPosition);
            positionInBytes = this.EmplacementInFileToPositionInBytes(emplacementInFile, lastKnownSizeInfo);

            return PositionStatus.Wrote;
        }

        private PositionStatus AddPositonWithWrapAround(long scanAxisPosition, CachedValues.DataStreamSizeInfo lastKnownSizeInfo, out long positionInBytes)
        {
            // Offset of the current head slot, taken before the head moves.
            positionInBytes = this.EmplacementInFileToPositionInBytes(this.HeadEmplacementInFile, lastKnownSizeInfo);

            // One more in this situation
            this._writtenCount++;
            // Example: with capacity 5, head 4 moves to 0, and index 0 now resolves to the slot
            // after the one just written.
            this.HeadEmplacementInFile = this.ModuloCapacity(this.HeadEmplacementInFile + 1);

            return PositionStatus.Wrote;
        }

        private PositionStatus AddPositonWithoutWrapAround(long scanAxisPosition, CachedValues.DataStreamSizeInfo lastKnownSizeInfo, out long positionInBytes)
        {
            long emplacementInFile = this.ModuloCapacity(this.HeadEmplacementInFile + scanAxisPosition);
            positionInBytes = this.EmplacementInFileToPositionInBytes(emplacementInFile, lastKnownSizeInfo);

            // The count grows by one whatever index was passed, and this path reports Ignored
            // rather than Wrote.
            this._writtenCount++;

            return PositionStatus.Ignored;
        }

        private long EmplacementInFileToPositionInBytes(long emplacementInFile, CachedValues.DataStreamSizeInfo lastKnownSizeInfo)
        {
            // Records follow the fixed-size custom header: slot 3 with 100-byte records gives
            // StaticSizeOf + 300.
            long result = DataSectionCustomHeader.StaticSizeOf
                        + lastKnownSizeInfo.RawCycleSizeInfo.TotalSizeInBytesOnFile * emplacementInFile;

            return result;
        }

        private long ModuloCapacity(long scanAxisPosition)
        {
            // Avoids a division by zero while the capacity is unknown.
            if (_capacity == 0)
            {
                return 0;
            }

            return scanAxisPosition % _capacity;
        }

        private long LastPossibleScanPosition()
        {
            // Clamped so that capacity 0 still yields 0 instead of -1.
            return Math.Max(_capacity - 1, 0);
        }

        private long LastScanPosition()
        {
            if (this.HasWrappedAround())
            {
                return this.LastPossibleScanPosition();
            }
            else
            {
                // Not yet wrapped: the last written index, clamped to 0 when nothing was written.
                return Math.Max(_writtenCount - 1, 0);
            }
        }

        private Position LastPossiblePosition()
        {
            long lastPosition = LastPossibleScanPosition();
            return new Position(lastPosition);
        }

        private Position LastPosition()
        {
            long pos = LastScanPosition();
            return new Position(pos);
        }

        private List<Position> GetAllPositionsList()
        {
            // Checked first because LastScanPosition gives 0 for an empty buffer and would
            // otherwise produce one position.
            if (this._writtenCount == 0)
            {
                return new List<Position>();
            }
            else
            {
                long lastScanPosition = LastScanPosition();

                var resultPositions = new List<Position>((int)lastScanPosition);

                // Indices run from 0, the oldest, to LastScanPosition inclusive: 3 written with
                // capacity 5 yields 0, 1, 2, and after wrap-around it yields all 5.
                for (int i = 0; i <= lastScanPosition; i++)
                {
                    resultPositions.Add(new Position(i));
                }

                return resultPositions;
            }
        }
    }
}
