// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Playback;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The data area: the patch (scan by index, in metres) where acquired cycles are kept, and its playback.
    /// </summary>
    internal sealed class DataArea : IDataAreaWithPlayback
    {
        private const double MaximumLength = 100.0;
        private const double DefaultScanEnd = 1.0;
        private readonly DiscreteAxis _scanAxis;
        private readonly DiscreteAxis _indexAxis;
        private readonly BoundedValue<double> _scanEnd;
        private readonly ObservableValue<bool> _canPlayback;
        private readonly Func<IPlaybackFilters, IDataPlayback> _playbackFactory;

        /// <summary>
        /// Creates the data area; <paramref name="playbackFactory"/> creates the playbacks of the data kept.
        /// </summary>
        internal DataArea(Func<IPlaybackFilters, IDataPlayback> playbackFactory)
        {
            _playbackFactory = playbackFactory;
            ScanStart = ValueFactory.Bounded(0.0, -MaximumLength, MaximumLength, 1e-5, UnitType.Meter);
            _scanEnd = ValueFactory.Bounded(DefaultScanEnd, -MaximumLength, MaximumLength, 1e-5, UnitType.Meter);
            ScanResolution = ValueFactory.Bounded(0.001, 1e-5, 1.0, 1e-5, UnitType.Meter);
            IndexStart = ValueFactory.Bounded(0.0, -MaximumLength, MaximumLength, 1e-5, UnitType.Meter);
            IndexEnd = ValueFactory.Bounded(0.0, -MaximumLength, MaximumLength, 1e-5, UnitType.Meter);
            IndexResolution = ValueFactory.Bounded(0.001, 1e-5, 1.0, 1e-5, UnitType.Meter);
            IndexCellResolution = ValueFactory.Bounded(0.001, 1e-5, 1.0, 1e-5, UnitType.Meter);
            _canPlayback = ValueFactory.Observable(false);
            _scanAxis = new DiscreteAxis(UnitType.Meter);
            _indexAxis = new DiscreteAxis(UnitType.Meter);
            UpdateAxes();
            foreach (var value in new[] { ScanStart, ScanEnd, ScanResolution, IndexStart, IndexEnd, IndexCellResolution })
            {
                value.ValueChanged += (sender, e) => UpdateAxes();
            }
        }

        /// <inheritdoc />
        public event EventHandler<PatchResizedEventArgs> PatchResizedToFitCapacity;

        /// <inheritdoc />
        public event Action<HardDiskSpaceStatus> HardDiskSpaceStatusChanged;

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis ScanAxis => _scanAxis;

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis IndexAxis => _indexAxis;

        /// <inheritdoc />
        public IBoundedValue<double> ScanStart { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ScanEnd => _scanEnd;

        /// <inheritdoc />
        public IBoundedValue<double> ScanResolution { get; }

        /// <inheritdoc />
        public IBoundedValue<double> IndexStart { get; }

        /// <inheritdoc />
        public IBoundedValue<double> IndexEnd { get; }

        /// <inheritdoc />
        public IBoundedValue<double> IndexResolution { get; }

        /// <inheritdoc />
        public IBoundedValue<double> IndexCellResolution { get; }

        /// <inheritdoc />
        public IObservableValue<bool> CanPlayback => _canPlayback;

        /// <summary>Sets whether data can be played back (there are data and no acquisition is running).</summary>
        internal void SetCanPlayback(bool canPlayback)
        {
            _canPlayback.Value = canPlayback;
        }

        /// <summary>Tells the space left on the disk the data are recorded to is now <paramref name="status"/>.</summary>
        internal void RaiseHardDiskSpaceStatusChanged(HardDiskSpaceStatus status)
        {
            HardDiskSpaceStatusChanged?.Invoke(status);
        }

        /// <inheritdoc />
        public IDataPlayback CreatePlayback(IPlaybackFilters playbackFilters)
        {
            return _playbackFactory(playbackFilters);
        }

        /// <inheritdoc />
        public void ResetToDefaultScanEnd()
        {
            _scanEnd.Value = ScanStart.Value + DefaultScanEnd;
        }

        private void UpdateAxes()
        {
            _scanAxis.ResizeStartRangeCount(ScanStart.Value, Math.Max(0.0, ScanEnd.Value - ScanStart.Value), CellCount(ScanStart.Value, ScanEnd.Value, ScanResolution.Value));
            _indexAxis.ResizeStartRangeCount(IndexStart.Value, Math.Max(0.0, IndexEnd.Value - IndexStart.Value), CellCount(IndexStart.Value, IndexEnd.Value, IndexCellResolution.Value));
        }

        private static int CellCount(double start, double end, double resolution)
        {
            return (int)Math.Round(Math.Max(0.0, end - start) / resolution) + 1;
        }
    }
}
