namespace Minoza.Model.File.Export
{
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>
    /// This class creates the builders of export data settings
    /// </summary>
    internal class ExportDataSettingsBuilderFactory : IExportDataSettingsBuilderFactory
    {
        private readonly IGroups _groups;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExportDataSettingsBuilderFactory"/> class.
        /// </summary>
        /// <param name="groups">Groups</param>
        public ExportDataSettingsBuilderFactory(IGroups groups)
        {
            // The same groups instance is shared by every builder this factory creates.
            _groups = groups;
        }

        /// <inheritdoc />
        public IExportCScanDataSettingsBuilder CreateExportCScanDataSettingsBuilder()
        {
            // Each builder gets its own IndexAxisBuilderFactory, which holds no state.
            return new ExportCScanDataSettingsBuilder(_groups, new IndexAxisBuilderFactory());
        }

        /// <inheritdoc />
        public IExportBScanDataSettingsBuilder CreateExportBScanDataSettingsBuilder()
        {
            return new ExportBScanDataSettingsBuilder(_groups, new IndexAxisBuilderFactory());
        }
    }
}
