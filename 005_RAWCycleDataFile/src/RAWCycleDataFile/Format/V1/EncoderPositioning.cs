/*
 * Keeps the table that maps each written position to the byte offset where its data starts in the
 * data section. It also keeps two bounding boxes: one for the positions actually written and one
 * for the declared patch. It stores all of this in the position section of the file. On
 * construction it either sets up a fresh section header or reads back the header, the position map
 * and both boxes. WritePositions rewrites the whole section from memory. Lookups test a position
 * against the patch box first and then against the map. EncoderPositionTracker hands out the next
 * slot of a single axis that wraps at the position capacity, for wrap-around files.
 */
using Minoza.DataComponent;
using Minoza.DataAbstraction.RAWCycleDataFile.Extension;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Returns Wrap around pattern
    /// </summary>
    internal class EncoderPositionTracker : NextPositionTracker
    {
        /// <summary>
        /// Holds a one-element index that starts at -1, so the first increment yields 0. Every call
        /// to NextPositionToWrite returns this same instance, and the next call overwrites its
        /// value.
        /// </summary>
        private readonly EditablePosition _position;        // reusable editable position
        /// <summary>
        /// Counts calls since the last reset and does not wrap, unlike the index. After five calls
        /// with capacity 3 it is 5 while the index is 1.
        /// </summary>
        private long _totalCount;

        public EncoderPositionTracker(long capacity)
            : base(capacity)
        {
            _position = new EditablePosition( new long[] { -1 });
        }

        /// <summary>
        /// The index is advanced before it is returned, so the first call after construction or
        /// ResetPosition yields 0, not -1.
        /// </summary>
        public override Position NextPositionToWrite()
        {
            IncrementPosition();
            return _position;
        }

        public override void ResetPosition()
        {
            _totalCount = 0;
            // Set back to -1 so the next increment lands on 0. The access is released afterwards,
            // as in IncrementPosition.
            _position.DangerousGetAccessToIndex()[0] = -1;
            _position.DangerousReleaseAccessToIndex();
        }

        private void IncrementPosition()
        {
            _totalCount++;
            List<long> index = _position.DangerousGetAccessToIndex();

            // check for wrap around [2, 3, 0]
            index[0] = index[0] + 1;    // increment 
            // With Capacity 3 the index goes 0, 1, 2, 0, 1, and so on. With Capacity 0 it stays at
            // 0 on every call.
            if (index[0] >= Capacity)   // wrap around 
            {
                index[0] = 0;           // reset
            }
            // force event 
            _position.DangerousReleaseAccessToIndex();
        }

        protected override long TotalCount()
        {
            return _totalCount;
        }
    }

    /// <summary>
    /// Encapsulates position management of patch files
    /// </summary>
    internal sealed class EncoderPositioning : StreamPositioning
    {
        private readonly StreamAllocator _streamAllocator;
        /// <summary>
        /// Supplies the byte offset given to each new position through MaxPositionReached. In write
        /// mode it also supplies the reserved position capacity.
        /// </summary>
        private readonly ReaderOrWriterSection<DataSectionCustomHeader> _dataSection;

        #region private Members
        /// <summary>
        /// Fully qualified map of positions
        /// </summary>
        private readonly OrderedDictionary<Position, long> _positions;
        /// <summary>
        /// Positions for actual positions map
        /// </summary>
        private readonly PositionExtrema _positionExtrema;
        /// <summary>
        /// keeps track where last position written and allows wrap encoding
        /// </summary>
        private readonly EncoderPositionTracker _nextPosition;
        /// <summary>
        /// Location where to write next position information
        /// Changed only when format was modified.
        /// </summary>
        private ReaderOrWriterSection<PositionSectionCustomHeader> _readerOrWriter;

        /// <summary>
        /// Virtual region of positions potentially created within the file, usually series is uniformly spaced 
        /// in range [Min.M-1, Max.M+1][Min.R, Max.R]
        /// </summary>
        private PositionExtrema _patchDimension;
        /// <summary>
        /// Currently written Position, if doing a read pass, this is movable
        /// </summary>
        private Position _currentPosition;
        #endregion



        public override RawCycleDataPlacementType PlacementType => RawCycleDataPlacementType.EncoderPositioningAlgorithm;

        /// <summary>
        /// The position section must exist before InitializePositions or ReadPositions runs. The
        /// tracker is built last because PositionCapacity reads the header count that ReadPositions
        /// fills in read-only mode.
        /// </summary>
        public EncoderPositioning(ReaderOrWriterSection<DataSectionCustomHeader> dataSection, StreamAllocator streamAllocator, bool isReadOnly)
        {
            _currentPosition = new Position(PositionUnitType.PositiveStats);

            _streamAllocator = streamAllocator;
            _positions = new OrderedDictionary<Position, long>();
            _positionExtrema = new PositionExtrema(PositionUnitType.PositiveStats);
            _patchDimension = new PositionExtrema(PositionUnitType.PositiveStats);
            _dataSection = dataSection;

            // SectionWasCreated tells whether the section is new, in which case only a default
            // header is set, or already present, in which case its contents are read back.
            _readerOrWriter = new ReaderOrWriterSection<PositionSectionCustomHeader>(streamAllocator.SectionAllocator, PositionSection.Guid, PositionSection.Version, streamAllocator.PositionSection, "PositionSection", isReadOnly);
            if (_readerOrWriter.SectionWasCreated)
            {
                // if  position map was just created  - initialize all sections 
                InitializePositions();
            }
            else
            {
                // read position map if it already exists  
                ReadPositions();
            }
            _nextPosition = new EncoderPositionTracker(PositionCapacity());
        }

        public override bool IsReadOnly()
        {
            // Dispose nulls _readerOrWriter, so a disposed instance reports itself as read-only.
            return _readerOrWriter == null || _readerOrWriter.IsReadOnly;
        }

        public override PositionDimension Dimension { get {return _patchDimension.Dimension; }}

        /// <summary>
        /// Empties the in-memory map and the written-position box and restarts the tracker at -1.
        /// The patch box and the section on disk are left as they are.
        /// </summary>
        public override void Clear()
        {
            _positionExtrema.Clear();
            _positions.Clear();
            _nextPosition.ResetPosition();
        }

        public override Position GetFirstPosition()
        {
            return _positionExtrema.MinPosition();
        }
        public override Position GetLastPosition()
        {
            return _positionExtrema.MaxPosition();
        }

        public override Position GetCurrentPosition()
        {
            return _currentPosition;
        }

        /// <summary>
        /// The id comes from the patch box, not from the written positions, so it stays meaningful
        /// for positions not yet written.
        /// </summary>
        public override long CurrentPositionIndex()
        {
            return _patchDimension.PositionUniqueId(_currentPosition);
        }

        /// <summary>
        /// ToList copies the keys, so the returned list does not change when positions are added or
        /// cleared later.
        /// </summary>
        public override IReadOnlyList<Position> GetPositions()
        {
            // do a total copy 
            return _positions.Keys.ToList().AsReadOnly();
        }


        /// <summary>
        /// Major use case is NaturalOrderSparsePositionCollection which will load all the
        /// position information for a patch into a List. 
        /// </summary>
        public override ICollection<Position> GetAllPositionsInNaturalOrder()
        {
            // Unlike GetPositions, this returns the map's key collection directly, with no ToList
            // copy, in insertion order.
            return _positions.Keys;
        }

        public override void WritePositions()
        {
            // update max axis
            List<Position> positions = _positions.Keys.ToList();
            // The dimension stored in the header is taken from the first key. An empty map stores
            // Unknown.
            PositionDimension dimension = (positions.Count == 0) ? PositionDimension.Unknown : positions[0].Dimension;

            Flags<DataSectionCustomHeader.DataInfoEnum> axis = DataSectionCustomHeaderFlags();

            _readerOrWriter.CustomHeader.DataInfoMask = (uint)(ulong)axis;
            _readerOrWriter.CustomHeader.Dimenstions = (uint)dimension;

            _readerOrWriter.CustomHeader.Count = (uint)_positions.Count;
            int uniqueAxisQuantityWritten = _patchDimension.DimensionQuantity();

            // Only axes 0 and 1 have start and end fields in this header. The flag mask can still
            // mark up to five axes.
            if (uniqueAxisQuantityWritten >= 1)
            {
                _readerOrWriter.CustomHeader.Axis0Start = (uint)_patchDimension.MinPosition().Index[0];
                _readerOrWriter.CustomHeader.Axis0End = (uint)_patchDimension.MaxPosition().Index[0];
            }
            if (uniqueAxisQuantityWritten >= 2)
            {
                _readerOrWriter.CustomHeader.Axis1Start = (uint)_patchDimension.MinPosition().Index[1];
                _readerOrWriter.CustomHeader.Axis1End = (uint)_patchDimension.MaxPosition().Index[1];
            }

            // The section is cleared to position zero first, so the new header and position list
            // overwrite the old ones from the start. UpdateMaxPosition then records where the
            // write ended.
            _readerOrWriter.Clear(ClearPositionBehaviorEnum.StayAtPositionZero);
            BinarySerializer.WritePositionCustomHeader(_readerOrWriter.Writer, ref _readerOrWriter.CustomHeader);
            BinarySerializer.SerializePositions(_readerOrWriter.Writer, _positions);

            _readerOrWriter.UpdateMaxPosition();

            if (_logger?.IsInformationEnabled == true)
            {
                _logger.LogInformation($"{PositionSectionCustomHeader.DataInfoEnum.PositionalFile}: " +
                                       $"Writing {_positions.Count} positions; " +
                                       $"{uniqueAxisQuantityWritten} dimensions",
                                        "WritePositions");
            }
        }

        /// <summary>
        /// customheader data meta data flags
        /// </summary>
        public override Flags<DataSectionCustomHeader.DataInfoEnum> DataSectionCustomHeaderFlags()
        {
            Flags<DataSectionCustomHeader.DataInfoEnum> axis = new Flags<DataSectionCustomHeader.DataInfoEnum>
                (0).Set(DataSectionCustomHeader.DataInfoEnum.HistoricalFile).Set(DataSectionCustomHeader.DataInfoEnum.PositionalFile);

            // The axis flags build on each other: a two-axis patch sets Axis0Present and
            // Axis1Present, and a three-axis patch adds Axis2Present.
            if (_patchDimension.DimensionQuantity() >= 1)
                axis.Set(DataSectionCustomHeader.DataInfoEnum.Axis0Present);
            if (_patchDimension.DimensionQuantity() >= 2)
                axis.Set(DataSectionCustomHeader.DataInfoEnum.Axis1Present);
            if (_patchDimension.DimensionQuantity() >= 3)
                axis.Set(DataSectionCustomHeader.DataInfoEnum.Axis2Present);
            if (_patchDimension.DimensionQuantity() >= 4)
                axis.Set(DataSectionCustomHeader.DataInfoEnum.Axis3Present);
            if (_patchDimension.DimensionQuantity() >= 5)
                axis.Set(DataSectionCustomHeader.DataInfoEnum.Axis4Present);
            return axis;
        }

        /// <summary>
        /// Patch size related function, should only be called in write mode
        /// </summary>
        public override PositionExtrema GetPatchSize()
        {
            return _patchDimension;
        }
        public override void SetPatchSize(PositionExtrema newPatchSize)
        {
            // The clone is validated before it replaces the current patch. The tracker's wrap
            // capacity is then recomputed, because in write mode PositionCapacity comes from the
            // data section header.
            PositionExtrema clone = newPatchSize.Clone();
            clone.Validate();
            _patchDimension = clone;
            _nextPosition.SetCapacity(PositionCapacity());
        }

        public override bool PatchContainsPosition(Position position)
        {
            return _positions.ContainsKey(position);
        }

        public override bool IsInitialized()
        {
            return _patchDimension.IsInitialized();
        }

        public override long PositionCurrentCountInFile()
        {
            // A read-only instance trusts the count stored in the header. A writable one counts
            // the in-memory map, which grows with each AddPosition.
            if (IsReadOnly())
            {
                return _readerOrWriter.CustomHeader.Count;
            }
            return _positions == null ? 0 : _positions.Count;
        }

        public override long PositionCapacity()
        {
            if (IsReadOnly())
            {
                return PositionCurrentCountInFile();
            }
            // In write mode the capacity is the reserved axis-0 count of the data section, not the
            // number of positions written so far.
            return _dataSection.CustomHeader.Axis0ReservedCountInFile;
        }

        public override long SectionCapacity()
        {
            return _readerOrWriter?.Header?.SectionCapacity ?? 0;
        }


        /// <summary>
        /// Only one- and two-dimensional requests are handled. Unknown throws Exception, and any
        /// other dimension throws NotImplementedException.
        /// </summary>
        public override void GetSuggestedSize(PositionExtrema requestedSize, long contextCount, long rawCycleMaxCount, 
            out Position suggestedMin, out Position suggestedMax)
        {
            PositionDimension dimension = requestedSize.Dimension;
            if (dimension == PositionDimension.Unknown)
            {
                throw new Exception("Patch Size undefined");
            }
            if (dimension == PositionDimension.OneDim)
            {
                GetSuggestedSize_1D(requestedSize, rawCycleMaxCount, out suggestedMin, out suggestedMax);
            }
            else if (dimension == PositionDimension.TwoDim)
            {
                GetSuggestedSize_2D(requestedSize, contextCount, rawCycleMaxCount, out suggestedMin, out suggestedMax);
            }
            else
            {
                throw new NotImplementedException(string.Format("{0} with {1} not supported", nameof(Position), dimension));
            }
        }

        /// <summary>
        /// A position inside the patch that is not yet in the map is added and gets the current end
        /// of the data section as its offset. Out-of-range or existing positions are reported
        /// without any change.
        /// </summary>
        public override PositionStatus TryGetOrAddPositon(Position position, CachedValues.DataStreamSizeInfo laskKnownSizeInfo, out long positionInBytes)
        {
            PositionStatus positionStatus = GetPositionStatus(position, out positionInBytes);

            if (positionStatus == PositionStatus.CanBeAdded)
            {
                positionInBytes = AddPosition(position);
            }
            return positionStatus;
        }

        /// <summary>
        /// Same lookup without adding: a position that could be added comes back with offset -1.
        /// </summary>
        public override PositionStatus TryGetPositon(Position position, CachedValues.DataStreamSizeInfo laskKnownSizeInfo, out long positionInBytes)
        {
            PositionStatus positionStatus = GetPositionStatus(position, out positionInBytes);

            if (positionStatus == PositionStatus.CanBeAdded)
            {
                positionInBytes = -1;
            }
            return positionStatus;
        }

        public override bool PositionIsOutOfPatch(Position position)
        {
            return !_patchDimension.IsPositionInside(position);
        }

        /// <summary>
        /// Interface used to determine if we can add a new position at a particular location
        /// </summary>
        public override PositionStatus GetPositionStatus(Position position, out long positionInBytes)
        {
            // The patch range is checked before the map. A position outside the patch is
            // IsOutOfRange even if it is a key in the map, and its offset stays -1.
            positionInBytes = -1;
            if (!_patchDimension.IsPositionInside(position))
            {
                return PositionStatus.IsOutOfRange;
            }
            if (!_positions.TryGetValue(position, out positionInBytes))
            {
                return PositionStatus.CanBeAdded;
            }
            return PositionStatus.AlreadyInBuffer;
        }
        #region Specialized API for wrap around



        /// <summary>
        /// Contract: Position will be cloned 
        /// </summary>
        public override Position NextPositionToWriteForWrapAroundFile()
        {
            // Returns the tracker's shared instance, so its value changes on the next call.
            return _nextPosition.NextPositionToWrite();
        }


        /// <summary>
        /// no tail for inifinite files
        /// </summary>
        public override long TailEmplacementForWrapAroundFile()
        {
            return 0;
        }

        public override long TotalcountForWrapAroundFile()
        {
            // Counts stored positions, not wrapped writes, so it stops growing once every slot up
            // to the capacity has been used.
            return _positions?.Count ?? 0;
        }

        public override long HeadPositionForWrapAroundFile()
        {
           return _nextPosition.HeadScanPosition();
        }

        public override long TailPositionForWrapAroundFile()
        {
           return _nextPosition.TailScanPosition();
        }

        #endregion
        public override void Dispose()
        {
            // Nulling the field makes later calls to IsReadOnly return true and lets
            // SectionCapacity fall back to 0.
            _readerOrWriter?.Dispose();
            _readerOrWriter = null;
        }

        /// <summary>
        /// Adds the position - only done if valid
        /// </summary>
        /// <returns>Returns value of position</returns>
        private long AddPosition(Position position)
        {
            // The new position's data goes at the current end of the data section. For example, if
            // MaxPositionReached is 4096, the position maps to offset 4096.
            long positionToBeWritten = _dataSection.MaxPositionReached;
            // The key is the Clone result rather than the caller's instance, which matters because
            // the tracker returns the same object on every call. Adding a position that is already
            // a key is not expected here, since callers go through GetPositionStatus first.
            _positions.Add((Position)position.Clone(), positionToBeWritten);
            _positionExtrema.UpdateExtrema(position);
            // Keeps the section's written count in step with the number of map entries.
            _readerOrWriter.WrittenCount++;
            return positionToBeWritten;
        }
        
        private void InitializePositions()
        {
            _readerOrWriter.CustomHeader = PositionSectionCustomHeader.Default;
         }

        private void ReadPositions()
        {
            // Reading starts at the section start, where WritePositions put the header, followed
            // by the position list.
            _readerOrWriter.MoveCursorTo(0);
            BinarySerializer.ReadPositionCustomHeader(_readerOrWriter.Reader, ref _readerOrWriter.CustomHeader);
            BinarySerializer.DeserializePositions(_readerOrWriter.Header, _readerOrWriter.Reader, _readerOrWriter.CustomHeader, _positions);

            uint dimenstions = _readerOrWriter.CustomHeader.Dimenstions;
            // The arrays are sized by the stored dimension count, but only axes 0 and 1 are filled
            // from the header. Any further axes stay 0.
            long[] temp1 = new long[dimenstions];
            long[] temp2 = new long[dimenstions];
            if (dimenstions >= 1)
            {
                temp1[0] = _readerOrWriter.CustomHeader.Axis0Start;
                temp2[0] = _readerOrWriter.CustomHeader.Axis0End;
            }
            if (dimenstions >= 2)
            {
                temp1[1] = _readerOrWriter.CustomHeader.Axis1Start;
                temp2[1] = _readerOrWriter.CustomHeader.Axis1End;
            }
            _patchDimension.Clear();
            // With no stored positions the patch box stays cleared, because the header's axis
            // bounds are not used.
            if (_readerOrWriter.CustomHeader.Count > 0)
            {
                _patchDimension.UpdateExtrema(new Position(temp1));
                _patchDimension.UpdateExtrema(new Position(temp2));
            }

            _positionExtrema.Clear();
            // The written-position box is rebuilt from the keys, since only the patch bounds are
            // kept in the header.
            foreach (Position position in _positions.Keys)
            {
                _positionExtrema.UpdateExtrema(position);
            }
        }

        private void GetSuggestedSize_1D(PositionExtrema requestedSize, long rawCycleMaxCount,
                                         out Position suggestedMin, out Position suggestedMax)
        {
            // Example: a requested axis-0 size of 100 with rawCycleMaxCount 50 gives min(50, 100)
            // = 50 and a suggested range of 0 to 49. A rawCycleMaxCount of 0 gives max(0, -1) = 0.
            suggestedMin = new Position(0);
            long axis0UnitSize = requestedSize.Axis0SizeAsUint32();
            long maxAxis0Size = Math.Min(rawCycleMaxCount, (long)axis0UnitSize);
            // guarantees min 0 and handles negative gracefully
            long suggestedMaxValue = Math.Max(0, maxAxis0Size - (long)1);
            suggestedMax = new Position(suggestedMaxValue);
        }

        private void GetSuggestedSize_2D(PositionExtrema requestedSize, long contextCount, long rawCycleMaxCount,
                                         out Position suggestedMin, out Position suggestedMax)
        {
            suggestedMin = new Position(0, 0);
            ulong axis1UnitSize = requestedSize.Axis1SizeAsUint32();
            long rem = 0;
            // This is the ceiling of axis-1 size divided by contextCount: size 10 and contextCount
            // 4 give 2 with remainder 2, so 3. A contextCount of 0 makes DivRem throw
            // DivideByZeroException.
            double value = Math.DivRem((long)axis1UnitSize, contextCount, out rem);
            if (rem != 0)
            {
                value = value + 1;
            }

            // value is a double, so this divides as floating point and then truncates: 31 / 3 =
            // 10.33 gives 10 items per scan. With axis-0 size 100 the axis-0 maximum becomes 9.
            long itemsPerScan = (long)(rawCycleMaxCount / value);
            long axis0UnitSize = requestedSize.Axis0SizeAsUint32();
            long temp = Math.Min(itemsPerScan, axis0UnitSize);
            // guarantees min 0 and handles negative gracefully
            long suggestedMaxValue0 = Math.Max(0, temp - (long)1);
            // Axis 1 is not shrunk; its maximum is taken unchanged from the requested size.
            long suggestedMaxValue1 = requestedSize.MaxPosition().Index[1];
            suggestedMax = new Position(suggestedMaxValue0, suggestedMaxValue1);
        }

    }
}
