// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Data;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The computation zone of a total focusing method group: it keeps its limits and steps and derives the grid size
    /// from them (distances in metres).
    /// </summary>
    public sealed class TotalFocusingMethodComputationZone : ITotalFocusingMethodComputationZone
    {
        /// <summary>
        /// Largest number of grid points the instrument computes.
        /// </summary>
        public const int MaximumPointQuantity = 512 * 512;

        private readonly BoundedValue<double> _scanOffset = EquipmentValues.Unbounded(0.0, UnitType.Meter, nameof(ScanOffset));
        private readonly BoundedValue<double> _volumetricIndexOffsetMinimum = EquipmentValues.Unbounded(-0.05, UnitType.Meter, nameof(VolumetricIndexOffsetMinimum));
        private readonly BoundedValue<double> _volumetricIndexOffsetMaximum = EquipmentValues.Unbounded(0.05, UnitType.Meter, nameof(VolumetricIndexOffsetMaximum));
        private readonly BoundedValue<double> _volumetricDepthOffsetMinimum = EquipmentValues.Unbounded(0.0, UnitType.Meter, nameof(VolumetricDepthOffsetMinimum));
        private readonly BoundedValue<double> _volumetricDepthOffsetMaximum = EquipmentValues.Unbounded(0.1, UnitType.Meter, nameof(VolumetricDepthOffsetMaximum));
        private readonly BoundedValue<double> _indexOffsetMinimum;
        private readonly BoundedValue<double> _indexOffsetMaximum;
        private readonly BoundedValue<double> _depthOffsetMinimum;
        private readonly BoundedValue<double> _depthOffsetMaximum;
        private readonly BoundedValue<double> _indexOffsetStep = EquipmentValues.Bounded(0.0002, 0.00001, 0.01, UnitType.Meter, nameof(IndexOffsetStep));
        private readonly BoundedValue<double> _depthOffsetStep = EquipmentValues.Bounded(0.0002, 0.00001, 0.01, UnitType.Meter, nameof(DepthOffsetStep));
        private readonly BoundedValue<double> _step = EquipmentValues.Bounded(0.0002, 0.00001, 0.01, UnitType.Meter, nameof(Step));
        private readonly BoundedValue<int> _indexOffsetCount = EquipmentValues.Bounded(1, 1, 10000, UnitType.None, nameof(IndexOffsetCount));
        private readonly BoundedValue<int> _depthOffsetCount = EquipmentValues.Bounded(1, 1, 10000, UnitType.None, nameof(DepthOffsetCount));
        private bool _isUpdating;

        /// <summary>
        /// Creates a zone 40 mm wide from 5 mm to 45 mm deep, on a 0.2 mm grid.
        /// </summary>
        public TotalFocusingMethodComputationZone()
        {
            _indexOffsetMinimum = EquipmentValues.Bounded(-0.02, -0.05, 0.05, UnitType.Meter, nameof(IndexOffsetMinimum));
            _indexOffsetMaximum = EquipmentValues.Bounded(0.02, -0.05, 0.05, UnitType.Meter, nameof(IndexOffsetMaximum));
            _depthOffsetMinimum = EquipmentValues.Bounded(0.005, 0.0, 0.1, UnitType.Meter, nameof(DepthOffsetMinimum));
            _depthOffsetMaximum = EquipmentValues.Bounded(0.045, 0.0, 0.1, UnitType.Meter, nameof(DepthOffsetMaximum));
            UpdateCounts();
            _scanOffset.ValueChanged += (sender, e) => ComputationZoneChanged?.Invoke();
            _indexOffsetMinimum.ValueChanged += (sender, e) => OnLimitChanged();
            _indexOffsetMaximum.ValueChanged += (sender, e) => OnLimitChanged();
            _depthOffsetMinimum.ValueChanged += (sender, e) => OnLimitChanged();
            _depthOffsetMaximum.ValueChanged += (sender, e) => OnLimitChanged();
            _indexOffsetStep.ValueChanged += (sender, e) => OnLimitChanged();
            _depthOffsetStep.ValueChanged += (sender, e) => OnLimitChanged();
            _step.ValueChanged += (sender, e) => OnStepChanged();
            _indexOffsetCount.ValueChanged += (sender, e) => OnCountChanged(_indexOffsetCount, _indexOffsetMinimum, _indexOffsetMaximum, _indexOffsetStep);
            _depthOffsetCount.ValueChanged += (sender, e) => OnCountChanged(_depthOffsetCount, _depthOffsetMinimum, _depthOffsetMaximum, _depthOffsetStep);
        }

        /// <summary>
        /// Raised when the zone changes.
        /// </summary>
        public event Action ComputationZoneChanged;

        /// <summary>
        /// Scan offset of the zone.
        /// </summary>
        public IBoundedValue<double> ScanOffset => _scanOffset;

        /// <summary>
        /// Smallest index offset of the zone.
        /// </summary>
        public IBoundedValue<double> IndexOffsetMinimum => _indexOffsetMinimum;

        /// <summary>
        /// Largest index offset of the zone.
        /// </summary>
        public IBoundedValue<double> IndexOffsetMaximum => _indexOffsetMaximum;

        /// <summary>
        /// Smallest index offset the probe can image.
        /// </summary>
        public IBoundedValue<double> VolumetricIndexOffsetMinimum => _volumetricIndexOffsetMinimum;

        /// <summary>
        /// Largest index offset the probe can image.
        /// </summary>
        public IBoundedValue<double> VolumetricIndexOffsetMaximum => _volumetricIndexOffsetMaximum;

        /// <summary>
        /// Distance between two columns of the grid.
        /// </summary>
        public IBoundedValue<double> IndexOffsetStep => _indexOffsetStep;

        /// <summary>
        /// Number of columns of the grid.
        /// </summary>
        public IBoundedValue<int> IndexOffsetCount => _indexOffsetCount;

        /// <summary>
        /// Smallest depth of the zone.
        /// </summary>
        public IBoundedValue<double> DepthOffsetMinimum => _depthOffsetMinimum;

        /// <summary>
        /// Largest depth of the zone.
        /// </summary>
        public IBoundedValue<double> DepthOffsetMaximum => _depthOffsetMaximum;

        /// <summary>
        /// Smallest depth the probe can image.
        /// </summary>
        public IBoundedValue<double> VolumetricDepthOffsetMinimum => _volumetricDepthOffsetMinimum;

        /// <summary>
        /// Largest depth the probe can image.
        /// </summary>
        public IBoundedValue<double> VolumetricDepthOffsetMaximum => _volumetricDepthOffsetMaximum;

        /// <summary>
        /// Distance between two rows of the grid.
        /// </summary>
        public IBoundedValue<double> DepthOffsetStep => _depthOffsetStep;

        /// <summary>
        /// Number of rows of the grid.
        /// </summary>
        public IBoundedValue<int> DepthOffsetCount => _depthOffsetCount;

        /// <summary>
        /// Resolution of the grid on both axes (setting it sets both steps).
        /// </summary>
        public IBoundedValue<double> Step => _step;

        /// <summary>
        /// Ok when the grid fits the instrument; a warning with the index offsets that fit otherwise.
        /// </summary>
        public IComputationZoneStatus GetStatus()
        {
            int columns = _indexOffsetCount.Value;
            int rows = _depthOffsetCount.Value;
            if ((long)columns * rows <= MaximumPointQuantity)
            {
                return new TotalFocusingMethodComputationZoneStatus(ZoneStatusType.Ok, string.Empty, new NumericValueData<double>(_indexOffsetMinimum.Value, UnitType.Meter),
                    new NumericValueData<double>(_indexOffsetMaximum.Value, UnitType.Meter));
            }

            int fittingColumns = Math.Max(1, MaximumPointQuantity / rows);
            double partialMaximum = _indexOffsetMinimum.Value + (fittingColumns - 1) * _indexOffsetStep.Value;
            return new TotalFocusingMethodComputationZoneStatus(ZoneStatusType.Warning, $"{columns * (long)rows} points: the instrument computes {MaximumPointQuantity}.",
                new NumericValueData<double>(_indexOffsetMinimum.Value, UnitType.Meter), new NumericValueData<double>(partialMaximum, UnitType.Meter));
        }

        /// <summary>
        /// Reduces the zone to the given index offsets.
        /// </summary>
        public void Adjust(NumericValueData<double> partialZoneMinIndex, NumericValueData<double> partialZoneMaxIndex)
        {
            _indexOffsetMinimum.Value = partialZoneMinIndex.Value.Convert(partialZoneMinIndex.Unit == UnitType.None ? UnitType.Meter : partialZoneMinIndex.Unit, UnitType.Meter);
            _indexOffsetMaximum.Value = partialZoneMaxIndex.Value.Convert(partialZoneMaxIndex.Unit == UnitType.None ? UnitType.Meter : partialZoneMaxIndex.Unit, UnitType.Meter);
        }

        private void OnLimitChanged()
        {
            if (_isUpdating)
            {
                return;
            }

            UpdateCounts();
            ComputationZoneChanged?.Invoke();
        }

        private void OnStepChanged()
        {
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;
            _indexOffsetStep.SetValue(_step.Value);
            _depthOffsetStep.SetValue(_step.Value);
            _isUpdating = false;
            OnLimitChanged();
        }

        private void OnCountChanged(BoundedValue<int> count, BoundedValue<double> minimum, BoundedValue<double> maximum, BoundedValue<double> step)
        {
            if (_isUpdating)
            {
                return;
            }

            _isUpdating = true;
            maximum.SetValue(minimum.Value + (count.Value - 1) * step.Value);
            _isUpdating = false;
            OnLimitChanged();
        }

        private void UpdateCounts()
        {
            _isUpdating = true;
            _indexOffsetCount.SetValue(Count(_indexOffsetMinimum.Value, _indexOffsetMaximum.Value, _indexOffsetStep.Value));
            _depthOffsetCount.SetValue(Count(_depthOffsetMinimum.Value, _depthOffsetMaximum.Value, _depthOffsetStep.Value));
            _isUpdating = false;
        }

        private static int Count(double minimum, double maximum, double step)
        {
            return step <= 0 ? 1 : Math.Max(1, (int)Math.Round((maximum - minimum) / step) + 1);
        }
    }
}
