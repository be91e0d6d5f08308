/*
 * Checks that specimen settings made on the model reach the engine's specimen: plate, pipe and bar
 * geometry, material, weld templates, and a custom weld overlay built from DXF profile files.
 * Diameters entered on the model arrive in the engine as radii. A write to a part other than the
 * current one leaves the value unchanged. DXF files declaring inch or centimetre units are
 * converted into the overlay's millimetres.
 */
using System;
using System.IO;
using System.Linq;
using Minoza.BusinessCore.Workflow;
using Minoza.Example;
using Minoza.Model.Specimen;
using Xunit;
using BusinessPartType = Minoza.BusinessCore.Specimen.PartType;
using BusinessWeldType = Minoza.BusinessCore.Specimen.WeldType;

namespace Minoza.Tests
{
    [Collection("Model")]
    public class SpecimenTests
    {
        private static ModelStart Start()
        {
            return ModelStart.Create(Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void M11_PlatePipeBarAndMaterialGoIntoTheEngineAndOnlyTheCurrentPartIsEditable()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    ISpecimen specimen = start.Controller.Specimen;
                    var engine = start.Engine.BusinessCore.Specimen;
                    // Plate is the current part, so its thickness reaches the engine plate.
                    specimen.Plate.Thickness.Value = 12.5;
                    Assert.Equal(12.5, engine.Value.Plate.Thickness.Value);

                    specimen.PartType.Value = PartType.Pipe;
                    specimen.Pipe.OuterDiameter.Value = 168.3;
                    specimen.Pipe.ScanOrientation.Value = ScanOrientation.Axial;
                    Assert.Equal(BusinessPartType.Pipe, engine.Value.PartType.Value);
                    // An outer diameter of 168.3 reaches the engine as radius 84.15.
                    Assert.Equal(84.15, engine.Value.Pipe.OuterRadius.Value, 6);
                    Assert.True(specimen.IsAxial());

                    specimen.PartType.Value = PartType.Bar;
                    specimen.Bar.Diameter.Value = 50;
                    // With Bar current, the plate thickness write leaves it at 12.5, and the bar
                    // diameter 50 reaches the engine as radius 25.
                    specimen.Plate.Thickness.Value = 30;
                    Assert.Equal(25, engine.Value.Bar.Radius.Value, 6);
                    Assert.Equal(12.5, specimen.Plate.Thickness.Value);

                    // The chosen material and its changed velocity reach the engine bar's material
                    // class.
                    specimen.Material.Value = specimen.Material.AvailableValues.First(m => m.Key.Value == "Aluminium");
                    specimen.CurrentMaterial.LongitudinalWaveVelocity.Value = 6400;
                    Assert.Equal("Aluminium", engine.Value.Bar.MaterialClass.Key.Value);
                    Assert.Equal(6400, engine.Value.Bar.MaterialClass.LongitudinalVelocity.Value);
                });
            }
        }

        [Fact]
        public void M12_TemplatesSetTheEngineWeldAndTheDxfProfileLoadsTransformsAndAnEmptyOneIsRefused()
        {
            using (var start = Start())
            {
                // Profile 0 is expected to load with three segments and width 16, profile 1 with
                // four segments, and profile 3 to be refused.
                string[] profiles = ModelJobsSpecimen.WriteWeldProfiles(start.RootFolder, 18, 16);
                start.Run(() =>
                {
                    ISpecimen specimen = start.Controller.Specimen;
                    specimen.Plate.Thickness.Value = 20;
                    specimen.Plate.HasWeld.Value = true;
                    IWeld weld = specimen.Plate.Weld.Value;
                    var engineWeld = start.Engine.BusinessCore.Specimen.Value.Plate.Weld;
                    // With plate thickness 20, SingleVRoot gives the engine weld a hot pass and a
                    // root of height 9 each.
                    weld.Template.Value = WeldTemplateType.SingleVRoot;
                    Assert.Equal(9, engineWeld.HotPass.Height.Value, 6);
                    Assert.Equal(9, engineWeld.Root.Height.Value, 6);
                    // DoubleV0 becomes the engine's XShape weld and has no root.
                    weld.Template.Value = WeldTemplateType.DoubleV0;
                    Assert.Equal(BusinessWeldType.XShape, engineWeld.Type.Value);
                    Assert.False(weld.HasRoot.Value);

                    ICustomWeldOverlay overlay = specimen.CustomWeldOverlay;
                    Assert.Equal(DxfResult.ResultType.Success, overlay.TryBuildFromDxfFile(profiles[0]).Result);
                    Assert.Equal(3, overlay.Segments.Count);
                    Assert.Equal(16, overlay.Width.Value, 6);
                    // Scale 50 halves the width from 16 to 8. With TranslateX 5, the first point
                    // maps to Y 1, and ResetTransform brings it back to Y -8.
                    overlay.Scale.Value = 50;
                    overlay.TranslateX.Value = 5;
                    var moved = overlay.Segments[0].FirstPoint.Transform(overlay.TransformationMatrix.Value);
                    Assert.Equal(1, moved.Y, 6);
                    Assert.Equal(8, overlay.Width.Value, 6);
                    overlay.ResetTransform();
                    Assert.Equal(-8, overlay.Segments[0].FirstPoint.Transform(overlay.TransformationMatrix.Value).Y, 6);

                    Assert.Equal(DxfResult.ResultType.Success, overlay.TryBuildFromDxfFile(profiles[1]).Result);
                    Assert.Equal(4, overlay.Segments.Count);
                    // An invalid profile is refused and leaves the overlay without a valid shape.
                    Assert.Equal(DxfResult.ResultType.ErrorInvalidDxf, overlay.TryBuildFromDxfFile(profiles[3]).Result);
                    Assert.False(overlay.HaveValidOverlay.Value);

                    // A profile drawn in inches: the arc's radius is converted with its centre, into the overlay's unit (mm).
                    string inches = Path.Combine(start.RootFolder, "inches.dxf");
                    // INSUNITS 1 marks inches, and one ARC on layer ROOT has centre (1, 0) and
                    // radius 1. Its first point's Y of -25.4 is one inch in millimetres.
                    File.WriteAllText(inches, "0\nSECTION\n2\nHEADER\n9\n$INSUNITS\n70\n1\n0\nENDSEC\n0\nSECTION\n2\nENTITIES\n" +
                                          "0\nARC\n8\nROOT\n10\n1\n20\n0\n30\n0\n40\n1\n50\n180\n51\n360\n0\nENDSEC\n0\nEOF\n");
                    Assert.Equal(DxfResult.ResultType.Success, overlay.TryBuildFromDxfFile(inches).Result);
                    Assert.Equal(-25.4, overlay.Segments[0].FirstPoint.Y, 5);
                    // The same in centimetres.
                    string centimetres = Path.Combine(start.RootFolder, "centimetres.dxf");
                    // INSUNITS 5 marks centimetres, so the same point's Y becomes -10, one
                    // centimetre in millimetres.
                    File.WriteAllText(centimetres, File.ReadAllText(inches).Replace("$INSUNITS\n70\n1\n", "$INSUNITS\n70\n5\n"));
                    Assert.Equal(DxfResult.ResultType.Success, overlay.TryBuildFromDxfFile(centimetres).Result);
                    Assert.Equal(-10, overlay.Segments[0].FirstPoint.Y, 5);
                });
            }
        }
    }
}
