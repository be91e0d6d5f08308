/*
 * Drives the C-scan and B-scan exports for the currently selected group. Each export has three
 * steps: create the settings, write the header, then hand the settings to IFileAccess to write the
 * data. Settings builders are made fresh on each call from a factory. Header writers come from a
 * second factory. _dataSourceIndex is the state that the C-scan calls share.
 */
using System;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Class created to handle export data operations, since the beginning of the export operation, header information and the file formatting process.
    /// </summary>
    public class ExportDataController : IExportDataController
    {
        private readonly IGroups _groups;
        private readonly IFileAccess _fileAccess;
        private readonly IExportDataSettingsBuilderFactory _exportDataSettingsBuilderFactory;
        private readonly IExportDataHeaderWriterFactory _exportDataHeaderWriterFactory;
        /// <summary>
        /// Set by CreateExportCScanDataSettings and read again by WriteExportCScanHeader, so the
        /// header uses the data source chosen at creation.
        /// </summary>
        private int _dataSourceIndex;

        /// <summary>
        /// Chains to the internal constructor with the default factories. The settings builder
        /// factory receives the same groups.
        /// </summary>
        public ExportDataController(IGroups groups, IFileAccess fileAccess)
            : this(groups, fileAccess, new ExportDataSettingsBuilderFactory(groups), new ExportDataHeaderWriterFactory())
        {
            _groups = groups;
            _fileAccess = fileAccess;
        }

        internal ExportDataController(IGroups groups, IFileAccess fileAccess, IExportDataSettingsBuilderFactory exportDataSettingsBuilderFactory, IExportDataHeaderWriterFactory exportDataHeaderWriterFactory)
        {
            _groups = groups;
            _fileAccess = fileAccess;
            _exportDataSettingsBuilderFactory = exportDataSettingsBuilderFactory;
            _exportDataHeaderWriterFactory = exportDataHeaderWriterFactory;
        }

        public ExportCScanDataSettings CreateExportCScanDataSettings(string exportLocation, string dataFileSaveName, DateTime dataFileSaveDate, int amplitudeMultiplier, int dataSourceIndex)
        {
            _dataSourceIndex = dataSourceIndex;
            // Throws if dataSourceIndex is outside the current group's C-scan data sources, and
            // this happens before any builder is made.
            var cscanDataSource = _groups.CurrentSelection.Value.CScanDataSources[_dataSourceIndex].Value;
            // A new builder captures the group selected at this moment.
            var settingsBuilder = _exportDataSettingsBuilderFactory.CreateExportCScanDataSettingsBuilder();
            var settings = settingsBuilder.CreateSettings(exportLocation, dataFileSaveName, dataFileSaveDate, amplitudeMultiplier);
            // InitializeDataLayerContextIdPair runs before InitializePositionConverter because the
            // converter reads settings.FirstContextId.
            settingsBuilder.InitializeScanAxis(settings);
            settingsBuilder.InitializeIndexAxis(settings);
            settingsBuilder.InitializeGatesInfo(settings, cscanDataSource);
            settingsBuilder.InitializeDataLayerContextIdPair(settings);
            settingsBuilder.InitializePositionConverter(settings);
            return settings;
        }

        public void WriteExportCScanHeader(ExportCScanDataSettings exportSettings)
        {
            // The group is read again here, so the selection must not change between creating the
            // settings and writing the header.
            var group = _groups.CurrentSelection.Value;
            var cscanDataSource = group.CScanDataSources[_dataSourceIndex].Value;
            _exportDataHeaderWriterFactory.CreateExportCScanHeaderWriter().WriteHeader(group, cscanDataSource, exportSettings);
        }

        public void ExportCScanData(ExportCScanDataSettings exportSettings)
        {
            _fileAccess.ExportCScanData(exportSettings);
        }

        /// <summary>
        /// Unlike the C-scan path, B-scan settings get no gate info and no position converter.
        /// </summary>
        public ExportBScanDataSettings CreateExportBScanDataSettings(string exportLocation, string dataFileSaveName, DateTime dataFileSaveDate, int amplitudeMultiplier)
        {
            var settingsBuilder = _exportDataSettingsBuilderFactory.CreateExportBScanDataSettingsBuilder();
            var settings = settingsBuilder.CreateSettings(exportLocation, dataFileSaveName, dataFileSaveDate, amplitudeMultiplier);
            settingsBuilder.InitializeScanAxis(settings);
            settingsBuilder.InitializeIndexAxis(settings);
            settingsBuilder.InitializeDataLayerContextIdPair(settings);
            return settings;
        }

        public void WriteExportBScanHeader(ExportBScanDataSettings exportSettings)
        {
            // Uses the group selected at call time, like the C-scan header.
            _exportDataHeaderWriterFactory.CreateExportBScanHeaderWriter().WriteHeader(_groups.CurrentSelection.Value, exportSettings);
        }

        public void ExportBScanData(ExportBScanDataSettings exportSettings)
        {
            _fileAccess.ExportBScanData(exportSettings);
        }
    }
}
