namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// A scan requires a specific configuration; it requires a concrete configuration to be provided when binding to Minoza.Model.Layout.Scans.IConfigurableScan.
    /// </summary>
    internal interface IScanConfigurationFactory
    {
        /// <summary>
        /// Configaration of Group Independent Scan
        /// </summary>
        T CreateNoGroup<T>() where T : IScanConfiguration;

        /// <summary>
        /// Configuration of Scan which is dependent on any specific group.
        /// Group ID will be used in steady creator of grouped scan configurations.
        /// </summary>
        T Create<T>(uint targetGroupId) where T : IScanConfiguration;

        /// <summary>
        /// Configuration of Scan of Current group
        /// </summary>
        T CreateForCurrentGroup<T>(out uint currentGroupId) where T : IScanConfiguration;
    }
}
