// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Data.Buffer;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// A scrolling two-dimensional buffer of amplitudes: one column along the scan axis per cycle, the oldest dropped when full.
    /// </summary>
    public sealed class CScanDataBuffer : ICScanDataBufferReader, ICScanDataBufferDirtyReader
    {
        private const double ScanStep = 1e-3;

        private readonly List<float[]> _columns = new List<float[]>();
        private readonly List<IUltrasoundData> _columnCycles = new List<IUltrasoundData>();
        private readonly DiscreteAxis _xAxis = new DiscreteAxis(UnitType.Meter, 0.0, 0.0, ScanStep);
        private readonly IReadOnlyAxis _amplitudeAxis = new DiscreteAxis(UnitType.Percent, 0.0, 100.0, 1.0);
        private int _capacity;
        private int _dirtyColumn = -1;
        private long _droppedColumnCount;

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanDataBuffer"/> class.
        /// </summary>
        /// <param name="capacity">The number of columns kept.</param>
        /// <param name="yAxis">The Y axis of the columns.</param>
        public CScanDataBuffer(int capacity, IReadOnlyDiscreteAxis yAxis)
        {
            _capacity = Math.Max(1, capacity);
            YAxis = yAxis;
        }

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis XAxis => _xAxis;

        /// <inheritdoc />
        public IReadOnlyDiscreteAxis YAxis { get; private set; }

        /// <inheritdoc />
        public DataType DataType => default(DataType);

        /// <inheritdoc />
        public bool IsCompressedOnX => false;

        /// <inheritdoc />
        public bool IsCompressedOnY => false;

        /// <inheritdoc />
        public bool IsScrollable => true;

        /// <inheritdoc />
        public ICScanDataBufferReader Reader => this;

        /// <inheritdoc />
        public bool IsDirty => _dirtyColumn >= 0;

        /// <inheritdoc />
        public int ScrolledAmount { get; private set; }

        /// <summary>
        /// Appends the column of a cycle.
        /// </summary>
        /// <param name="column">The amplitudes, one per cell of the Y axis.</param>
        /// <param name="cycle">The cycle.</param>
        /// <param name="capacity">The number of columns kept.</param>
        /// <param name="yAxis">The Y axis of the column.</param>
        public void Append(float[] column, IUltrasoundData cycle, int capacity, IReadOnlyDiscreteAxis yAxis)
        {
            if (yAxis.Count != YAxis.Count)
            {
                _columns.Clear();
                _columnCycles.Clear();
                _droppedColumnCount = 0;
            }

            YAxis = yAxis;
            _capacity = Math.Max(1, capacity);
            _columns.Add(column);
            _columnCycles.Add(cycle);
            while (_columns.Count > _capacity)
            {
                _columns.RemoveAt(0);
                _columnCycles.RemoveAt(0);
                ScrolledAmount++;
                _droppedColumnCount++;
            }

            _xAxis.ResizeStartRangeCount(_droppedColumnCount * ScanStep, (_columns.Count - 1) * ScanStep, _columns.Count);
            _dirtyColumn = _columns.Count - 1;
        }

        /// <inheritdoc />
        public IEnumerable<ITwoDimensionalPositionedCScanData> ReadRange(int firstX, int lastX, int firstY, int lastY)
        {
            for (int x = Math.Max(0, firstX); x <= Math.Min(lastX, _columns.Count - 1); x++)
            {
                float[] column = _columns[x];
                for (int y = Math.Max(0, firstY); y <= Math.Min(lastY, column.Length - 1); y++)
                {
                    yield return CreateData(x, y);
                }
            }
        }

        /// <inheritdoc />
        public IEnumerable<ITwoDimensionalPositionedCScanData> GetChangedData()
        {
            return _dirtyColumn < 0 ? new ITwoDimensionalPositionedCScanData[0] : ReadRange(_dirtyColumn, _dirtyColumn, 0, int.MaxValue);
        }

        /// <inheritdoc />
        public void ClearDirty()
        {
            _dirtyColumn = -1;
            ScrolledAmount = 0;
        }

        private ITwoDimensionalPositionedCScanData CreateData(int x, int y)
        {
            float value = _columns[x][y];
            var status = new CScanDataStatus
            {
                IsDetected = true,
                IsSynchronized = true,
                IsAmplitudeValid = true,
                IsSaturated = value >= 100f
            };
            return new PositionedCScanData(x, y, new CScanDatum(_columnCycles[x], value, status, _amplitudeAxis));
        }
    }
}
