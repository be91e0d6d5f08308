using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model;
using Minoza.Model.Specimen;
using BusinessPartType = Minoza.BusinessCore.Specimen.PartType;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the specimen and its weld (M11, M12), through the model a <see cref="ModelStart"/> runs.
    /// </summary>
    public static class ModelJobsSpecimen
    {
        /// <summary>
        /// M11: the specimen: a plate of the given thickness, a pipe of the given outer diameter and thickness, scanned
        /// axially, a bar of the given diameter (the plate is then read-only: a thickness given to it is refused), then the
        /// material chosen by key and its velocity raised by 100 m/s; each step as the model shows it and as the engine's
        /// specimen holds it. Distances are in the model's distance unit (mm). Returns the lines printed.
        /// </summary>
        public static List<string> Specimen(string rootFolder, double plateThickness, double pipeDiameter, double pipeThickness, double barDiameter, string materialKey)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    ISpecimen specimen = controller.Specimen;
                    lines.Add($"specimen: {Name(specimen.PartType.Value)} of [{string.Join(", ", specimen.PartType.AvailableValues.Select(Name))}], material {specimen.CurrentMaterial.Name.Value} " +
                              $"({specimen.Material.AvailableValues.Count} materials); {Engine(start)}");

                    specimen.Plate.Thickness.Value = plateThickness;
                    lines.Add($"plate: thickness {Show(specimen.Plate.Thickness)}, width {Show(specimen.Plate.Width)}, length {Show(specimen.Plate.Length)}; {Engine(start)}");

                    specimen.PartType.Value = PartType.Pipe;
                    specimen.Pipe.OuterDiameter.Value = pipeDiameter;
                    specimen.Pipe.Thickness.Value = pipeThickness;
                    lines.Add($"pipe: outer radius {Show(specimen.Pipe.OuterRadius)}, thickness {Show(specimen.Pipe.Thickness)}, inner radius {Show(specimen.Pipe.InnerRadius)}, " +
                              $"scan {Name(specimen.Pipe.ScanOrientation.Value)}, axial {specimen.IsAxial()}; {Engine(start)}");
                    specimen.Pipe.ScanOrientation.Value = ScanOrientation.Axial;
                    lines.Add($"pipe scanned {Name(specimen.Pipe.ScanOrientation.Value)}: axial {specimen.IsAxial()}");

                    specimen.PartType.Value = PartType.Bar;
                    specimen.Bar.Diameter.Value = barDiameter;
                    lines.Add($"bar: diameter {Show(specimen.Bar.Diameter)}, radius {Show(specimen.Bar.Radius)}, scan {Name(specimen.Bar.ScanOrientation.Value)}; " +
                              $"editable: plate {!specimen.Plate.Thickness.IsReadOnly}, pipe {!specimen.Pipe.Thickness.IsReadOnly}, bar {!specimen.Bar.Diameter.IsReadOnly}; {Engine(start)}");
                    specimen.Plate.Thickness.Value = plateThickness * 2;
                    lines.Add($"plate thickness set to {plateThickness * 2} on a bar: refused (read-only), it stays {Show(specimen.Plate.Thickness)}");

                    specimen.Material.Value = specimen.Material.AvailableValues.First(m => m.Key.Value == materialKey);
                    IMaterial material = specimen.CurrentMaterial;
                    lines.Add($"material {material.Name.Value}: longitudinal {Show(material.LongitudinalWaveVelocity)}, shear {Show(material.ShearWaveVelocity)} " +
                              $"(has shear {material.HasShearVelocity.Value}), density {Show(material.Density)}; {Engine(start)}");
                    material.LongitudinalWaveVelocity.Value += 100;
                    lines.Add($"longitudinal velocity raised: {Show(material.LongitudinalWaveVelocity)}; {Engine(start)}");
                });
            }
            return lines;
        }

        /// <summary>
        /// Writes the DXF files of the weld job into <paramref name="folder"/>, in millimetres: a V groove of the given depth
        /// and top width (two lines and a root arc), a closed cap (a closed light polyline), an ellipse, and a file with no
        /// entity. Returns their paths.
        /// </summary>
        public static string[] WriteWeldProfiles(string folder, double depth, double topWidth)
        {
            string Number(double value) => value.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string Line(double x1, double y1, double x2, double y2) =>
                $"0\nLINE\n8\nWELD\n10\n{Number(x1)}\n20\n{Number(y1)}\n30\n0\n11\n{Number(x2)}\n21\n{Number(y2)}\n31\n0\n";
            string File(string entities) => "0\nSECTION\n2\nHEADER\n9\n$INSUNITS\n70\n4\n0\nENDSEC\n0\nSECTION\n2\nENTITIES\n" + entities + "0\nENDSEC\n0\nEOF\n";
            double half = topWidth / 2;
            var files = new[]
            {
                Tuple.Create("groove.dxf", File(Line(-half, depth, -1, 0) + Line(1, 0, half, depth) + "0\nARC\n8\nROOT\n10\n0\n20\n0\n30\n0\n40\n1\n50\n180\n51\n360\n")),
                Tuple.Create("cap.dxf", File($"0\nLWPOLYLINE\n8\nCAP\n90\n4\n70\n1\n10\n{Number(-half)}\n20\n0\n10\n{Number(half)}\n20\n0\n10\n{Number(half - 1)}\n20\n2\n10\n{Number(1 - half)}\n20\n2\n")),
                Tuple.Create("ellipse.dxf", File($"0\nELLIPSE\n8\nPORE\n10\n0\n20\n{Number(depth / 2)}\n30\n0\n11\n2\n21\n0\n31\n0\n40\n0.5\n41\n0\n42\n6.283185307179586\n")),
                Tuple.Create("empty.dxf", File(string.Empty))
            };
            return files.Select(file =>
            {
                string path = System.IO.Path.Combine(folder, file.Item1);
                System.IO.File.WriteAllText(path, file.Item2);
                return path;
            }).ToArray();
        }

        /// <summary>
        /// M12: the plate's weld: switched on (the default template), then each template the weld offers with its sections
        /// as the model and the engine's weld hold them, a HAZ width and a fill angle given; then the custom weld overlay
        /// built from DXF files made here (lines and an arc, a closed polyline, an ellipse), scaled, moved, turned, flipped
        /// and reset, and a DXF file with no entity refused. Returns the lines printed.
        /// </summary>
        public static List<string> Weld(string rootFolder, double plateThickness, double grooveDepth, double grooveWidth)
        {
            var lines = new List<string>();
            using (var start = ModelStart.Create(rootFolder))
            {
                string[] profiles = WriteWeldProfiles(start.RootFolder, grooveDepth, grooveWidth);
                start.Run(() =>
                {
                    ISpecimen specimen = start.Controller.Specimen;
                    specimen.Plate.Thickness.Value = plateThickness;
                    specimen.Plate.HasWeld.Value = true;
                    IWeld weld = specimen.Plate.Weld.Value;
                    lines.Add($"plate {Show(specimen.Plate.Thickness)} with a weld: {Describe(weld)}");
                    // The choice lists each name of the template enumeration, synonyms too: each template once here.
                    lines.Add($"templates: {weld.Template.AvailableValues.Count} choices, {weld.Template.AvailableValues.Distinct().Count()} templates");
                    foreach (WeldTemplateType template in weld.Template.AvailableValues.Distinct().ToList())
                    {
                        weld.Template.Value = template;
                        lines.Add($"{Name(weld.Template.Value)}: {Describe(weld)}; {EngineWeld(start)}");
                    }

                    weld.HazWidth.Value = 12;
                    weld.Fill.Angle.Value = 5;
                    weld.Fill.Height.Value = 4;
                    lines.Add($"HAZ width 12, fill angle 5 and height 4 given: HAZ {Show(weld.HazWidth)}, fill {Show(weld.Fill.Angle)} {Show(weld.Fill.Height)}; {EngineWeld(start)}");

                    ICustomWeldOverlay overlay = specimen.CustomWeldOverlay;
                    foreach (string profile in profiles)
                    {
                        var result = overlay.TryBuildFromDxfFile(profile);
                        lines.Add($"{System.IO.Path.GetFileName(profile)}: {result.Result}, valid {overlay.HaveValidOverlay.Value}, {overlay.Segments.Count} segments " +
                                  $"[{string.Join(", ", overlay.Segments.GroupBy(segment => segment.GetType().Name).Select(g => $"{g.Count()} {g.Key}"))}], " +
                                  $"width {Show(overlay.Width)}, thickness {Show(overlay.Thickness)}{(overlay.Segments.Count > 0 ? ", first point " + Point(overlay.Segments[0].FirstPoint, overlay) : string.Empty)}");
                    }

                    overlay.TryBuildFromDxfFile(profiles[0]);
                    overlay.Scale.Value = 50;
                    lines.Add($"{System.IO.Path.GetFileName(profiles[0])} scaled 50 %: width {Show(overlay.Width)}, thickness {Show(overlay.Thickness)}, first point {Point(overlay.Segments[0].FirstPoint, overlay)}");
                    overlay.TranslateX.Value = 5;
                    overlay.TranslateY.Value = 2;
                    lines.Add($"moved 5, 2: first point {Point(overlay.Segments[0].FirstPoint, overlay)}");
                    overlay.RotationAngle.Value = 90;
                    lines.Add($"turned 90 deg: first point {Point(overlay.Segments[0].FirstPoint, overlay)}");
                    overlay.FlipHorizontal();
                    lines.Add($"flipped horizontally: first point {Point(overlay.Segments[0].FirstPoint, overlay)}");
                    overlay.FlipVertical();
                    lines.Add($"flipped vertically: first point {Point(overlay.Segments[0].FirstPoint, overlay)}");
                    overlay.ResetTransform();
                    lines.Add($"transform reset: scale {overlay.Scale.Value} %, rotation {overlay.RotationAngle.Value}, first point {Point(overlay.Segments[0].FirstPoint, overlay)}");
                    overlay.ResetOverlay();
                    lines.Add($"overlay reset: valid {overlay.HaveValidOverlay.Value}, {overlay.Segments.Count} segments");
                });
            }
            return lines;
        }

        private static string Point(FoundationCLI.Geometry3D.Point point, ICustomWeldOverlay overlay)
        {
            var moved = point.Transform(overlay.TransformationMatrix.Value);
            return $"({Math.Round(moved.Y, 3)}, {Math.Round(moved.Z, 3)})";
        }

        private static string Describe(IWeld weld)
        {
            return $"template {Name(weld.Template.Value)}, {(weld.Type.Value == WeldType.VShape ? "V" : "X")} shape, {weld.Symmetry.Value}, offset {weld.HasOffset.Value} {Show(weld.Offset)}, HAZ {Show(weld.HazWidth)}, " +
                   $"fill {Show(weld.Fill.Angle)} {Show(weld.Fill.Height)}, hot pass {Show(weld.HotPass.Angle)} {Show(weld.HotPass.Height)}, land {Show(weld.LandForCrossPenetration.Height)}, " +
                   $"root {weld.HasRoot.Value} {Show(weld.Root.Angle)} {Show(weld.Root.Height)}, caps {Show(weld.UpperCap.Height)}/{Show(weld.LowerCap.Height)}";
        }

        // The weld the engine's plate holds.
        private static string EngineWeld(ModelStart start)
        {
            var weld = start.Engine.BusinessCore.Specimen.Value.Plate.Weld;
            return weld == null ? "engine: no weld" : $"engine: {weld.Type.Value}, fill {weld.Fill.Angle.Value} deg {weld.Fill.Height.Value}, hot pass {weld.HotPass.Angle.Value} deg {weld.HotPass.Height.Value}, root {weld.Root.Height.Value}";
        }

        // The weld template enumeration has synonyms: its own name is not the one printed.
        private static string Name(WeldTemplateType template)
        {
            switch (template)
            {
                case WeldTemplateType.SingleV0: return "SingleV0";
                case WeldTemplateType.SingleVRoot: return "SingleVRoot";
                case WeldTemplateType.SingleU0: return "SingleU0";
                case WeldTemplateType.SingleURoot: return "SingleURoot";
                case WeldTemplateType.DoubleV0: return "DoubleV0";
                case WeldTemplateType.DoubleVRoot: return "DoubleVRoot";
                default: return template.ToString();
            }
        }

        /// <summary>A numeric property's value with its unit.</summary>
        public static string Show(INumericProperty<double> property)
        {
            return $"{Math.Round(property.Value, 4)} {Unit(property.Unit)}";
        }

        // The unit enumeration has synonyms: its own name is not the one printed.
        private static string Unit(UnitType unit)
        {
            switch (unit)
            {
                case UnitType.Meter: return "m";
                case UnitType.Millimeter: return "mm";
                case UnitType.Inch: return "in";
                case UnitType.MeterPerSecond: return "m/s";
                case UnitType.Degree: return "deg";
                case UnitType.Percent: return "%";
                case UnitType.Density: return "g/cm3";
                default: return $"(unit {(int)unit})";
            }
        }

        // The part type enumeration has synonyms: its own name is not the one printed.
        private static string Name(PartType partType)
        {
            return partType == PartType.Plate ? "plate" : partType == PartType.Pipe ? "pipe" : partType == PartType.Bar ? "bar" : ((int)partType).ToString();
        }

        private static string Name(ScanOrientation orientation)
        {
            return orientation == ScanOrientation.Axial ? "axial" : "circumferential";
        }

        // The specimen the engine holds.
        private static string Engine(ModelStart start)
        {
            var specimen = start.Engine.BusinessCore.Specimen.Value;
            switch (specimen.PartType.Value)
            {
                case BusinessPartType.Plate:
                    return $"engine: plate {specimen.Plate.Thickness.Value} thick, {specimen.Plate.MaterialClass.Key.Value} at {specimen.Plate.MaterialClass.LongitudinalVelocity.Value}";
                case BusinessPartType.Pipe:
                    return $"engine: pipe of outer radius {specimen.Pipe.OuterRadius.Value}, {specimen.Pipe.Thickness.Value} thick, {specimen.Pipe.MaterialClass.Key.Value}";
                case BusinessPartType.Bar:
                    return $"engine: bar of radius {specimen.Bar.Radius.Value}, {specimen.Bar.MaterialClass.Key.Value} at {specimen.Bar.MaterialClass.LongitudinalVelocity.Value}";
                default:
                    return $"engine: {specimen.PartType.Value}";
            }
        }
    }
}
