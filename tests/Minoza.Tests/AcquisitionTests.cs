/*
 * Exercises the acquisition controller, setup handling, file traceability and geolocation through
 * a model started in a fresh temporary folder per test. Each test drives the model inside
 * start.Run, changes settings through the controller and state machine, publishes cycles through
 * the DataPipeline by hand, and checks the notifications and values that come back. Events are
 * collected into lists and compared in order. The AScan helper reads peak amplitudes from the
 * pipeline's last A-scans for the envelope checks.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.IO;
using System.Linq;
using System.Threading;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline;
using Minoza.Example;
using Minoza.Model;
using Minoza.Model.File;
using Minoza.Model.Inspection;
using Minoza.Model.Setup;
using Minoza.Model.Validation;
using Xunit;

namespace Minoza.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel, so these tests do not share the
    /// model with the other "Model" tests at the same time.
    /// </summary>
    [Collection("Model")]
    public class AcquisitionTests
    {
        /// <summary>
        /// A new GUID folder per call keeps each test's files apart from every other run.
        /// </summary>
        private static ModelStart Start()
        {
            return ModelStart.Create(Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N")));
        }

        [Fact]
        public void M3_RateIsAppliedAsThePrfAllowsTheEnvelopeRestartsAndCyclesLostWhilePausedOverflow()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IAcquisitionController acquisition = controller.AcquisitionController;
                    var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    var overflows = new List<string>();
                    var diskSpace = new List<HardDiskSpaceStatus>();
                    controller.OverflowStatusNotifier.OverflowStatusChanged += (status, source) => overflows.Add($"{status} {source}");
                    acquisition.HardDiskSpaceStatusChanged += diskSpace.Add;
                    // No disk can have long.MaxValue bytes free, so the pipeline always reports
                    // low disk space once cycles are published.
                    pipeline.MinimumFreeDiskSpace = long.MaxValue;

                    Assert.True(acquisition.Rate.IsReadOnly);
                    // Before acquisition starts the rate is read-only, and asking for the maximal
                    // rate is expected to throw.
                    Assert.Throws<InvalidOperationException>(() => acquisition.SetMaximalRate());
                    controller.Inspection.ConfiguredEncoders[EncoderAxis.Scan].SelectNext();
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToAnalysis();
                    start.StateMachine.StartAcquisition();
                    Assert.True(acquisition.IsAcquisitionStarted);
                    // Each cycle fires every beam: a PRF of 300 Hz per beam lets 300 cycles a second through.
                    int beams = start.Engine.BusinessCore.ContextGroups.OfType<IPhasedArrayConventionalContextGroup>().Sum(g => g.Contexts.Count);
                    // The PRF is set in its own unit: 300 × beams Hz is converted from hertz into
                    // prf.Unit, and read back the same way.
                    var prf = acquisition.PulseRepetitionFrequency;
                    prf.Value = new UnitConverter<double>(prf.Unit, UnitType.Hertz).Convert(300.0 * beams);
                    // Asking for 500 cycles per second is capped by the PRF: 300 × beams Hz over
                    // the beams gives 300, which is both the applied rate and the maximal scan
                    // speed.
                    acquisition.Rate.Value = 500;
                    Assert.Equal(300.0 * beams, new UnitConverter<double>(UnitType.Hertz, prf.Unit).Convert(prf.Value), 6);
                    Assert.Equal(300, acquisition.AppliedRate.Value, 6);
                    Assert.Equal(300, acquisition.MaxScanSpeed.Value, 6);
                    acquisition.SetDefaultRate();
                    // The default rate is expected to be 120, which is below the PRF cap.
                    Assert.Equal(120, acquisition.AppliedRate.Value, 6);

                    controller.DisplaySettings.ShowEnvelope.Value = true;
                    pipeline.PublishCycle();
                    pipeline.PublishCycle();
                    // Two published cycles yield a single Low notification, so a status that stays
                    // low is not reported again.
                    Assert.Equal(new[] { HardDiskSpaceStatus.Low }, diskSpace.ToArray());
                    AScan(pipeline, out float signal, out float upper);
                    // After two cycles the upper envelope holds a peak above the last signal.
                    Assert.True(upper > signal);
                    acquisition.ClearAScanEnvelope();
                    pipeline.PublishCycle();
                    AScan(pipeline, out signal, out upper);
                    // Once the envelope is cleared and one cycle is published, the envelope has
                    // only that cycle, so its peak equals the signal's.
                    Assert.Equal(signal, upper);

                    acquisition.PauseAcquisition();
                    // The loop runs BufferCapacity + 2 times, one more than the buffer can hold;
                    // every publish is refused while paused.
                    for (int i = 0; i <= DataPipeline.BufferCapacity + 1; i++)
                    {
                        Assert.False(pipeline.PublishCycle());
                    }

                    acquisition.ResumeAcquisition();
                    Assert.True(pipeline.PublishCycle());
                    acquisition.ClearOverflowStatus();
                    // The expected order is the overflow seen by the observer and then the restart
                    // by the acquisition controller after the resume.
                    Assert.Equal(new[] { "Overflowed OverflowObserver", "Restarted AcquisitionController" }, overflows);
                });
            }
        }

        [Fact]
        public void M4_SetupAppliedIsComparedWithTheLastLoadedAndAnInvalidOneIsRefused()
        {
            using (var start = Start())
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    ModelSetup original = controller.ExtractSetup();
                    Assert.False(controller.SetupComparer.HasSetupChange());
                    ModelSetup changed = original.Clone();
                    changed.SaveFileName = "Weld";
                    Assert.Empty(controller.ValidateSetup(changed));
                    // The changed setup passes validation before it is applied; the comparison is
                    // against the last loaded setup, which is why the save name now counts as a
                    // change.
                    controller.ApplySetup(changed);
                    Assert.Equal("Weld", controller.FileController.SaveNameGenerator.Prefix.Value);
                    Assert.True(controller.SetupComparer.HasSetupChange());

                    Dictionary<string, ModelSetup> invalid = ModelJobsAcquisition.InvalidSetups(changed);
                    Assert.Equal(new[] { ValidationType.SetupVersionNotLatest }, controller.ValidateSetup(invalid["version 0.9 of the application"]).ToArray());
                    Assert.Equal(new[] { ValidationType.NoAlarmConfiguration }, controller.ValidateSetup(invalid["two alarms"]).ToArray());
                    Assert.Equal(new[] { ValidationType.MalformedPalette }, controller.ValidateSetup(invalid["two amplitude palettes"]).ToArray());
                    // A setup with no group throws, and the single existing group shows that the
                    // model kept its previous state.
                    Assert.Throws<ArgumentException>(() => controller.ApplySetup(invalid["no group"]));
                    Assert.Single(controller.Groups);

                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToAnalysis();
                    // Applying the original setup again makes it the new reference, so only the
                    // later doubling of ScanEnd counts as a change.
                    controller.ApplySetup(original);
                    Assert.False(controller.SetupComparer.HasSetupChange());
                    controller.Inspection.Patch.ScanEnd.Value *= 2;
                    Assert.True(controller.SetupComparer.HasSetupChange());
                });
            }
        }

        [Fact]
        public void M7_TraceabilityChecksumIsRecordedWithTheDataWhereTheStorageLocationsSay()
        {
            using (var start = Start())
            {
                IUltrasoundController controller = start.Controller;
                IFileTraceability traceability = controller.FileTraceability;
                start.Run(() =>
                {
                    controller.StorageController.StorageLocations = new ModelStorageLocations(Path.Combine(start.RootFolder, "Card"));
                    traceability.HavePlugin.Value = true;
                    traceability.IsActive.Value = true;
                    traceability.Update(new Dictionary<string, string> { { "Filename", "A.odat" }, { "Operator", "A. Smith" } });
                    // The traceability check fails on its checksum before any data with these
                    // fields has been saved.
                    Assert.Equal(TraceabilityStatus.ChecksumFailed, traceability.Validate("A.odat"));
                });

                // Recording 3 cycles runs outside start.Run; the file must land in the Data folder
                // under the storage location set above.
                string recorded = ModelFileJobs.Record(start, 3);
                Assert.Equal(Path.Combine(start.RootFolder, "Card", "Data"), Path.GetDirectoryName(recorded));
                start.Run(() =>
                {
                    var data = ModelFileJobs.Location(controller.StorageController.StorageLocations.DataFolder);
                    controller.FileController.SaveData(data, "A.odat");
                    Assert.False(controller.FileController.LoadData(data, "A.odat", true).AnyValidation);
                    Assert.Equal(TraceabilityStatus.AllPassed, traceability.Validate("A.odat"));
                    // A file name that was not given to Update fails on its parameter file.
                    Assert.Equal(TraceabilityStatus.ParameterFileFailed, traceability.Validate("B.odat"));
                });
            }
        }

        [Fact]
        public void M8_TheSetupIsGeoTaggedWithTheReceiversFixOnlyWhenEnabledAndAskedFor()
        {
            // The fix is reported before the model starts, so the receiver already has a position
            // when geolocation is enabled.
            GeoPositionReceiver.Report(45.5017, -73.5673, 2.5);
            using (var start = Start())
            {
                start.Run(() =>
                {
                    var geo = start.Controller.GeoLocation;
                    using (var received = new ManualResetEventSlim())
                    {
                        geo.LocationReceived += (sender, e) => received.Set();
                        geo.IsEnabled.Value = true;
                        // The test waits at most five seconds for a location and fails rather than
                        // hanging.
                        Assert.True(received.Wait(TimeSpan.FromSeconds(5)));
                    }

                    Assert.Equal(GeoPositionStatus.Ready, geo.Status.Value);
                    Assert.Null(start.Controller.ExtractSetup().GeoCoordinate);
                    geo.CanExtractSetup = true;
                    GeoCoordinateSetup coordinate = start.Controller.ExtractSetup().GeoCoordinate;
                    Assert.Equal(45.5017, coordinate.Latitude, 6);
                    Assert.Equal(-73.5673, coordinate.Longitude, 6);
                    geo.Format(new GeoCoordinate(coordinate.Latitude, coordinate.Longitude), out string latitude, out string longitude);
                    // Degrees are split into minutes and seconds: 0.5017° × 60 = 30.102', and
                    // 0.102' × 60 = 6.12", which rounds to 6.1".
                    Assert.Equal("45° 30' 6.1\" N", latitude);
                    // A negative longitude is shown as W: 0.5673° gives 34.038', and 0.038' × 60 ≈
                    // 2.3".
                    Assert.Equal("73° 34' 2.3\" W", longitude);

                    geo.IsEnabled.Value = false;
                    geo.CanExtractSetup = true;
                    // Asking for extraction while geolocation is disabled still gives no
                    // coordinate, so both settings are needed.
                    Assert.Null(start.Controller.ExtractSetup().GeoCoordinate);
                });
            }
        }

        private static void AScan(DataPipeline pipeline, out float signalPeak, out float upperEnvelopePeak)
        {
            // Single throws unless exactly one of the last A-scans carries an upper envelope.
            var aScan = pipeline.LastAScans.Single(a => a.UpperEnvelopePoints != null);
            signalPeak = Enumerable.Range(0, aScan.SignalPoints.PointCount).Max(i => aScan.SignalPoints.AmplitudeAt(i));
            upperEnvelopePeak = Enumerable.Range(0, aScan.UpperEnvelopePoints.PointCount).Max(i => aScan.UpperEnvelopePoints.AmplitudeAt(i));
        }
    }
}
