using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using BaseUtil.Net.MemoryZone;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Exceptions;
using Minoza.BusinessCore.FiniteStateMachine;
using Minoza.BusinessCore.FocalLaws;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Setup;
using Minoza.DataAbstraction.RAWCycleDataFile;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RawCycleData;
using Minoza.Foundation.ExtensibleFile;
using Minoza.Foundation.Storage;
using Minoza.Model.File.Export;
using Minoza.Model.Setup;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Validation;
using DataType = Minoza.Model.Data.DataType;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;
using GateID = Minoza.Model.UltrasoundTechnology.Gate.GateID;
using Group = Minoza.DataComponent.Group;
using RawCycleStreamSize = Minoza.DataComponent.RawCycleStream.Size;
using SectionVersion = Minoza.Foundation.ExtensibleFile.Version;

namespace Minoza.Model.File
{
    /// <summary>
    /// The model's files, created by the host and handed to <see cref="UltrasoundController.DelegatedFileAccess"/>. Setup files and
    /// data files are both 005's .odat files: a setup file holds the model setup, the engine's business setup and a preview; a data
    /// file holds them too, with the cycles the engine recorded. Exports are text files.
    /// </summary>
    public sealed class FileAccess : IFileAccess
    {
        /// <summary>The name of the default setup file, in the setup folder.</summary>
        public const string DefaultSetupFileName = "Default.ustp";

        /// <summary>The extension of the data files.</summary>
        public const string DataFileExtension = ".odat";

        /// <summary>The version of the setup sections: a setup serialized by System.Xml.Serialization (the setup says its own version).</summary>
        public static readonly SectionVersion SetupSectionVersion = new SectionVersion(1, 0, VersionQualifier.PreRelease, 0);

        private const string NotDetected = "ND";
        private static readonly XmlSerializer ModelSetupSerializer = new XmlSerializer(typeof(ModelSetup));
        private static readonly XmlSerializer BusinessSetupSerializer = new XmlSerializer(typeof(BusinessSetup));

        private readonly UltrasoundController _controller;
        private readonly IBusinessStateMachine _engine;
        private readonly ModelStorageLocations _storageLocations;
        private readonly Func<byte[]> _capturePreview;
        private OdatFile _dataFile;
        private string _dataFilePath;
        private bool _isRecording;
        private bool _isLoadingSetup;

        /// <summary>
        /// Initializes a new instance of the <see cref="FileAccess"/> class.
        /// </summary>
        /// <param name="controller">The model whose setups are saved and loaded.</param>
        /// <param name="engine">The engine: its business setup and the pipeline that records the acquired cycles.</param>
        /// <param name="storageLocations">The folders of the setup and data files.</param>
        /// <param name="capturePreview">Gives the preview image written into the files saved; null or returning null writes none.</param>
        public FileAccess(UltrasoundController controller, IBusinessStateMachine engine, ModelStorageLocations storageLocations, Func<byte[]> capturePreview)
        {
            _controller = controller ?? throw new ArgumentNullException(nameof(controller));
            _engine = engine ?? throw new ArgumentNullException(nameof(engine));
            _storageLocations = storageLocations ?? throw new ArgumentNullException(nameof(storageLocations));
            _capturePreview = capturePreview;
            CanSeek = () => true;
            IsLoadingSetup = () => _isLoadingSetup;
        }

        /// <inheritdoc />
        public string DefaultSetupPath => Path.Combine(_storageLocations.SetupFolder, DefaultSetupFileName);

        /// <inheritdoc />
        public string CurrentFileName { get; private set; } = string.Empty;

        /// <summary>
        /// Gets the full path of the current data file (recorded, loaded or saved), or null.
        /// </summary>
        public string CurrentDataFilePath => _dataFilePath;

        /// <inheritdoc />
        public Func<bool> CanSeek { get; }

        /// <inheritdoc />
        public Func<bool> IsLoadingSetup { get; }

