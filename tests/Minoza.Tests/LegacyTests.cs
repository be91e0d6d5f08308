/*
 * Checks the conversion of legacy files. Each test writes a legacy file through LegacyJobs, with
 * key=value overrides on its setup and, for data, generated cycles. It then opens the file with
 * LegacyFileConverter as a current setup, or converts it into an X3 data file, and asserts either
 * the converted values or the error code that refuses it. The last test calls EnumsConverter
 * directly on single enum values and collects adjustments in a set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LegacyFileAdapter;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.Example;
using Minoza.FileAccess.LegacyFile;
using Minoza.Model.File;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Validation;
using Xunit;

namespace Minoza.Tests
{
    public class LegacyTests
    {
        /// <summary>
        /// Built once for the test class from a new GUID, so files from separate runs do not meet;
        /// nothing here deletes it.
        /// </summary>
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "minoza-tests", "legacy-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Returns the path so the test can hand it to the converter; cycles stays null when only
        /// the setup part is needed.
        /// </summary>
        private static string WriteLegacy(string name, string[] overrides, List<string> cycles = null)
        {
            string path = Path.Combine(Folder, name);
            LegacyJobs.WriteLegacyFile(path, overrides, cycles);
            return path;
        }

        [Fact]
        public void L1_LegacySetupOpensIntoTheCurrentSetupOrGivesWhyNot()
        {
            ILegacyFileConverter converter = new LegacyFileConverter();
            string path = WriteLegacy("setup.rdt", new[] { "SizingType=12" });

            // With SizingType=12 the open succeeds but reports exactly one adjustment, of the
            // sizing type.
            LegacyFileOpenResult result = converter.OpenSetup(path);

            Assert.Null(result.ErrorCode);
            Assert.Equal(AdjustmentType.SizingType, result.Adjustments.Single());
            Assert.Equal(2, result.Setup.Business.EncodingSetup.InspectionEncoderSetups.Count);
            Assert.Equal(0.005, result.Setup.Business.DataAreaSetup.ScanResolution, 9);
            Assert.Equal(LayoutType.UTAscan_CscanSized, result.Setup.Model.GeneralDisplay.CurrentLayout);
            // The single group gets four C-scan sources: gates A, B and I, then one with no gate.
            Assert.Equal(new GateID?[] { GateID.GateA, GateID.GateB, GateID.GateI, null },
                         result.Setup.Model.GroupSetups.GroupSetupList.Single().CScanSources.Select(s => s.Gate));
            Assert.Equal(8, converter.GetPreviewInfo(path).Preview.Length);

            // A refused open still returns a result, carrying the error code and no business
            // setup.
            LegacyFileOpenResult refused = converter.OpenSetup(WriteLegacy("technology.rdt", new[] { "Technology=7" }));
            Assert.Equal(LegacyConversionErrorCode.InvalidGroupTechnology, refused.ErrorCode);
            Assert.Null(refused.Setup.Business);
        }

        [Fact]
        public void L2_LegacyDataConvertsIntoAnX3FileOfItsCyclesAtTheirPositions()
        {
            // 30 scan positions of 5 mm: the patch is 30 wide although (0.145 m / 0.005 m) falls just below 29.
            string x3 = Path.Combine(Folder, "raster.odat");
            // 30 × 2 generated cycles over a patch whose index range ends at 1, so the X3 file
            // holds 60 positions up to (29, 1).
            string source = WriteLegacy("raster.rdt", new[] { "ScanEnd=145", "IndexEnd=1" }, LegacyJobs.MakeCycles(30, 2));

            Assert.Null(new LegacyFileConverter().OpenData(source, x3).ErrorCode);
            using (var file = new OdatFile())
            {
                file.Open(x3, RawCycleStreamMode.ReadOnly, FileMode.Open, false);
                Assert.Equal(60, file.GetAllPositions().Count);
                Assert.Equal(new Position(29, 1), file.GetPositionMax());
                Assert.Equal(PositionStatus.Existing, file.ReadAt(new Position(29, 0), out var cycle));
                Assert.Equal(29ul, cycle.Information.CycleId);
                // Zone 1 of the converted C-scan data holds NaN as its first peak position.
                Assert.True(float.IsNaN(cycle.CscanData.DiscreteMemoryZones[1][0].AbsolutePositionPeak));
                Assert.True(file.HasModelSetupSection() && file.HasBusinessSetupSection() && file.HasPreviewSection());
            }

            string refused = Path.Combine(Folder, "dgs.odat");
            // A DGS sizing type refuses the conversion.
            LegacyFileOpenResult dgs = new LegacyFileConverter().OpenData(WriteLegacy("dgs.rdt", new[] { "SizingType=eST_DGS" }, LegacyJobs.MakeCycles(5, 3)), refused);
            Assert.Equal(LegacyConversionErrorCode.DGSSizingCurveType, dgs.ErrorCode);
            // A refused conversion leaves no partial X3 file behind.
            Assert.False(File.Exists(refused));
        }

        [Fact]
        public void L3_LegacyEnumValuesMapToTheSetupsOrAreRefused()
        {
            // Each conversion adds its adjustments to this set; the three mappings below must add
            // none.
            var adjustments = new HashSet<AdjustmentType>();
            Assert.Equal(BusinessSetupHistory.V1_0R37.Setup.Enums.Technology.TECH_TOFD, EnumsConverter.ConvertGroupTechnology(Rdtiff._ETechnology.TECH_SNAPSCAN));
            Assert.Equal(ModelSetupHistory.V1_0R24.Setup.Enums.ReadingType.FlawSizeDyLower, EnumsConverter.ConvertReading(Rdtiff.tagEReading.E_READING_FLAW_SIZE_DY_L, adjustments));
            Assert.Equal(AscanGridColorType.Yellow, EnumsConverter.ConvertGridColor(9869055, adjustments));
            Assert.Empty(adjustments);

            // The AWS sizing type has no mapping, so the converter throws, and the exception
            // carries the same kind of error code the open methods report.
            var refused = Assert.Throws<ConversionException>(() => EnumsConverter.ConvertSizingType(Rdtiff.tagESizingType.E_SIZING_TYPE_AWS, adjustments));
            Assert.Equal(LegacyConversionErrorCode.InvalidSizingType, refused.GetErrorCode());
        }
    }
}
