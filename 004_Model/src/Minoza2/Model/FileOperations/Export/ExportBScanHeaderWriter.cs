/*
 * Writes the B-scan export header as one "name = value" line per builder getter, in a fixed order.
 * The builder is initialized first, and the file at exportSettings.FilePath is overwritten rather
 * than appended to.
 */
using System.IO;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Class to write the information in the B-Scan header by accessing configured information on header builder. 
    /// </summary>
    internal class ExportBScanHeaderWriter : IExportBScanHeaderWriter
    {
        private readonly IExportBScanHeaderBuilder _headerBuilder;

        public ExportBScanHeaderWriter(IExportBScanHeaderBuilder headerBuilder)
        {
            _headerBuilder = headerBuilder;
        }

        public void WriteHeader(IGroup group, ExportBScanDataSettings exportSettings)
        {
            // Initialization must come first, because every getter below depends on the group,
            // settings, formatters and amplitude axis it sets.
            _headerBuilder.Initialize(group, exportSettings);
            // Passing append false creates or truncates the file, so the header becomes the start
            // of a fresh file.
            using (StreamWriter file = new StreamWriter(exportSettings.FilePath, false))
            {
                file.WriteLine(_headerBuilder.GetDataFileName());
                file.WriteLine(_headerBuilder.GetDataFileDate());
                file.WriteLine(_headerBuilder.GetGroupName());
                file.WriteLine(_headerBuilder.GetFocalLaw());
                // - B-Scan specific -
                file.WriteLine(_headerBuilder.GetBScanType());
                // The scan axis lines, then the index axis lines, then the ultrasound time-axis
                // lines follow.
                file.WriteLine(_headerBuilder.GetScanStart());
                file.WriteLine(_headerBuilder.GetScanQty());
                file.WriteLine(_headerBuilder.GetScanResolution());
                file.WriteLine(_headerBuilder.GetIndexStart());
                file.WriteLine(_headerBuilder.GetIndexQty());
                file.WriteLine(_headerBuilder.GetIndexResolution());
                file.WriteLine(_headerBuilder.GetUSoundStart());
                file.WriteLine(_headerBuilder.GetUSoundQty());
                file.WriteLine(_headerBuilder.GetUSoundResolution());
                // Amplitude minimum and maximum repeat the amplitude axis start and end. The start
                // and resolution lines come from the shared base builder.
                file.WriteLine(_headerBuilder.GetAmplitudeMinimum());
                file.WriteLine(_headerBuilder.GetAmplitudeMaximum());
                file.WriteLine(_headerBuilder.GetAmplitudeStart());
                file.WriteLine(_headerBuilder.GetAmplitudeResolution());
                file.WriteLine(_headerBuilder.GetAmplitudeScale());
                file.WriteLine(_headerBuilder.GetAmplitudeUnit());
            }
        }
    }
}
