// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The zone of influence over a computation zone: a grid across the zone whose amplitude falls off with the distance
    /// from the zone centre; computed again when the zone changes.
    /// </summary>
    public sealed class TotalFocusingMethodZoneOfInfluence : ITotalFocusingMethodZoneOfInfluence
    {
        private const int GridSize = 11;
        private readonly ITotalFocusingMethodComputationZone _computationZone;

        /// <summary>
        /// Creates the zone of influence of a computation zone.
        /// </summary>
        public TotalFocusingMethodZoneOfInfluence(ITotalFocusingMethodComputationZone computationZone)
        {
            _computationZone = computationZone;
            Compute();
            _computationZone.ComputationZoneChanged += OnComputationZoneChanged;
        }

        /// <summary>
        /// Raised when the zone is computed again.
        /// </summary>
        public event Action ZoneOfInfluenceChanged;

        /// <summary>
        /// Positions of the grid (metres), by row and column.
        /// </summary>
        public VolumePosition[,] Positions { get; private set; }

        /// <summary>
        /// Amplitude at each position of the grid (from 0 to 1), by row and column.
        /// </summary>
        public double[,] Amplitudes { get; private set; }

        /// <summary>
        /// Range of the amplitudes.
        /// </summary>
        public IReadOnlyAxis AmplitudeAxis { get; private set; }

        /// <summary>
        /// Mean amplitude over the grid.
        /// </summary>
        public double SensitivityIndex { get; private set; }

        /// <summary>
        /// Whether the view of the zone must be drawn again.
        /// </summary>
        public bool NeedToRefresh { get; set; }

        private void OnComputationZoneChanged()
        {
            Compute();
            ZoneOfInfluenceChanged?.Invoke();
        }

        private void Compute()
        {
            double indexMinimum = _computationZone.IndexOffsetMinimum.Value;
            double indexMaximum = _computationZone.IndexOffsetMaximum.Value;
            double depthMinimum = _computationZone.DepthOffsetMinimum.Value;
            double depthMaximum = _computationZone.DepthOffsetMaximum.Value;
            double halfWidth = Math.Max(1e-9, (indexMaximum - indexMinimum) / 2);
            double halfHeight = Math.Max(1e-9, (depthMaximum - depthMinimum) / 2);
            var positions = new VolumePosition[GridSize, GridSize];
            var amplitudes = new double[GridSize, GridSize];
            for (int row = 0; row < GridSize; row++)
            {
                for (int column = 0; column < GridSize; column++)
                {
                    double index = indexMinimum + column * (indexMaximum - indexMinimum) / (GridSize - 1);
                    double depth = depthMinimum + row * (depthMaximum - depthMinimum) / (GridSize - 1);
                    positions[row, column] = new VolumePosition { Scan = (float)_computationZone.ScanOffset.Value, Index = (float)index, Depth = (float)depth };
                    double u = (index - (indexMinimum + halfWidth)) / halfWidth;
                    double v = (depth - (depthMinimum + halfHeight)) / halfHeight;
                    amplitudes[row, column] = Math.Exp(-(u * u + v * v));
                }
            }

            Positions = positions;
            Amplitudes = amplitudes;
            double minimum = amplitudes.Cast<double>().Min();
            double maximum = amplitudes.Cast<double>().Max();
            AmplitudeAxis = new DiscreteAxis(UnitType.None, minimum, maximum - minimum, (maximum - minimum) / 100);
            SensitivityIndex = amplitudes.Cast<double>().Average();
            NeedToRefresh = true;
        }
    }
}
