/*
 * Maps an axis type to the unit its positions are expressed in; any axis type not listed in the
 * switch throws NotSupportedException.
 */
using BaseUtil.Net.Unit;

namespace Minoza.Model.Data
{
    public static class PositionUnitHelper
    {
        public static UnitType GetPositionUnit(AxisType axisType)
        {
            // Several axis types share a unit: XScan and Time both map to seconds, and the pipe
            // and custom axes all map to millimetres.
            switch (axisType)
            {
                case AxisType.XScan:
                    return UnitType.Second;

                case AxisType.YIndex:
                    return UnitType.Percent;

                case AxisType.XPipe:
                case AxisType.XCustom:
                case AxisType.YCustom:
                case AxisType.OtherPipe1:
                case AxisType.OtherPipe2:
                case AxisType.OtherPipe3:
                    return UnitType.Millimeter;

                case AxisType.X1Index:
                case AxisType.X2Index:
                    return UnitType.RadianPerMillimeterRev;

                case AxisType.Time:
                    return UnitType.Second;

                case AxisType.Frame:
                    return UnitType.Count;
            }

            throw new System.NotSupportedException($"AxisType not supported {axisType}");
        }
    }
}
