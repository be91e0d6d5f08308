// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using Minoza.BusinessCore.Pipeline;

namespace Minoza.BusinessCore.Playback
{
    /// <summary>
    /// The stand-in playback: it replays the last acquired cycle through the pipeline. The stand-in records no positions, so every
    /// replay (all, box, position) replays that cycle; the filters are kept as the model set them.
    /// </summary>
    public sealed class DataPlayback : IDataPlayback
    {
        private readonly DataPipeline _pipeline;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPlayback"/> class.
        /// </summary>
        /// <param name="pipeline">The pipeline that replays the data.</param>
        /// <param name="filters">Which data to replay.</param>
        public DataPlayback(DataPipeline pipeline, IPlaybackFilters filters)
        {
            _pipeline = pipeline ?? throw new ArgumentNullException(nameof(pipeline));
            Filters = filters;
        }

        /// <summary>Gets which data to replay.</summary>
        public IPlaybackFilters Filters { get; }

        /// <inheritdoc />
        public double GetScanOffsetOfLastCycle()
        {
            return 0.0;
        }

        /// <inheritdoc />
        public IPlaybackCommand ReplayAll()
        {
            _pipeline.ReplayLastCycle();
            return new PlaybackCommand();
        }

        /// <inheritdoc />
        public IPlaybackCommand ReplayBoxForCurrentGroup(double scanStart, double scanEnd, double indexStart, double indexEnd, uint groupId)
        {
            _pipeline.ReplayLastCycle();
            return new PlaybackCommand();
        }

        /// <inheritdoc />
        public void ReplayAtPosition(double scan, double index, INoDataReporter noDataReporter)
        {
            if (_pipeline.ReplayLastCycle())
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
    }
}
