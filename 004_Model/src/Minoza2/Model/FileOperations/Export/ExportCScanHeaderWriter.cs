/*
 * Writes the C-scan export header to exportSettings.FilePath, overwriting any existing file. The
 * builder is initialized with the group and data source, then fixed common, axis and gate lines
 * are written. These are followed by a block that depends on the source type and, last, the
 * minimum and maximum thickness lines.
 */
using System.IO;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// Class to write the information in the C-Scan header by accessing configured information on header builder. 
    /// </summary>
    internal class ExportCScanHeaderWriter : IExportCScanHeaderWriter
    {
        private readonly IExportCScanHeaderBuilder _headerBuilder;

        public ExportCScanHeaderWriter(IExportCScanHeaderBuilder headerBuilder)
        {
            _headerBuilder = headerBuilder;
        }

        public void WriteHeader(IGroup group, CScanDataSource cscanDataSource, ExportCScanDataSettings exportSettings)
        {
            // Initialization must come first, because the getters read the state it sets.
            _headerBuilder.Initialize(group, cscanDataSource, exportSettings);
            // Passing append false truncates any existing file at the path before the header is
            // written.
            using (StreamWriter file = new StreamWriter(exportSettings.FilePath, false))
            {
                file.WriteLine(_headerBuilder.GetDataFileName());
                file.WriteLine(_headerBuilder.GetDataFileDate());
                file.WriteLine(_headerBuilder.GetGroupName());
                file.WriteLine(_headerBuilder.GetFocalLaw());
                // The gate name line appears only in the C-scan header, not in the B-scan one.
                file.WriteLine(_headerBuilder.GetGateName());
                // - CScan specific -
                file.WriteLine(_headerBuilder.GetCScanType());
                file.WriteLine(_headerBuilder.GetScanStart());
                file.WriteLine(_headerBuilder.GetScanQty());
                file.WriteLine(_headerBuilder.GetScanResolution());
                file.WriteLine(_headerBuilder.GetIndexStart());
                file.WriteLine(_headerBuilder.GetIndexQty());
                file.WriteLine(_headerBuilder.GetIndexResolution());
                // Gate start, length and level are written for every source type.
                file.WriteLine(_headerBuilder.GetGateStart());
                file.WriteLine(_headerBuilder.GetGateLength());
                file.WriteLine(_headerBuilder.GetGateLevel());
                // Exactly one type-specific block is written. The flags are checked in the order
                // thickness, amplitude, position, so the first true flag wins. If none is set, no
                // block appears.
                if (cscanDataSource.IsThickness)
                {
                    file.WriteLine(_headerBuilder.GetThicknessResolution());
                } 
                else if (cscanDataSource.IsAmplitude)
                {
                    // Only amplitude sources get the bit depth and the full amplitude
                    // start/end/resolution set.
                    file.WriteLine(_headerBuilder.GetBitDepth());
                    file.WriteLine(_headerBuilder.GetAmplitudeStart());
                    file.WriteLine(_headerBuilder.GetAmplitudeEnd());
                    file.WriteLine(_headerBuilder.GetAmplitudeResolution());
                } 
                else if (cscanDataSource.IsPosition)
                {
                    file.WriteLine(_headerBuilder.GetPositionResolution());
                }
                // The minimum and maximum thickness lines are written whatever the source type.
                file.WriteLine(_headerBuilder.GetMinThickness());
                file.WriteLine(_headerBuilder.GetMaxThickness());
            }
        }
    }
}
