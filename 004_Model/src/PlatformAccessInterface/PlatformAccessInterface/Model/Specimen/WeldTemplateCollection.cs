/*
 * Holds a fixed set of weld templates and looks them up either by template type or by weld shape
 * plus offset and root flags. The list has one entry per template type, so FromType finds exactly
 * one match for any of those seven types and throws InvalidOperationException for any other.
 * FromParameters returns the first match in list order, or null when none matches, for example an
 * XShape with an offset.
 */
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Specimen
{
    internal static class WeldTemplateCollection
    {
        public static WeldTemplate FromType(WeldTemplateType templateType)
        {
            // Single throws if no template, or more than one, has the requested type.
            return _templates.Single(template => template.Type == templateType);
        }

        public static WeldTemplate FromParameters(WeldType weldType, bool hasOffset, bool hasRoot)
        {
            // Ties resolve by list order: Manual has a non-null RootAngle of 0.0, so its key
            // (VShape, no offset, root) equals that of SingleVRoot, which comes first; Manual is
            // therefore reachable only through FromType.
            return _templates.FirstOrDefault(
                template => template.WeldType == weldType && template.HasOffset == hasOffset &&
                            template.HasRoot == hasRoot);
        }

        /// <summary>
        /// Keys seen by FromParameters: SingleV0 (VShape, no offset, no root), SingleVRoot (VShape,
        /// root), SingleU0 (VShape, offset), SingleURoot (VShape, offset, root), DoubleV0 (XShape,
        /// neither), DoubleVRoot (XShape, root); each entry's CapHeight of 2.0 is read by WeldCap
        /// as millimetres.
        /// </summary>
        private static readonly List<WeldTemplate> _templates = new List<WeldTemplate>
                                {
                                      new WeldTemplate(WeldTemplateType.SingleV0, WeldType.VShape)
                                        {
                                            // Unset properties stay null. Here TotalHeightRatio is
                                            // 1.0 from the hot pass alone, SingleVRoot splits it
                                            // 0.5 + 0.5, and DoubleVRoot gives 0.230769 + 0.153846
                                            // = 0.384615.
                                            FillAngle = 0.0,
                                            HotPassAngle = 30,
                                            HotPassHeightRatio = 1.0,
                                            LandForCrossPenetrationHeight = 2,
                                            CapHeight = 2.0
                                        }
                                    ,    new WeldTemplate(WeldTemplateType.SingleVRoot, WeldType.VShape)
                                        {
                                            FillAngle = 0.0,
                                            HotPassAngle = 30,
                                            HotPassHeightRatio = 0.5,
                                            LandForCrossPenetrationHeight = 2,
                                            RootAngle = 30,
                                            RootHeightRatio = 0.5,
                                            CapHeight = 2.0
                                        }
                                    ,    new WeldTemplate(WeldTemplateType.SingleU0, WeldType.VShape)
                                        {
                                            FillAngle = 0.0,
                                            HotPassAngle = 30,
                                            HotPassHeightRatio = 1.0,
                                            LandForCrossPenetrationHeight = 2,
                                            RootAngle = null,
                                            RootHeightRatio = null,
                                            Offset = 2,
                                            CapHeight = 2.0
                                        }
                                    ,    new WeldTemplate(WeldTemplateType.SingleURoot, WeldType.VShape)
                                        {
                                            FillAngle = 0.0,
                                            HotPassAngle = 30,
                                            HotPassHeightRatio = 0.5,
                                            LandForCrossPenetrationHeight = 2,
                                            RootAngle = 30,
                                            RootHeightRatio = 0.5,
                                            Offset = 2,
                                            CapHeight = 2.0
                                        }
                                    ,    new WeldTemplate(WeldTemplateType.DoubleV0, WeldType.XShape)
                                        {
                                            FillAngle = 0.0,
                                            HotPassHeightRatio = 0.230769,
                                            LandForCrossPenetrationHeight = 2.0,
                                            CapHeight = 2.0
                                        }
                                    ,    new WeldTemplate(WeldTemplateType.DoubleVRoot, WeldType.XShape)
                                        {
                                            FillAngle = 0.0,
                                            HotPassHeightRatio = 0.230769,
                                            LandForCrossPenetrationHeight = 2.0,
                                            RootAngle = 30,
                                            RootHeightRatio = 0.153846,
                                            CapHeight = 2.0
                                        }
                                    ,    new WeldTemplate(WeldTemplateType.Manual, WeldType.VShape)
                                        {
                                            FillAngle = 0.0,
                                            HotPassHeightRatio = 0.0,
                                            LandForCrossPenetrationHeight = 0.0,
                                            RootAngle = 0.0,
                                            RootHeightRatio = 0.0,
                                            CapHeight = 2.0
                                        }
                                };
    }
}
