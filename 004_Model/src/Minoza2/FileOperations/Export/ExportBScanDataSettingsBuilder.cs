/*
 * Builds B-scan export settings. It relies on the base class for the shared axis and context
 * setup, and passes the current group's soft gain into the new settings object.
 */
using System;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
    internal class ExportBScanDataSettingsBuilder : ExportDataSettingsBuilder<ExportBScanDataSettings>, IExportBScanDataSettingsBuilder
    {
        public ExportBScanDataSettingsBuilder(IGroups groups, IIndexAxisBuilderFactory indexAxisBuilderFactory) : base(groups, indexAxisBuilderFactory)
        {
        }

        public override ExportBScanDataSettings CreateSettings(string exportLocation, string dataFileName, DateTime dataFileDate, int amplitudeMultipier)
        {
            return new ExportBScanDataSettings(ExportDataHelper.GetFilePath(exportLocation, dataFileName, ".txt"), dataFileName, dataFileDate, amplitudeMultipier, CurrentGroup.AmplitudeSettings.SoftGain.Value);
        }
    }
}
