/*
 * Mutable axis whose Range is derived as End minus Start. Create and ChangeStartAndEnd recompute
 * it. For example, start 10 and end 60 give 50, and reversed limits give a negative range.
 */
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Layout.Data
{
    internal class StandaloneAxis : IAxis
    {
        public double Start { get; private set; }
        public double End { get; private set; }
        public double Range { get; private set; }
        public UnitType Unit { get; private set; }

        public static StandaloneAxis Create(UnitType unit, double start, double end)
        {
            var axis = new StandaloneAxis()
            {
                Unit = unit,
                Start = start,
                End = end
            };
            axis.UpdateRange();
            return axis;
        }

        public void ChangeStartAndEnd(double start, double end)
        {
            Start = start;
            End = end;
            UpdateRange();
        }

        public void UpdateRange()
        {
            Range = End - Start;
        }
    }
}