        private IDataPipeline Pipeline => _engine.BusinessCore.DataPipeline;

        /// <inheritdoc />
        public FilePreviewInfo PreviewFile(string fullPath)
        {
            try
            {
                using (OdatFile file = OpenForReading(fullPath))
                {
                    if (!file.HasPreviewSection())
                    {
                        return new FilePreviewInfo(new byte[0], $"The file {Path.GetFileName(fullPath)} holds no preview.");
                    }

                    SectionVersion version = DataFileDefinition.PreviewSection.Version;
                    return new FilePreviewInfo(file.ReadPreview(ref version));
                }
            }
            catch (Exception exception)
            {
                return new FilePreviewInfo(new byte[0], exception.Message);
            }
        }

        /// <inheritdoc />
        public OpenResult LoadSetup(IStorageLocation source, string fileName)
        {
            ModelSetup setup;
            using (OdatFile file = OpenForReading(Path.Combine(source.FullPath, fileName)))
            {
                setup = ReadModelSetup(file);
            }

            OpenResult result = ApplySetup(setup);
            if (!result.AnyValidation)
            {
                CurrentFileName = fileName;
            }

            return result;
        }

        /// <inheritdoc />
        public void SaveSetup(IStorageLocation destination, string fileName)
        {
            using (var file = new OdatFile())
            {
                file.Create(Path.Combine(destination.FullPath, fileName), FileMode.Create, RawCycleDataPlacementType.Historical);
                WriteSetups(file);
                file.SaveAndClose();
            }
        }

        /// <inheritdoc />
        public OpenResult LoadData(IStorageLocation source, string fileName)
        {
            string path = Path.Combine(source.FullPath, fileName);
            OdatFile file = OpenForReading(path);
            ModelSetup setup = ReadModelSetup(file);
            OpenResult refused = Validate(setup);
            if (refused != null)
            {
                file.Dispose();
                return refused;
            }

            CloseDataFile();
            _dataFile = file;
            _dataFilePath = path;
            CurrentFileName = fileName;
            return ApplySetup(setup);
        }

        /// <inheritdoc />
        public bool CreateNewStream(bool forceNewFile)
        {
            if (_isRecording && !forceNewFile)
            {
                return false;
            }

            CloseDataFile();
            List<Group> groups = Pipeline.GetCycleGroups();
            long capacity = Math.Max(1, _engine.BusinessCore.MergedDataAreaAxis.Count);
            string path = Path.Combine(_storageLocations.DataFolder,
                                       "Acquisition_" + DateTime.Now.ToString("yyyyMMdd_HHmmss_fff", CultureInfo.InvariantCulture) + DataFileExtension);
            var file = new OdatFile { DataSectionRequestedSizeInBytes = OdatFile.DataSectionSizeInBytesFor(capacity, groups) };
            file.Create(path, FileMode.Create, RawCycleDataPlacementType.Historical);
            file.SetPatchSize(new RawCycleStreamSize(capacity));
            file.Initialize(new RawCycleDataBuilder(groups).CreateRawCycle(0));
            WriteSetups(file);

            _dataFile = file;
            _dataFilePath = path;
            _isRecording = true;
            CurrentFileName = Path.GetFileName(path);
            Pipeline.RecordingFile = file;
            return true;
        }

