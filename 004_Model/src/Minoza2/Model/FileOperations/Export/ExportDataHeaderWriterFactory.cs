/*
 * Each call returns a new writer with its own new header builder, so no builder state carries over
 * between exports.
 */
namespace Minoza.Model.File.Export
{
    class ExportDataHeaderWriterFactory : IExportDataHeaderWriterFactory
    {
        public IExportCScanHeaderWriter CreateExportCScanHeaderWriter()
        {
            return new ExportCScanHeaderWriter(new ExportCScanHeaderBuilder());
        }

        public IExportBScanHeaderWriter CreateExportBScanHeaderWriter()
        {
            return new ExportBScanHeaderWriter(new ExportBScanHeaderBuilder());
        }
    }
}
