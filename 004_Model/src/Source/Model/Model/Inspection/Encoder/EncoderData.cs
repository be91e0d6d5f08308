/*
 * Mutable holder for one encoder reading: its unit, value, raw position and whether it lies inside
 * the data area.
 */
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Inspection.Encoder
{
    public class EncoderData
    {
        public UnitType Unit { get; set; }
        public double Value { get; set; }
        public int RawEncoderPosition { get; set; }
        public bool IsInsideDataArea { get; set; }
    }
}
