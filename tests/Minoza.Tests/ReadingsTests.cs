/*
 * Checks sizing curves, readings, cursors and indications by changing the model, feeding cycles
 * through the engine and reading the results back. Cycles come either from Publish, which pushes
 * them straight through the engine's DataPipeline after acquisition starts, or from
 * ModelFileJobs.Record. Reading fetches a reading inside start.Run so that assertions can be made
 * outside it. Curves are set directly on the first engine context, and the shown A-scan curve is
 * compared with them.
 */
using System;
using System.IO;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Pipeline;
using Minoza.Example;
using Minoza.Model;
using Minoza.Model.Data;
using Minoza.Model.Indication;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Reading;
using Minoza.Model.UltrasoundTechnology.Sizing;
using Xunit;
using ScanType = Minoza.Model.Layout.ScanType;

namespace Minoza.Tests
{
    /// <summary>
    /// The sizing curves, readings, cursors and indications (M25-M28) through the model the start creates.
    /// </summary>
    [Collection("Model")]
    public class ReadingsTests
    {
        private static string NewFolder()
        {
            return Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// Pushes count cycles by casting the engine's pipeline to DataPipeline. Callers use it
        /// after StartAcquisition so that readings have data.
        /// </summary>
        private static void Publish(ModelStart start, int count)
        {
            for (int i = 0; i < count; i++)
            {
                ((DataPipeline)start.Engine.BusinessCore.DataPipeline).PublishCycle();
            }
        }

        /// <summary>
        /// Runs GetReading inside start.Run and hands the reading back, so assertions can run
        /// outside Run.
        /// </summary>
        private static IReading Reading(ModelStart start, ReadingType type)
        {
            return start.Run(() => ((IUltrasoundController)start.Controller).ReadingsSettings.GetReading(type));
        }

        [Fact]
        public void M25_DacCurveOfTheBeamIsTheAscansCurveAndSizesTheGateEchoUntilTheEchoIsPastItAndATcgCurveLiesWhereItDid()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                SizingCurve curve = null;
                double[] dacPlaces = null;
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    // With DAC sizing selected, the first context's DistanceAmplitudeCorrection is
                    // the curve shown. Its three points halve the amplitude from 0.01 to 0.02 and
                    // again from 0.02 to 0.04.
                    controller.Groups.CurrentSelection.Value.Sizing.SizingType.Value = SizingType.Dac;
                    curve = (SizingCurve)((IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups[0]).Contexts[0].DistanceAmplitudeCorrection;
                    curve.SetPoints(new[] { new TcgPoint(0.01, 1.0), new TcgPoint(0.02, 0.5), new TcgPoint(0.04, 0.25) });
                    start.StateMachine.StartAcquisition();
                    // The A-scan shows three DAC points, and the ratio of the first two Y values
                    // is 1.0 / 0.5 = 2.
                    ISizingCurve shown = controller.DisplaySettings.Layout.Selected.Value.GetScansOfType<IAscan>().Single().SizingCurve;
                    Assert.Equal(SizingType.Dac, shown.SizingType);
                    Assert.True(shown.IsVisible);
                    Assert.Equal(3, shown.RatioOfXAxisValues.Count);
                    Assert.Equal(2.0, shown.RatioOfYAxisValues[0] / shown.RatioOfYAxisValues[1], 6);
                    // Kept so the TCG curve's X positions can be compared with these later.
                    dacPlaces = shown.RatioOfXAxisValues.ToArray();
                    Publish(start, 2);
                });

                IReading amplitude = Reading(start, ReadingType.AmplitudeC);
                IReading sizing = Reading(start, ReadingType.SizingDacAmplitudeC);
                Assert.Equal(ReadingStatus.Ok, sizing.Status.Value);
                Assert.True(amplitude.Value > 0);
                // With the curve in place, the sizing reading is Ok and lies between 1 and the
                // amplitude minus 1.
                Assert.InRange(sizing.Value, 1.0, amplitude.Value - 1.0);

