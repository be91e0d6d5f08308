/*
 * Reads a business zone of influence as a grid of positions and amplitudes addressed by row and
 * column. Positions are converted from meters into the current distance unit. Changes in the
 * business zone are raised again as Changed, with this object as sender.
 */
using System;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.FullMatrixCapture;
using Minoza.Model.Tool;
using BusinessUnits = Minoza.Model.Tool.Units;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal sealed class ZoneOfInfluence : IZoneOfInfluence
    {
        private readonly ITotalFocusingMethodZoneOfInfluence _businessZone;
        public event EventHandler Changed;

        public float MinAmplitude => (float) _businessZone.AmplitudeAxis.Start;
        public float AmplitudeRange => (float) _businessZone.AmplitudeAxis.Range;

        public int RowCount => _businessZone.Positions.GetLength(0);

        public int ColumnCount => _businessZone.Positions.GetLength(1);

        public double SensitivityIndex => _businessZone.SensitivityIndex;

        public bool NeedToRefresh
        {
            get { return _businessZone.NeedToRefresh; }
            set { _businessZone.NeedToRefresh = value; }
        }

        /// <summary>
        /// Only the constructor and this check accept a null business zone; every other member
        /// reads from it, so callers test IsValid first.
        /// </summary>
        public bool IsValid { get { return _businessZone != null; } }
        public ZoneOfInfluence(ITotalFocusingMethodZoneOfInfluence businessZone)
        {
            _businessZone = businessZone;

            if (_businessZone != null)
                _businessZone.ZoneOfInfluenceChanged += () => Changed?.Invoke(this, EventArgs.Empty);
        }

        public float GetPositionX(int rowIndex, int columnIndex)
        {
            // Index maps to X. With millimeters selected, an index of 0.012 m returns 12.
            return UnitUtils.Convert(_businessZone.Positions[rowIndex, columnIndex].Index, UnitType.Meter, BusinessUnits.Instance.DistanceUnitType.Value);
        }

        public float GetPositionY(int rowIndex, int columnIndex)
        {
            // Depth is negated so it points downward on Y: with millimeters selected, a depth of
            // 0.03 m gives -30.
            return UnitUtils.Convert(_businessZone.Positions[rowIndex, columnIndex].Depth, UnitType.Meter, BusinessUnits.Instance.DistanceUnitType.Value) * -1f;
        }

        public float GetPositionZ(int rowIndex, int columnIndex)
        {
            return UnitUtils.Convert(_businessZone.Positions[rowIndex, columnIndex].Scan, UnitType.Meter, BusinessUnits.Instance.DistanceUnitType.Value);
        }

        public double GetAmplitude(int rowIndex, int columnIndex)
        {
            return _businessZone.Amplitudes[rowIndex, columnIndex];
        }
    }
}
