using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Pipeline;
using Minoza.Foundation.Storage;
using Minoza.Model;
using Minoza.Model.Data;
using Minoza.Model.File;
using Minoza.Model.Inspection;
using Minoza.Model.Setup;
using Minoza.Model.Validation;
using Minoza.Model.Version;

namespace Minoza.Example
{
    /// <summary>
    /// The jobs of the acquisition control, the setup, the file identity and storage, and the geo-tagging (M3, M4, M7, M8),
    /// through the public surface of the model a <see cref="ModelStart"/> starts.
    /// </summary>
    public static class ModelJobsAcquisition
    {
        /// <summary>
        /// M3: in the setup state, the rates and the maximal rate (refused); in acquisition, recording into a new data file
        /// whose disk keeps less than <paramref name="diskReserveMegabytes"/> free (low disk space), the PRF and rate asked
        /// for, the rate applied and the max scan speed, the default and maximal rate; the A-scan envelope over cycles and
        /// cleared; <paramref name="pausedCycles"/> cycles acquired while paused (the overflow past the pipeline's buffer),
        /// resumed, the overflow cleared; the setup state again.
        /// </summary>
        public static int ControlAcquisition(string rootFolder, double rate, double prf, int pausedCycles, long diskReserveMegabytes)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IAcquisitionController acquisition = controller.AcquisitionController;
                    // The engine's side: the host makes the instrument acquire cycles, and sets the reserve of its recording disk.
                    var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    pipeline.MinimumFreeDiskSpace = diskReserveMegabytes * 1024 * 1024;
                    controller.OverflowStatusNotifier.OverflowStatusChanged += (status, source) => Console.WriteLine($"  overflow status: {status} (from {source})");
                    acquisition.HardDiskSpaceStatusChanged += status => Console.WriteLine($"  disk space of the recording: {status}");

                    Console.WriteLine($"setup: {Rates(acquisition)}, rate read-only {acquisition.Rate.IsReadOnly}");
                    Console.WriteLine($"maximal rate in the setup state: {Refusal(acquisition.SetMaximalRate)}");
                    var scanEncoder = controller.Inspection.ConfiguredEncoders[EncoderAxis.Scan];
                    scanEncoder.SelectNext();
                    Console.WriteLine($"scan axis encoder {scanEncoder.Value}");
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToAnalysis();
                    Console.WriteLine($"acquisition into a new data file, disk reserve {diskReserveMegabytes} MB:");
                    start.StateMachine.StartAcquisition();
                    pipeline.PublishCycle();
                    int beams = start.Engine.BusinessCore.ContextGroups.OfType<IPhasedArrayConventionalContextGroup>().Sum(group => group.Contexts.Count);
                    Console.WriteLine($"acquisition started {acquisition.IsAcquisitionStarted}, {beams} beam(s) fired per cycle: {Rates(acquisition)}");
                    Set(acquisition.PulseRepetitionFrequency, prf);
                    Set(acquisition.Rate, rate);
                    Console.WriteLine($"PRF {Format(prf)} Hz, rate {Format(rate)} Hz asked: {Rates(acquisition)}");
                    acquisition.SetDefaultRate();
                    Console.WriteLine($"default rate: {Rates(acquisition)}");
                    acquisition.SetMaximalRate();
                    Console.WriteLine($"maximal rate: {Rates(acquisition)}");

                    controller.DisplaySettings.ShowEnvelope.Value = true;
                    for (int i = 1; i <= 3; i++)
                    {
                        pipeline.PublishCycle();
                        Console.WriteLine($"envelope shown, cycle {i}: {Envelope(pipeline)}");
                    }
                    acquisition.ClearAScanEnvelope();
                    pipeline.PublishCycle();
                    Console.WriteLine($"envelope cleared, next cycle: {Envelope(pipeline)}");