                start.Run(() =>
                {
                    // Cutting the curve to its first point at 0.01 and publishing again leaves the
                    // sizing reading NotComputed, since the gate echo now lies past the curve.
                    curve.SetPoints(curve.Points.Take(1).ToList());
                    Publish(start, 1);
                });
                Assert.Equal(ReadingStatus.NotComputed, Reading(start, ReadingType.SizingDacAmplitudeC).Status.Value);

                // A TCG curve of the same positions (held in s, not ms, as the TCG editor hands them on) lies on the A-scan's ultrasound axis where the DAC curve did.
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    // The sizing type is changed in setup, and acquisition is restarted before the
                    // shown curve is read.
                    start.StateMachine.GoToSetup();
                    controller.Groups.CurrentSelection.Value.Sizing.SizingType.Value = SizingType.Tcg;
                    var tcg = (SizingCurve)((IPhasedArrayConventionalContextGroup)start.Engine.BusinessCore.ContextGroups[0]).Contexts[0].TimeCorrectedGainCurve.Value;
                    // The positions 0.00001, 0.00002 and 0.00004 s are 0.01, 0.02 and 0.04 ms, the
                    // DAC positions, so each X ratio must match the kept DAC ratio to six digits.
                    tcg.SetPoints(new[] { new TcgPoint(0.00001, 0), new TcgPoint(0.00002, 6), new TcgPoint(0.00004, 12) });
                    start.StateMachine.StartAcquisition();
                    ISizingCurve shown = controller.DisplaySettings.Layout.Selected.Value.GetScansOfType<IAscan>().Single().SizingCurve;
                    Assert.Equal(SizingType.Tcg, shown.SizingType);
                    Assert.Equal(dacPlaces.Length, shown.RatioOfXAxisValues.Count);
                    for (int i = 0; i < dacPlaces.Length; i++)
                    {
                        Assert.Equal(dacPlaces[i], shown.RatioOfXAxisValues[i], 6);
                    }
                });
            }
        }

        [Fact]
        public void M26_ReadingsSetIntoAListTakeTheGateDataAndTheCursorsAndAnIndexPastTheListIsRefused()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    IReadingsSettings settings = controller.ReadingsSettings;
                    // The current group offers two reading lists of five readings each, so index 4
                    // is the last slot and index 5 is past the end.
                    Assert.Equal(new[] { 5, 5 }, controller.Groups.CurrentSelection.Value.Readings.ReadingSelection.AvailableValues.Select(list => list.Count));
                    Assert.Contains(ReadingType.AmplitudePercent, settings.ReadingService.GetReadingTypes(MeasurementMode.PA));
                    // Puts the scan-axis reference-to-measure delta into list 0, slot 4.
                    settings.ReadingsSetter.SetCurrentReading(ReadingType.ScanMeasurementReferenceDelta, 0, 4);
                    start.StateMachine.StartAcquisition();
                    Publish(start, 2);
                    var scan = controller.CursorPositions.GetAccessorPairForCurrentGroup(AxisType.Scan);
                    // Reference 0.002 and measure 0.005 give the delta of 0.003 that is checked
                    // below.
                    scan.Reference.Value = 0.002;
                    scan.Measure.Value = 0.005;
                    // Slot 5 is past the five-entry list and throws IndexOutOfRangeException.
                    Assert.Throws<IndexOutOfRangeException>(() => settings.ReadingsSetter.SetCurrentReading(ReadingType.ThicknessC, 0, 5));
                });

                IReading amplitude = Reading(start, ReadingType.AmplitudePercent);
                Assert.True(amplitude.IsReadingAvailable);
                Assert.Equal(ReadingStatus.Normal, amplitude.Status.Value);
                Assert.True(amplitude.Value > 0);
                Assert.True(Reading(start, ReadingType.ThicknessC).Value > 0);
                Assert.Equal(0.003, Reading(start, ReadingType.ScanMeasurementReferenceDelta).Value, 6);
            }
        }

        [Fact]
        public void M27_DataCursorClickedOnTheCscanPairsInEachMovingModeAndADataPositionPastTheScanClipped()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                // Records four cycles so the C-scan has data to click on.
                ModelFileJobs.Record(start, 4);
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    ICursorPositions positions = controller.CursorPositions;
                    ISurfaceScan cscan = controller.DisplaySettings.Layout.Selected.Value.Tree.ScanNodes
                                                   .First(node => node.ScanType == ScanType.CScan).GetScanAsType<ISurfaceScan>();
                    // A data click at 0.002 moves the inspection scan position there.
                    ModelJobsReadings.Click(cscan, CursorUsage.Data, 0.002);
                    Assert.Equal(0.002, controller.Inspection.ScanPosition.Value, 6);

                    var data = positions.GetDataAccessorForCurrentGroup(AxisType.Scan);
                    // A data position of 1000 is past the scan and is clipped below it.
                    data.Position.Value = 1000.0;
                    Assert.True(data.Position.Value < 1000.0);

                    var pair = positions.GetAccessorPairForCurrentGroup(AxisType.Scan);
                    // Reference at 0.001 and measure at 0.004 give a delta of 0.003.
                    ModelJobsReadings.Click(cscan, CursorUsage.Reference, 0.001);
                    ModelJobsReadings.Click(cscan, CursorUsage.Measure, 0.004);
                    Assert.Equal(0.001, pair.Reference.Value, 6);
                    Assert.Equal(0.003, pair.Delta.Value, 6);

                    // In Jump mode, moving the reference to 0.002 leaves measure at 0.004, so the
                    // delta becomes 0.002.
                    positions.MovingMode.Value = CursorMovingMode.Jump;
                    pair.Reference.Value = 0.002;
                    Assert.Equal(0.004, pair.Measure.Value, 6);
                    Assert.Equal(0.002, pair.Delta.Value, 6);

                    // In Step mode the measure follows the reference and keeps the delta: 0.005 +
                    // 0.002 = 0.007.
                    positions.MovingMode.Value = CursorMovingMode.Step;
                    pair.Reference.Value = 0.005;
                    Assert.Equal(0.007, pair.Measure.Value, 6);
                    Assert.Equal(0.002, pair.Delta.Value, 6);
                });
            }
        }

        [Fact]
        public void M28_IndicationsHoldTheReadingsAndAreEditedRemovedOnceLimitedAndClearedBySetup()
        {
            using (var start = ModelStart.Create(NewFolder()))
            {
                // Three recorded cycles give the indications readings to hold.
                ModelFileJobs.Record(start, 3);
                start.Run(() =>
                {
                    var controller = (IUltrasoundController)start.Controller;
                    IIndicationTable table = controller.IndicationTable;
                    controller.Inspection.ScanPosition.Value = 0.002;
                    // A new indication's key entry is the scan position, 0.002, and it also holds
                    // a positive amplitude percent reading.
                    IIndication first = table.Add();
                    Assert.Equal(0.002, first.Entries.First(e => e.IsKeyInformation).Value, 6);
                    Assert.Contains(first.Entries, e => !e.IsKeyInformation && e.Type.ReadingType == ReadingType.AmplitudePercent && e.Value > 0);
                    first.Comment.Value = "root";
                    first.DefectType.Value = first.DefectType.AvailableValues.First(type => type.Key == "Crack");
                    first.EvaluationStatus.Value = DefectTypeDataSource.EvaluationStatus.Rejected;

                    IIndication second = table.Add();
                    // Removing the same identifier twice returns true, then false.
                    Assert.True(table.Remove(first.Identifier));
                    Assert.False(table.Remove(first.Identifier));
                    // A maximum one past the second identifier blocks further adds:
                    // CanAddIndication is false and Add returns null.
                    table.SetMaximumIdSupported(second.Identifier.ToUint() + 1);
                    Assert.False(table.CanAddIndication.Value);
                    Assert.Null(table.Add());

                    // Applying an extracted setup empties the table and allows adds again. The
                    // limit is kept across setups, though: with a maximum of 0, adding stays
                    // refused even after the table is reset.
                    controller.ApplySetup(controller.ExtractSetup());
                    Assert.Empty(table.Indications);
                    Assert.True(table.CanAddIndication.Value);
                    table.SetMaximumIdSupported(0);
                    controller.ApplySetup(controller.ExtractSetup());
                    Assert.False(table.CanAddIndication.Value);
                });
            }
        }
    }
}
