// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Pipeline;
using Minoza.DataComponent;

namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// A playback of the data file of the pipeline: the cycles recorded there are handed again to the data configurations. A cycle
    /// is placed in the scan cells of the data area (a cycle per cell, the first at the scan start; an encoder file's positions are
    /// its scan and index cells); the positions asked come in the model's business unit (<see cref="UnitType.Inch_2001"/>). The
    /// filters are kept as the model set them.
    /// </summary>
    public sealed class DataPlayback : IDataPlayback
    {
        private readonly DataPipeline _pipeline;
        private readonly IDataArea _dataArea;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPlayback"/> class.
        /// </summary>
        /// <param name="pipeline">The pipeline that replays the data.</param>
        /// <param name="dataArea">The data area whose cells the cycles are placed in.</param>
        /// <param name="filters">Which data to replay.</param>
        public DataPlayback(DataPipeline pipeline, IDataArea dataArea, IPlaybackFilters filters)
        {
            _pipeline = pipeline ?? throw new ArgumentNullException(nameof(pipeline));
            _dataArea = dataArea ?? throw new ArgumentNullException(nameof(dataArea));
            Filters = filters;
        }

        /// <summary>Gets which data to replay.</summary>
        public IPlaybackFilters Filters { get; }

        /// <inheritdoc />
        public double GetScanOffsetOfLastCycle()
        {
            Position last = _pipeline.GetRecordedPositions().LastOrDefault();
            return last == null ? 0.0 : FromAxis(_dataArea.ScanAxis, _dataArea.ScanAxis.ToDouble((int)last.Index[0]));
        }

        /// <inheritdoc />
        public IPlaybackCommand ReplayAll()
        {
            foreach (Position position in _pipeline.GetRecordedPositions())
            {
                _pipeline.Replay(position);
            }

            return new PlaybackCommand();
        }

        /// <inheritdoc />
        public IPlaybackCommand ReplayBoxForCurrentGroup(double scanStart, double scanEnd, double indexStart, double indexEnd, uint groupId)
        {
            int firstScan = ToAxis(_dataArea.ScanAxis, scanStart);
            int lastScan = ToAxis(_dataArea.ScanAxis, scanEnd);
            int firstIndex = ToAxis(_dataArea.IndexAxis, indexStart);
            int lastIndex = ToAxis(_dataArea.IndexAxis, indexEnd);
            foreach (Position position in _pipeline.GetRecordedPositions())
            {
                long index = position.Index.Count > 1 ? position.Index[1] : firstIndex;
                if (position.Index[0] >= firstScan && position.Index[0] <= lastScan && index >= firstIndex && index <= lastIndex)
                {
                    _pipeline.Replay(position);
                }
            }

            return new PlaybackCommand();
        }

        /// <inheritdoc />
        public void ReplayAtPosition(double scan, double index, INoDataReporter noDataReporter)
        {
            Position first = _pipeline.GetRecordedPositions().FirstOrDefault();
            int scanCell = ToAxis(_dataArea.ScanAxis, scan);
            Position position = first != null && first.Index.Count > 1
                ? new Position(scanCell, ToAxis(_dataArea.IndexAxis, index), first.Unit)
                : new Position(scanCell, PositionUnitType.Index);
            if (_pipeline.Replay(position))
            {
                return;
            }

            foreach (uint groupId in _pipeline.GetConfiguredGroupIds())
            {
                noDataReporter?.ReportNoData(groupId);
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
        }

        private static int ToAxis(IReadOnlyDiscreteAxis axis, double businessPosition)
        {
            return axis.ToInt(UnitUtils.Convert(businessPosition, UnitType.Inch_2001, axis.Unit));
        }

        private static double FromAxis(IReadOnlyDiscreteAxis axis, double value)
        {
            return UnitUtils.Convert(value, axis.Unit, UnitType.Inch_2001);
        }
    }
}
