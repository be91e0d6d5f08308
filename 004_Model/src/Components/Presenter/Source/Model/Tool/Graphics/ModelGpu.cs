/*
 * Exposes the column and row counts of a data area's scan and index axes. Both counts are read at
 * construction, and each is refreshed when its axis raises Changed. A percentage-mode property
 * passed in from outside is exposed alongside them.
 */
using System;
using BaseUtil.Net.Data;
using BaseUtil.Net.Math;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;

namespace Minoza.Model.Tool
{
    internal class ModelGpu : IModelGpu
    {
        private readonly IDataArea _dataArea;

        public INumericProperty<double> PercentageMode { get; private set; }

        public int ColumnQuantity { get; private set; }

        public int RowQuantity { get; private set; }

        public ModelGpu(INumericProperty<double> percentageMode, IDataArea dataArea)
        {
            PercentageMode = percentageMode;
            // Percentage mode is already stored when this throws; only a null data area is
            // rejected.
            if (dataArea == null)
            {
                throw new ArgumentNullException("dataArea");
            }
            
            _dataArea = dataArea;
            ColumnQuantity = _dataArea.ScanAxis.Count;
            RowQuantity = _dataArea.IndexAxis.Count;

            _dataArea.ScanAxis.Changed += OnScanAxisChanged;
            _dataArea.IndexAxis.Changed += OnIndexAxisChanged;
        }

        /// <summary>
        /// The event argument is ignored and the count is reread from the axis.
        /// </summary>
        private void OnScanAxisChanged(object uselessParameter)
        {
            ColumnQuantity = _dataArea.ScanAxis.Count;
        }

        private void OnIndexAxisChanged(object uselessParameter)
        {
            RowQuantity = _dataArea.IndexAxis.Count;
        }
    }
}
