/*
 * Front end for loading, saving, previewing and exporting data and setup files, which does the
 * actual file work through an IFileAccess handed in once via SetDelegatedFileAccess. Most public
 * operations first check the global state machine with ValidateState and then check that the file
 * access exists. After a successful load or save they update the displayed file name and the
 * setup-change flag on the display settings. The controller also owns the save-name generator, its
 * date and number incrementers, and the data-file name property, and Dispose releases all four.
 * Setup loads push the shared hardware-information settings through a callback supplied at
 * construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using Minoza.Foundation.Storage;
using Minoza.Model.Display;
using Minoza.Model.File.Export;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.Validation;
using Minoza.Model.Version;
using Minoza.Model.File.Output;

using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Diagnostic;
using Minoza.Model.Tool;
using System.Runtime.CompilerServices;

namespace Minoza.Model.File
{
    public sealed class FileController : IInternalFileController
    {
        private readonly IInternalDisplaySettings _displaySettings;
        private readonly IGroups _groups;
        private readonly HardwareInformationSettings _hardwareInformationSettings;
        /// <summary>
        /// Callback that receives _hardwareInformationSettings after each setup load that passes
        /// validation.
        /// </summary>
        private readonly Action<HardwareInformationSettings> _updateHardwareInformationSettings;
        private readonly ApplicationSequencesHelper _applicationSequencesHelper;
        private readonly CompositeNameGenerator _saveNameGenerator;
        private readonly ValueProperty<string> _dataFileSaveName;
        private readonly FileDateIncrementer _fileDateIncrementer;
        private readonly FileNumberIncrementer _fileNumberIncrementer;

        /// <summary>
        /// Set once through SetDelegatedFileAccess. Until then, every method that calls
        /// ValidateFileAccess throws InvalidOperationException.
        /// </summary>
        internal IFileAccess DelegatedFileAccess { get; private set; }

        public IValueProperty<string> DataFileSaveName => _dataFileSaveName;
        public ICompositeNameGenerator SaveNameGenerator => _saveNameGenerator;
        public IProbeFileServices ProbeFileServices { get; }

        public FileController(IInternalDisplaySettings displaySettings, Action<HardwareInformationSettings> updateHardwareInformationSettings, 
                              HardwareInformationSettings hardwareInformationSettings, IGroups groups, IProbeFileServices probeFileServices,
                              ApplicationSequencesHelper applicationSequencesHelper)
        {
            displaySettings.ThrowIfNull(nameof(displaySettings));
            groups.ThrowIfNull("groups");
            applicationSequencesHelper.ThrowIfNull(nameof(applicationSequencesHelper));
            _displaySettings = displaySettings;
            _groups = groups;
            _applicationSequencesHelper = applicationSequencesHelper;
            _dataFileSaveName = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging).SetValue("File Name").BuildResult("DataFileSaveName_Property");
            _fileDateIncrementer = new FileDateIncrementer();
            _fileNumberIncrementer = new FileNumberIncrementer();
            // The name generator works with the same incrementer instances created just above, and
            // Dispose releases them along with it.
            _saveNameGenerator = new CompositeNameGenerator(_fileDateIncrementer, _fileNumberIncrementer);
            _hardwareInformationSettings = hardwareInformationSettings;
            _updateHardwareInformationSettings = updateHardwareInformationSettings;
            ProbeFileServices = probeFileServices;
        }

        public void Dispose()
        {
            _fileDateIncrementer.Dispose();
            _fileNumberIncrementer.Dispose();
            _saveNameGenerator.Dispose();
            _dataFileSaveName.Dispose();
        }

        /// <summary>
        /// Checks only that the file access exists and does not call ValidateState, so previewing
        /// needs no particular state-machine state.
        /// </summary>
        public FilePreviewInfo PreviewFile(string fileName)
        {
            fileName.ThrowIfNull(nameof(fileName));
            ValidateFileAccess();
            return DelegatedFileAccess.PreviewFile(fileName);
        }

        /// <summary>
        /// Two separate checks follow the load. When AnyValidation is false, the setup-change flag
        /// is cleared. Only when Validation is also empty does the displayed data file name change,
        /// and resetSetupFileName then clears the shown setup name as well.
        /// </summary>
        public OpenResult LoadData(IStorageLocation source, string fileName, bool resetSetupFileName)
        {
            ValidateState();
            fileName.ThrowIfNull(nameof(fileName));
            source.ThrowIfNull(nameof(source));
            ValidateFileAccess();

            var openResult = DelegatedFileAccess.LoadData(source, fileName);

            if (!openResult.AnyValidation)
            {
                _displaySettings.SetIsSetupChange(false);

                if (!openResult.Validation.Any())
                {
                    _displaySettings.DisplayFileName.SetDataFileName(DelegatedFileAccess.CurrentFileName);
                    _displaySettings.DisplayFileName.DisplayDataFileName();

                    if (resetSetupFileName)
                    {
                        _displaySettings.DisplayFileName.ResetSetupFileName();
                    }
                }
            }

			// Set after every load that returns a result, whatever the validation outcome. An
			// exception thrown earlier in the method skips it.
			_applicationSequencesHelper.FileWasLoadedButNotPlayedBackYet = true;

			return openResult;
        }

        public void SaveData(IStorageLocation destination, string fileName)
        {
            ValidateState();
            fileName.ThrowIfNull(nameof(fileName));
            destination.ThrowIfNull(nameof(destination));
            ValidateFileAccess();
            DelegatedFileAccess.SaveData(destination, fileName);
            // Shows the name reported by the file access after saving, not the fileName argument.
            _displaySettings.DisplayFileName.SetDataFileName(DelegatedFileAccess.CurrentFileName);
            _displaySettings.DisplayFileName.DisplayDataFileName();
        }

        public string ExportCScanData(string exportLocation, int dataSourceIndex)
        {
            ValidateState();
            ValidateFileAccess();
            var exportDataController = DelegatedFileAccess.CreateExportDataController(_groups);
            // The exported file is named from the save-name generator prefix and the display's
            // save date. The header is written before the data, and the resulting path is
            // returned.
            var exportCScanDataSettings = exportDataController.CreateExportCScanDataSettings(exportLocation, SaveNameGenerator.Prefix.Value, _displaySettings.SaveDateTime.Value, GetAmplitudeMultiplier(), dataSourceIndex);
            exportDataController.WriteExportCScanHeader(exportCScanDataSettings);
            exportDataController.ExportCScanData(exportCScanDataSettings);
            return exportCScanDataSettings.FilePath;
        }

        /// <summary>
        /// Truncates the percentage mode divided by 100 toward zero. For example, 250 gives 2 and
        /// 50 gives 0.
        /// </summary>
        private int GetAmplitudeMultiplier()
        {
            return (int) (_displaySettings.PercentageMode.Value/100);
        }

        public string ExportBScanData(string exportLocation)
        {
            ValidateState();
            ValidateFileAccess();
            var exportDataController = DelegatedFileAccess.CreateExportDataController(_groups);
            // Named from DataFileSaveName, whereas the C-scan export uses the save-name generator
            // prefix.
            var exportBScanDataSettings = exportDataController.CreateExportBScanDataSettings(exportLocation, DataFileSaveName.Value, _displaySettings.SaveDateTime.Value, GetAmplitudeMultiplier());
            exportDataController.WriteExportBScanHeader(exportBScanDataSettings);
            exportDataController.ExportBScanData(exportBScanDataSettings);
            return exportBScanDataSettings.FilePath;
        }

        public void ExportRawCycleData(string filePath)
        {
            ValidateState();
            ValidateFileAccess();
            DelegatedFileAccess.ExportRawCycleData(filePath);
        }

        /// <summary>
        /// A null location returns false instead of throwing. No state check or file-access check
        /// is made here.
        /// </summary>
        public bool Exists(IStorageLocation destination, string fileName)
        {
            if (destination == null)
            {
                return false;
            }
            return System.IO.File.Exists(Path.Combine(destination.FullPath, fileName));
        }

        public OpenResult LoadSetup(IStorageLocation source, string fileName)
        {
            ValidateState();
            fileName.ThrowIfNull(nameof(fileName));
            source.ThrowIfNull(nameof(source));
            ValidateFileAccess();

            var openResult = DelegatedFileAccess.LoadSetup(source, fileName);

            // On a load without validation problems, the hardware-information settings go through
            // the callback before the display state is updated.
            if (!openResult.AnyValidation)
            {
                _updateHardwareInformationSettings(_hardwareInformationSettings);
                _displaySettings.SetIsSetupChange(false);

                if (!openResult.Validation.Any())
                {
                    _displaySettings.DisplayFileName.SetSetupFileName(DelegatedFileAccess.CurrentFileName);
                    _displaySettings.DisplayFileName.DisplaySetupName();
                }
            }

            return openResult;
        }

        public OpenResult LoadLawFile(string lawFilePath, uint groupId)
        {
            ValidateFileAccess();
            return DelegatedFileAccess.LoadLawFile(lawFilePath, groupId);
        }

        public void SaveSetup(IStorageLocation destination, string fileName)
        {
            ValidateState();
            fileName.ThrowIfNull(nameof(fileName));
            destination.ThrowIfNull(nameof(destination));
            ValidateFileAccess();
            DelegatedFileAccess.SaveSetup(destination, fileName);
            _displaySettings.SetIsSetupChange(false);
            // The setup name shown is the fileName argument exactly as passed, and it is not
            // redisplayed here.
            _displaySettings.DisplayFileName.SetSetupFileName(fileName);
        }

        public OpenResult ResetToDefaultSetup()
        {
            IFileAccess fileAccess = DelegatedFileAccess;

            ValidateState();
            // Only the file name is taken from the default path. The folder is rebuilt as a
            // storage location by GetDefaultSetupStorageLocation.
            var setupName = Path.GetFileName(fileAccess.DefaultSetupPath);
            var defaultSetupStorageLocation = GetDefaultSetupStorageLocation();
            // Goes through LoadSetup, so the same state checks and validation handling apply. The
            // adjustments are then discarded and the display is reset, even when validation
            // reported problems.
            var openResult = LoadSetup(defaultSetupStorageLocation, setupName);
            openResult.Adjustment.Clear();
            _displaySettings.ResetToDefaultSetup();

            if (openResult.AnyValidation)
            {
                return openResult;
            }

            // Cleared again because the display reset runs after LoadSetup has already cleared the
            // flag.
            _displaySettings.SetIsSetupChange(false);

            return openResult;
        }

        internal void SetDelegatedFileAccess(IFileAccess delegatedFileAccess, [CallerMemberName] string callerMemberName = "")
        {
            delegatedFileAccess.ThrowIfNull(nameof(delegatedFileAccess));

            // A second assignment throws, so the handler cannot be replaced once it is set.
            if (DelegatedFileAccess != null)
            {
                throw new InvalidOperationException("It is not possible to assign an instance of delegated file access twice.");
            }

            DelegatedFileAccess = delegatedFileAccess;
        }

        public void CreateNewStream(bool forceNewFile)
        {
            // The setup name is redisplayed only when the file access returns true for the new
            // stream.
            if (DelegatedFileAccess.CreateNewStream(forceNewFile))
            {
                _displaySettings.DisplayFileName.DisplaySetupName();
            }
        }

        private void ValidateFileAccess()
        {
            if (DelegatedFileAccess == null)
            {
                throw new InvalidOperationException("FilaAccess handler must be initialized first.");
            }
        }

        /// <summary>
        /// Splits the rooted default path into device, folder and file. Example:
        /// C:\Setups\Default.cfg gives root C:\, which leaves Setups\Default.cfg. Cutting from
        /// where Default.cfg starts leaves the folder Setups\, which is returned as a read-only
        /// location on the C:\ device.
        /// </summary>
        private IStorageLocation GetDefaultSetupStorageLocation()
        {
            IFileAccess fileAccess = DelegatedFileAccess;
            string fullPath = fileAccess.DefaultSetupPath;

            if (!Path.IsPathRooted(fullPath))
            {
                throw new ArgumentException("The provided path has to be rooted.");
            }

            string root = Path.GetPathRoot(fullPath);
            var device = new StorageDevice(root);
            fullPath = fullPath.Remove(0, root.Length);
            string fileName = Path.GetFileName(fullPath);
            fullPath = fullPath.Remove(fullPath.IndexOf(fileName));

            return new StorageLocation(device, fullPath, AccessRights.Read, LocationTypes.DataFolder.ToString());
        }

        private static void ValidateState()
        {
            // Throws whenever the shared state machine's NotInAnalysisNorAcquisition flag is set.
            if (StateMachineAccessor.Instance.NotInAnalysisNorAcquisition.Value)
            {
                throw new InvalidOperationException();
            }
        }
    }
}
