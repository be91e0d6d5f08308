using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model;
using Minoza.Foundation.Storage;
using Minoza.Model.Data;
using Minoza.Model.File;
using Minoza.Model.Inspection;
using Minoza.Model.Setup;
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
        /// M3: the rate (refused in the setup state), applied rate, PRF and max scan speed in acquisition; the default and
        /// maximal rate; pause and resume; the A-scan envelope cleared; the overflow reported and cleared.
        /// </summary>
        public static int ControlAcquisition(string rootFolder, double rate, double prf, int pausedCycles, long diskReserveMegabytes)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    IAcquisitionController acquisition = controller.AcquisitionController;
                    var pipeline = (DataPipeline)start.Engine.BusinessCore.DataPipeline;
                    controller.OverflowStatusNotifier.OverflowStatusChanged += (status, source) => Console.WriteLine($"  overflow status {status} (from {source})");
                    acquisition.HardDiskSpaceStatusChanged += status => Console.WriteLine($"  disk space {status}");
                    Console.WriteLine($"setup: {Rates(acquisition)}");
                    Console.WriteLine($"maximal rate in setup: {Refusal(acquisition.SetMaximalRate)}");
                    controller.Inspection.ConfiguredEncoders[EncoderAxis.Scan].SelectNext();
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToAnalysis();
                    pipeline.MinimumFreeDiskSpace = diskReserveMegabytes * 1024 * 1024;
                    start.StateMachine.StartAcquisition();
                    Console.WriteLine($"acquisition started {acquisition.IsAcquisitionStarted}: {Rates(acquisition)}");
                    acquisition.PulseRepetitionFrequency.Value = prf;
                    acquisition.Rate.Value = rate;
                    Console.WriteLine($"PRF {prf}, rate {rate}: {Rates(acquisition)}");
                    acquisition.SetDefaultRate();
                    Console.WriteLine($"default rate: {Rates(acquisition)}");
                    acquisition.SetMaximalRate();
                    Console.WriteLine($"maximal rate: {Rates(acquisition)}");
                    for (int i = 0; i < 3; i++)
                    {
                        Console.WriteLine($"cycle: {pipeline.PublishCycle()}");
                    }
                    acquisition.ClearAScanEnvelope();
                    acquisition.PauseAcquisition();
                    int published = 0;
                    for (int i = 0; i < pausedCycles; i++)
                    {
                        published += pipeline.PublishCycle() ? 1 : 0;
                    }
                    Console.WriteLine($"paused: {published}");
                    acquisition.ResumeAcquisition();
                    Console.WriteLine($"resumed: {pipeline.PublishCycle()}");
                    acquisition.ClearOverflowStatus();
                    start.StateMachine.GoToSetup();
                    Console.WriteLine($"setup: started {acquisition.IsAcquisitionStarted}");
                });
            }
            return 0;
        }

        /// <summary>
        /// M4: extracts the setup, changes the file name prefix, validates it and a setup of an older application version,
        /// applies it back, compares it with the setup last loaded before and after.
        /// </summary>
        public static int ExtractApplyCompare(string rootFolder, string prefix)
        {
            using (var start = ModelStart.Create(rootFolder))
            {
                start.Run(() =>
                {
                    IUltrasoundController controller = start.Controller;
                    Console.WriteLine($"setup changed at start: {controller.SetupComparer.HasSetupChange()}");
                    ModelSetup setup = controller.ExtractSetup();
                    Console.WriteLine($"extracted: {Describe(setup)}");
                    setup.SaveFileName = prefix;
                    Console.WriteLine($"valid: {string.Join(",", controller.ValidateSetup(setup))}");
                    try { controller.ApplySetup(setup); Console.WriteLine("applied in setup: " + controller.FileController.SaveNameGenerator.Prefix.Value); }
                    catch (Exception e) { Console.WriteLine("apply in setup: " + e); }
                    Console.WriteLine($"setup changed: {controller.SetupComparer.HasSetupChange()}");
                    start.StateMachine.StartAcquisition();
                    start.StateMachine.GoToAnalysis();
                    try { controller.ApplySetup(setup); Console.WriteLine("applied in analysis: " + controller.FileController.SaveNameGenerator.Prefix.Value); }
                    catch (Exception e) { Console.WriteLine("apply in analysis: " + e.Message); }
                });
            }
            return 0;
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
                        Console.WriteLine($"enabled: location received {received.Wait(TimeSpan.FromSeconds(5))}, {Describe(geo)}, location {Format(geo, geo.Location.Value)}");
                    }

                    Console.WriteLine($"setup extracted without asking for a fresh location: location {Format(start.Controller.ExtractSetup().GeoCoordinate)}");
                    geo.CanExtractSetup = true;
                    Console.WriteLine($"setup extracted asking for a fresh location: location {Format(start.Controller.ExtractSetup().GeoCoordinate)}");
                    geo.IsEnabled.Value = false;
                    geo.CanExtractSetup = true;
                    Console.WriteLine($"disabled: {Describe(geo)}; setup extracted: location {Format(start.Controller.ExtractSetup().GeoCoordinate)}");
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

        private static string Format(GeoCoordinateSetup coordinate)
        {
            return coordinate == null ? "none" : $"{coordinate.Latitude.ToString(CultureInfo.InvariantCulture)}, {coordinate.Longitude.ToString(CultureInfo.InvariantCulture)}";
        }

        private static string Describe(ModelSetup setup)
        {
            var software = setup.SoftwareInformation;
            var hardware = setup.HardwareInformation;
            return $"version {setup.Version.Major}.{setup.Version.Minor}R{setup.Version.Revision}, {setup.GroupSetups.GroupSetupList.Count} group(s), " +
                   $"{setup.Alarms.Count} alarms, layout {setup.GeneralDisplay.CurrentLayout}, file name prefix '{setup.SaveFileName}', application {software.ApplicationId} {software.MajorVersion}.{software.MinorVersion}, " +
                   $"hardware {hardware.PlatformId}/{hardware.ModuleId} #{hardware.CreationPlatformSerialNumber}";
        }

        private static string Envelope(IAcquisitionController acquisition)
        {
            var samples = acquisition.GetAScanSample();
            if (samples == null) return "none";
            return string.Join("; ", samples.Select(s => $"{Peak(s.SignalPoints)} {Peak(s.LowerEnvelopePoints)} {Peak(s.UpperEnvelopePoints)}"));
        }

        private static string Peak(IAScan a)
        {
            if (a == null) return "-";
            return Enumerable.Range(0, a.PointCount).Max(i => a.AmplitudeAt(i)).ToString("0.##", CultureInfo.InvariantCulture);
        }

        private static string Rates(IAcquisitionController acquisition)
        {
            return $"rate {Numeric(acquisition.Rate)}, applied {Numeric(acquisition.AppliedRate)}, PRF {Numeric(acquisition.PulseRepetitionFrequency)}, " +
                   $"max scan speed {(acquisition.IsMaxScanSpeedAvailable.Value ? Numeric(acquisition.MaxScanSpeed) : "not available")}";
        }

        private static string Numeric(INumericProperty<double> property)
        {
            return $"{property.Value.ToString("0.###", CultureInfo.InvariantCulture)} {property.Unit}";
        }

        private static string Refusal(Action action)
        {
            try
            {
                action();
                return "done";
            }
            catch (InvalidOperationException e)
            {
                return $"refused ({e.Message})";
            }
        }
    }
}