                    acquisition.PauseAcquisition();
                    int handedOn = Enumerable.Range(0, pausedCycles).Count(i => pipeline.PublishCycle());
                    Console.WriteLine($"paused: {pausedCycles} cycles acquired, {handedOn} handed on (the pipeline keeps {DataPipeline.BufferCapacity})");
                    acquisition.ResumeAcquisition();
                    Console.WriteLine($"resumed: next cycle handed on {pipeline.PublishCycle()}");
                    acquisition.ClearOverflowStatus();
                    start.StateMachine.GoToSetup();
                    Console.WriteLine($"setup again: acquisition started {acquisition.IsAcquisitionStarted}");
                });
            }
            return 0;
        }

        // Sets a rate property, given in hertz, in the unit it shows.
        private static void Set(INumericProperty<double> property, double hertz)
        {
            property.Value = new UnitConverter<double>(property.Unit, UnitType.Hertz).Convert(hertz);
        }

        private static string Hertz(INumericProperty<double> property)
        {
            return $"{Format(new UnitConverter<double>(UnitType.Hertz, property.Unit).Convert(property.Value))} Hz";
        }

        private static string Rates(IAcquisitionController acquisition)
        {
            return $"rate {Hertz(acquisition.Rate)}, applied {Hertz(acquisition.AppliedRate)}, PRF {Hertz(acquisition.PulseRepetitionFrequency)}, max scan speed " +
                   (acquisition.IsMaxScanSpeedAvailable.Value ? $"{Format(acquisition.MaxScanSpeed.Value)} {acquisition.MaxScanSpeed.Unit}" : "not available");
        }

        // The peaks of the A-scan the display shows with its envelopes, as the engine handed it on.
        private static string Envelope(DataPipeline pipeline)
        {
            AScanSamples aScan = pipeline.LastAScans.FirstOrDefault(a => a.UpperEnvelopePoints != null);
            return aScan == null
                ? "no envelope"
                : $"signal peak {Peak(aScan.SignalPoints)}, lower envelope peak {Peak(aScan.LowerEnvelopePoints)}, upper envelope peak {Peak(aScan.UpperEnvelopePoints)}";
        }

        private static string Peak(IAScan aScan)
        {
            return Format(Enumerable.Range(0, aScan.PointCount).Max(i => aScan.AmplitudeAt(i)));
        }

        private static string Format(double value)
        {
            return value.ToString("0.##", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// M4: extracts the setup in the setup state, validates it with a new file name prefix and copies made invalid one way
        /// each, applies it (an invalid one is refused), compares it with the setup last loaded (the default one); in analysis,
        /// applies the setup first extracted back and compares again, then after a change of the engine's scan end.
        /// </summary>
        public static int ExtractApplyCompare(string rootFolder, string prefix)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    ISetupComparer comparer = controller.SetupComparer;
                    ModelSetup original = controller.ExtractSetup();
                    Console.WriteLine($"extracted in setup: {Describe(original)}; changed since the default setup {comparer.HasSetupChange()}");
                    ModelSetup changed = original.Clone();
                    changed.SaveFileName = prefix;
                    Console.WriteLine($"with file name prefix '{prefix}': {Validations(controller.ValidateSetup(changed))}");
                    foreach (KeyValuePair<string, ModelSetup> invalid in InvalidSetups(changed))
                    {
                        Console.WriteLine($"{invalid.Key}: {Validations(controller.ValidateSetup(invalid.Value))}");
                    }

                    Console.WriteLine($"applied: {controller.ApplySetup(changed).Count} adjustments, file name prefix '{controller.FileController.SaveNameGenerator.Prefix.Value}', " +
                                      $"changed {comparer.HasSetupChange()}");
                    Console.WriteLine($"apply the setup without group: {Refusal(() => controller.ApplySetup(InvalidSetups(changed)["no group"]))}, " +
                                      $"groups {controller.Groups.Count}");

                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToAnalysis();
                    Console.WriteLine($"in analysis: {Describe(controller.ExtractSetup())}");
                    controller.ApplySetup(original);
                    Console.WriteLine($"first setup applied back: file name prefix '{controller.FileController.SaveNameGenerator.Prefix.Value}', changed {comparer.HasSetupChange()}");
                    var scanEnd = controller.Inspection.Patch.ScanEnd;
                    double end = scanEnd.Value;
                    scanEnd.Value = end * 2;
                    Console.WriteLine($"scan end {end.ToString(CultureInfo.InvariantCulture)} -> {scanEnd.Value.ToString(CultureInfo.InvariantCulture)}: changed {comparer.HasSetupChange()}");
                });
            }
            return 0;
        }

        /// <summary>Copies of a setup, each made invalid one way, by what was done to them.</summary>
        public static Dictionary<string, ModelSetup> InvalidSetups(ModelSetup setup)
        {
            var invalid = new Dictionary<string, ModelSetup>();
            void Change(string name, Action<ModelSetup> change)
            {
                ModelSetup copy = setup.Clone();
                change(copy);
                invalid.Add(name, copy);
            }

            Change("version 0.9 of the application", s =>
            {
                s.SoftwareInformation.MajorVersion = 0;
                s.SoftwareInformation.MinorVersion = 9;
            });
            Change("two alarms", s => s.Alarms.RemoveAt(0));
            Change("no group", s => s.GroupSetups.GroupSetupList.Clear());
            Change("two amplitude palettes", s => s.GeneralDisplay.PalettesSetup.AmplitudePalettes.Add(s.GeneralDisplay.PalettesSetup.AmplitudePalettes[0]));
            return invalid;
        }

        private static string Validations(IEnumerable<ValidationType> validations)
        {
            var names = validations.Select(v => v.ToString()).ToList();
            return names.Count == 0 ? "valid" : "invalid: " + string.Join(", ", names);
        }

        /// <summary>
        /// M7: the software and hardware identity; the storage locations and the free space of the running device, then data
        /// recorded to the locations the host moves them to; traceability with a form file: the parameters set (checked at once:
        /// not recorded yet), recorded with the data, saved as <paramref name="fileName"/> and loaded back, checked against that
        /// file name and another one.
        /// </summary>
        public static int TraceFiles(string rootFolder, string formFile, string fileName, int cycleCount)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                IUltrasoundController controller = start.Controller;
                start.Run(() =>
                {
                    ISoftwareInformationSettings software = controller.SoftwareInformationSettings;
                    Console.WriteLine($"software: {software.ApplicationName} ({software.ApplicationId}), application {software.CurrentApplicationVersion}, " +
                                      $"setup {software.CurrentSetupVersion}");
                    Console.WriteLine($"hardware: instrument {Identity(controller.HardwareInformationSettings)}, data {Identity(controller.DataHardwareInformationSettings.Value)}");
                    IModelStorageLocations locations = controller.StorageController.StorageLocations;
                    Console.WriteLine($"storage: setups {locations.SetupFolder}, data {locations.DataFolder}, " +
                                      $"free space of the running device {HardDiskTool.GetAvailableFreeSpace() / (1024 * 1024)} MB");
                    controller.StorageController.StorageLocations = new ModelStorageLocations(Path.Combine(start.RootFolder, "Card"));
                    Console.WriteLine($"storage moved: data {controller.StorageController.StorageLocations.DataFolder}");

                    IFileTraceability traceability = controller.FileTraceability;
                    traceability.HavePlugin.Value = true;
                    traceability.IsActive.Value = true;
                    traceability.FormFile = formFile;
                    traceability.Update(new Dictionary<string, string> { { "Filename", fileName }, { "Operator", "A. Smith" }, { "Part", "P-17" } });
                    Console.WriteLine($"traceability form '{controller.LocalSettings.LastTraceabilityForm}', parameters {Parameters(traceability)}, file {traceability.GetFilename()}");
                    Console.WriteLine($"checked before the data are recorded: {traceability.Validate(fileName)}");
                });

                string recorded = ModelFileJobs.Record(start, cycleCount);
                start.Run(() =>
                {
                    Console.WriteLine($"recorded {recorded}");
                    IStorageLocation data = ModelFileJobs.Location(controller.StorageController.StorageLocations.DataFolder);
                    controller.FileController.SaveData(data, fileName);
                    OpenResult loaded = controller.FileController.LoadData(data, fileName, true);
                    IFileTraceability traceability = controller.FileTraceability;
                    Console.WriteLine($"saved and loaded {fileName} ({(loaded.AnyValidation ? "refused" : "accepted")}): checksum {traceability.Checksum.Value}, parameters {Parameters(traceability)}");
                    Console.WriteLine($"checked against {fileName}: {traceability.Validate(fileName)}, against Other.odat: {traceability.Validate("Other.odat")}");
                    Console.WriteLine($"hardware of the data: {Identity(controller.DataHardwareInformationSettings.Value)}");
                });
            }
            return 0;
        }

        private static string Identity(IHardwareInformationSettings hardware)
        {
            return $"{hardware.PlatformId}/{hardware.ModuleId} #{hardware.PlatformSerialNumber}";
        }

        private static string Parameters(IFileTraceability traceability)
        {
            return string.Join(", ", traceability.TraceabilityParams.Value.Select(p => $"{p.Key}={p.Value}"));
        }

        /// <summary>
        /// M8: the GPS receiver of the device has a fix on <paramref name="latitude"/>, <paramref name="longitude"/>; the geo-location
        /// service is enabled (status and connection, the location received, formatted); a setup extracted when the service may take
        /// a fresh location carries it, one extracted when it may not does not; disabled, no location is taken.
        /// </summary>
        public static int GeoTag(string rootFolder, double latitude, double longitude)
        {
            // The device side: the receiver has a fix on the place given.
            GeoPositionReceiver.Report(latitude, longitude, 2.5);
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IGeoLocation geo = start.Controller.GeoLocation;
                    Console.WriteLine($"start: {Describe(geo)}");
                    using (var received = new ManualResetEventSlim())
                    {
                        geo.LocationReceived += (sender, e) => received.Set();
                        geo.IsEnabled.Value = true;
                        Console.WriteLine($"enabled: location received {received.Wait(TimeSpan.FromSeconds(5))}, status {geo.Status.Value}, location {Format(geo, geo.Location.Value)}");
                    }

                    Console.WriteLine($"setup extracted without asking for a fresh location: location {Format(geo, start.Controller.ExtractSetup().GeoCoordinate)}");
                    geo.CanExtractSetup = true;
                    Console.WriteLine($"setup extracted asking for a fresh location: location {Format(geo, start.Controller.ExtractSetup().GeoCoordinate)}; {Describe(geo)}");
                    geo.IsEnabled.Value = false;
                    geo.CanExtractSetup = true;
                    Console.WriteLine($"disabled: {Describe(geo)}; setup extracted: location {Format(geo, start.Controller.ExtractSetup().GeoCoordinate)}");
                });
            }
            return 0;
        }

        private static string Describe(IGeoLocation geo)
        {
            return $"service activated {geo.IsServiceActivated.Value}, enabled {geo.IsEnabled.Value}, status {geo.Status.Value}, connection {geo.ConnectionStatus.Value}";
        }

        private static string Format(IGeoLocation geo, GeoCoordinate coordinate)
        {
            geo.Format(coordinate, out string latitude, out string longitude);
            return latitude == null ? "none" : $"{latitude} {longitude}";
        }

        private static string Format(IGeoLocation geo, GeoCoordinateSetup coordinate)
        {
            return coordinate == null
                ? "none"
                : $"{coordinate.Latitude.ToString(CultureInfo.InvariantCulture)}, {coordinate.Longitude.ToString(CultureInfo.InvariantCulture)} " +
                  $"({Format(geo, new GeoCoordinate(coordinate.Latitude, coordinate.Longitude))})";
        }

        private static string Describe(ModelSetup setup)
        {
            var software = setup.SoftwareInformation;
            var hardware = setup.HardwareInformation;
            return $"version {setup.Version.Major}.{setup.Version.Minor}R{setup.Version.Revision}, {setup.GroupSetups.GroupSetupList.Count} group(s), " +
                   $"{setup.Alarms.Count} alarms, layout {setup.GeneralDisplay.CurrentLayout}, file name prefix '{setup.SaveFileName}', application {software.ApplicationId} {software.MajorVersion}.{software.MinorVersion}, " +
                   $"hardware {hardware.PlatformId}/{hardware.ModuleId} #{hardware.CreationPlatformSerialNumber}";
        }

        private static string Refusal(Action action)
        {
            try
            {
                action();
                return "done";
            }
            catch (Exception e) when (e is InvalidOperationException || e is ArgumentException)
            {
                return $"refused ({e.Message})";
            }
        }
    }
}