        /// <inheritdoc />
        public OpenResult LoadLawFile(string lawFilePath, uint groupId)
        {
            // The laws of a custom formation: the engine reads them from the file (one law a line: refracted angle, first
            // element, number of elements) and the group keeps the file's name, as its setup does.
            var result = new OpenResult();
            if (!_controller.InternalGroups.TryGetById(groupId, out IInternalGroup group) || group.FormationSettings.Type.Value != FormationType.Custom
                || !_engine.BusinessCore.ContextGroups.TryGetContextGroup(groupId, out IPhasedArrayConventionalContextGroup businessGroup))
            {
                result.AnyValidation = true;
                result.Validation.Add($"Group {groupId} has no custom formation to take the focal laws of {Path.GetFileName(lawFilePath)}.");
                return result;
            }

            IPhasedArrayTechnology technology = _engine.BusinessCore.PhasedArrayTechnology;
            technology.GroupBeamParametersFactory.SetContextGroup(businessGroup);
            ICommonBeamGenerationParameters parameters = technology.GroupBeamParametersFactory.CreateCustomBeamGenerationParameters(lawFilePath);
            try
            {
                technology.BeamGenerator.Calculate(parameters, true);
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is FormatException || e is TooMuchLawsException)
            {
                result.AnyValidation = true;
                result.Validation.Add(e.Message);
                return result;
            }

            technology.BeamGenerator.Configure(parameters, businessGroup);
            group.InternalFormationSettings.ApplySetup(new FormationSetup { CustomFormationLawFileName = Path.GetFileName(lawFilePath) });
            return result;
        }

        /// <inheritdoc />
        public void SaveData(IStorageLocation destination, string fileName)
        {
            if (_dataFilePath == null)
            {
                throw new InvalidOperationException("There is no data file to save.");
            }

            string path = Path.Combine(destination.FullPath, fileName);
            string source = _dataFilePath;
            CloseDataFile();
            if (!string.Equals(Path.GetFullPath(source), Path.GetFullPath(path), StringComparison.Ordinal))
            {
                System.IO.File.Copy(source, path, true);
            }

            _dataFile = OpenForReading(path);
            _dataFilePath = path;
            CurrentFileName = fileName;
        }

        /// <inheritdoc />
        public void ExportCScanData(ExportCScanDataSettings settings)
        {
            using (var writer = new StreamWriter(settings.FilePath, true))
            {
                foreach (IRawCycleData cycle in ReadCycles())
                {
                    IEnumerable<int> contexts = Enumerable.Range(settings.FirstContextId, settings.LastContextId - settings.FirstContextId + 1);
                    writer.WriteLine(string.Join("\t", contexts.Select(context => ReadCScanValue(cycle, context, settings))));
                }
            }
        }

        /// <inheritdoc />
        public void ExportBScanData(ExportBScanDataSettings settings)
        {
            double gain = Math.Pow(10.0, settings.SoftGain / 20.0);
            double maximum = settings.AmplitudeMultipier * 100.0;
            using (var writer = new StreamWriter(settings.FilePath, true))
            {
                foreach (IRawCycleData cycle in ReadCycles())
                {
                    for (int context = settings.FirstContextId; context <= settings.LastContextId; context++)
                    {
                        int index = FindAScan(cycle, context);
                        if (index < 0)
                        {
                            writer.WriteLine(NotDetected);
                            continue;
                        }

                        AscanDescriptor descriptor = cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones[index][0];
                        IMemoryZone<short> samples = cycle.AscanAmplitude16.DiscreteMemoryZones[index];
                        var values = new string[samples.Count];
                        for (int sample = 0; sample < values.Length; sample++)
                        {
                            double amplitude = ToPercent(samples[sample], descriptor.AmplitudeSampleMin, descriptor.AmplitudeSampleMax,
                                                         descriptor.AmplitudeValueMin, descriptor.AmplitudeValueMax) * gain;
                            values[sample] = Format(Math.Max(-maximum, Math.Min(maximum, amplitude)));
                        }

                        writer.WriteLine(string.Join("\t", values));
                    }
                }
            }
        }

