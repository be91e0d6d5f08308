/*
 * Describes one weld joint preset: its template type and weld shape plus optional geometric
 * values, with flags and a combined ratio derived from which of those values are set.
 */
namespace Minoza.Model.Specimen
{
    public class WeldTemplate
    {
        public WeldTemplateType Type { get; }
        public WeldType WeldType { get; }
        public double? FillAngle { get; set; }
        public double? HotPassAngle { get; set; }
        public double? LandForCrossPenetrationHeight { get; set; }
        public double? HotPassHeightRatio { get; set; }
        public double? RootAngle { get; set; }
        public double? RootHeightRatio { get; set; }
        public double? Offset { get; set; }
        public double? HazWidth { get; set; }
        public double? CapHeight { get; set; }
        public double? CapWidth { get; set; }

        /// <summary>
        /// Only null counts as unset, so an offset of 0 still counts as having an offset.
        /// </summary>
        public bool HasOffset => Offset != null;
        /// <summary>
        /// Either root value being non-null counts; a RootAngle of 0.0, as in the Manual template,
        /// makes this true.
        /// </summary>
        public bool HasRoot => RootAngle != null || RootHeightRatio != null;

        /// <summary>
        /// Unset ratios count as 0, so a hot pass of 0.5 with no root ratio gives 0.5.
        /// </summary>
        public double TotalHeightRatio => HotPassHeightRatio.GetValueOrDefault() + RootHeightRatio.GetValueOrDefault();

        public WeldTemplate(WeldTemplateType templateType, WeldType weldType)
        {
            Type = templateType;
            WeldType = weldType;
        }
    }
}
