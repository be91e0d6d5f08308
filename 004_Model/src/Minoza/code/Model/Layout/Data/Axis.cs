/*
 * Holds one axis as start, end, range and unit; Empty is a shared zero-length axis with a null
 * unit.
 */
namespace Minoza.Model.Layout.Data
{
    using BaseUtil.Net.Unit;

    internal class Axis : IAxis
    {
        public static Axis Empty;

        static Axis()
        {
            Empty = CreateStartEnd(0, 0, UnitType.Null);
        }

        public double End { get; set; }

        public double Range { get; set; }

        public double Start { get; set; }

        public UnitType Unit { get; set; }

        public static Axis CreateStartEnd(double start, double end, UnitType unit)
        {
            // Range is set once here as end minus start, e.g. start 2 and end 10 give a Range of
            // 8.
            return new Axis { Start = start, End = end, Range = end - start, Unit = unit};
        }
    }
}