        /// <inheritdoc />
        public void ExportRawCycleData(string filePath)
        {
            using (var writer = new StreamWriter(filePath, false))
            {
                OdatFile file = RequireDataFile();
                writer.WriteLine($"Data File = {CurrentFileName}");
                foreach (var position in file.GetAllPositions())
                {
                    if (file.ReadAt(position, out IRawCycleData cycle) != PositionStatus.Existing)
                    {
                        continue;
                    }

                    writer.WriteLine($"Cycle {position}: id {cycle.Information.CycleId}, time stamp {cycle.Information.TimeStamp}, " +
                                     $"encoders {string.Join(" ", cycle.Encoders.DiscreteMemoryZones.Select(zone => zone[0].Position))}");
                    for (int index = 0; index < cycle.AscanAmplitude16.DiscreteMemoryZones.Count; index++)
                    {
                        IMemoryZone<short> samples = cycle.AscanAmplitude16.DiscreteMemoryZones[index];
                        writer.WriteLine($"  A-scan context {cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones[index][0].ContextId}: " +
                                         string.Join(" ", Enumerable.Range(0, samples.Count).Select(sample => samples[sample])));
                    }

                    for (int index = 0; index < cycle.CscanData.DiscreteMemoryZones.Count; index++)
                    {
                        CscanDescriptor descriptor = cycle.Descriptor.CscanDescriptors.DiscreteMemoryZones[index][0];
                        RawCScan cscan = cycle.CscanData.DiscreteMemoryZones[index][0];
                        writer.WriteLine($"  C-scan context {descriptor.ContextId} gate {descriptor.GateId}: peak {cscan.Peak}, " +
                                         $"peak time {Format(cscan.AbsolutePositionPeak, "G6")} s, crossing time {Format(cscan.AbsolutePositionCrossing, "G6")} s");
                    }
                }
            }
        }

        /// <inheritdoc />
        public IExportDataController CreateExportDataController(IGroups groups)
        {
            return new ExportDataController(groups, this);
        }

        /// <summary>
        /// Saves the data file the engine records into, and closes the current data file.
        /// </summary>
        public void Dispose()
        {
            CloseDataFile();
        }

        private static OdatFile OpenForReading(string path)
        {
            var file = new OdatFile();
            file.Open(path, RawCycleStreamMode.ReadOnly, FileMode.Open, false, FileShare.Read);
            return file;
        }

        private static ModelSetup ReadModelSetup(OdatFile file)
        {
            if (!file.HasModelSetupSection())
            {
                return null;
            }

            SectionVersion version = SetupSectionVersion;
            using (var stream = new MemoryStream(file.ReadModelSetup(ref version)))
            {
                return (ModelSetup)ModelSetupSerializer.Deserialize(stream);
            }
        }

