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