        private static byte[] Serialize(XmlSerializer serializer, object setup)
        {
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, setup);
                return stream.ToArray();
            }
        }

        private void WriteSetups(OdatFile file)
        {
            file.WriteModelSetup(Serialize(ModelSetupSerializer, _controller.ExtractSetup()), SetupSectionVersion);
            file.WriteBusinessSetup(Serialize(BusinessSetupSerializer, _engine.BusinessCore.ExtractSetup()), SetupSectionVersion);
            byte[] preview = _capturePreview?.Invoke();
            if (preview != null)
            {
                file.WritePreview(preview, DataFileDefinition.PreviewSection.Version);
            }
        }

        // Null when the model accepts the setup, else the result that says why it is refused.
        private OpenResult Validate(ModelSetup setup)
        {
            var result = new OpenResult { AnyValidation = true };
            if (setup == null)
            {
                result.Validation.Add("The file holds no model setup.");
                return result;
            }

            foreach (ValidationType validation in _controller.ValidateSetup(setup))
            {
                result.Validation.Add(validation.ToString());
            }

            return result.Validation.Any() ? result : null;
        }

        private OpenResult ApplySetup(ModelSetup setup)
        {
            OpenResult refused = Validate(setup);
            if (refused != null)
            {
                return refused;
            }

            var result = new OpenResult();
            _isLoadingSetup = true;
            try
            {
                foreach (AdjustmentType adjustment in _controller.ApplySetup(setup))
                {
                    result.Adjustment.Add(adjustment.ToString());
                }
            }
            finally
            {
                _isLoadingSetup = false;
            }

            // The engine takes its settings from the model setup applied: its business setup is compared as it is now.
            _controller.SetupController.SetLastLoadedSetup(setup, _engine.BusinessCore.ExtractSetup());
            return result;
        }

        private void CloseDataFile()
        {
            if (_dataFile == null)
            {
                return;
            }

            if (_isRecording)
            {
                Pipeline.RecordingFile = null;
                _isRecording = false;
                _dataFile.SaveAndClose();
            }

            _dataFile.Dispose();
            _dataFile = null;
        }

        private OdatFile RequireDataFile()
        {
            if (_dataFile == null && _dataFilePath != null)
            {
                _dataFile = OpenForReading(_dataFilePath);
            }

            return _dataFile ?? throw new InvalidOperationException("There is no current data file.");
        }

        // The cycles of the current data file, oldest first (the file being recorded is read as it is written).
        private IEnumerable<IRawCycleData> ReadCycles()
        {
            OdatFile file = RequireDataFile();
            foreach (var position in file.GetAllPositions())
            {
                if (file.ReadAt(position, out IRawCycleData cycle) == PositionStatus.Existing)
                {
                    yield return cycle;
                }
            }
        }

        private static string ReadCScanValue(IRawCycleData cycle, int context, ExportCScanDataSettings settings)
        {
            int first = FindCScan(cycle, context, settings.FirstGate.GateId);
            if (first < 0)
            {
                return NotDetected;
            }

            RawCScan cscan = cycle.CscanData.DiscreteMemoryZones[first][0];
            if (settings.SecondGate != null)
            {
                int second = FindCScan(cycle, context, settings.SecondGate.GateId);
                if (second < 0)
                {
                    return NotDetected;
                }

                double interval = ReadTime(cycle.CscanData.DiscreteMemoryZones[second][0], settings.SecondGate.EventType) - ReadTime(cscan, settings.FirstGate.EventType);
                return double.IsNaN(interval) ? NotDetected : Format(settings.PositionConverter.TimeIntervalToLength((float)interval));
            }

            if (settings.FirstGate.DataType == DataType.Amplitude)
            {
                CscanDescriptor descriptor = cycle.Descriptor.CscanDescriptors.DiscreteMemoryZones[first][0];
                return Format(ToPercent(cscan.Peak, descriptor.AmplitudeSampleMin, descriptor.AmplitudeSampleMax, descriptor.AmplitudeValueMin, descriptor.AmplitudeValueMax));
            }

            double time = ReadTime(cscan, settings.FirstGate.EventType);
            return double.IsNaN(time) ? NotDetected : Format(settings.PositionConverter.TimePositionToDistance((float)time, context));
        }

        private static double ReadTime(RawCScan cscan, GateEventType eventType)
        {
            return eventType == GateEventType.Crossing ? cscan.AbsolutePositionCrossing : cscan.AbsolutePositionPeak;
        }

        private static int FindAScan(IRawCycleData cycle, int context)
        {
            for (int index = 0; index < cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones.Count; index++)
            {
                if (cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones[index][0].ContextId == context)
                {
                    return index;
                }
            }

            return -1;
        }

        private static int FindCScan(IRawCycleData cycle, int context, GateID gate)
        {
            for (int index = 0; index < cycle.Descriptor.CscanDescriptors.DiscreteMemoryZones.Count; index++)
            {
                CscanDescriptor descriptor = cycle.Descriptor.CscanDescriptors.DiscreteMemoryZones[index][0];
                if (descriptor.ContextId == context && descriptor.GateId == (uint)gate)
                {
                    return index;
                }
            }

            return -1;
        }

        private static double ToPercent(int sample, int sampleMinimum, int sampleMaximum, float valueMinimum, float valueMaximum)
        {
            return valueMinimum + (sample - (double)sampleMinimum) * (valueMaximum - valueMinimum) / ((double)sampleMaximum - sampleMinimum);
        }

        private static string Format(double value, string format = "0.###")
        {
            return value.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
