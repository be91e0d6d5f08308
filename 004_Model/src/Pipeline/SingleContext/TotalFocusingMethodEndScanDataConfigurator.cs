/*
 * Holds the end-scan total focusing method data configuration for one pipeline group, created in
 * the constructor from the group id. Callers register cycle data handlers, which are combined into
 * one delegate and all receive the same group data accessor, until the owner sets
 * IsConfigurationApplied; after that registration throws. Dispose releases the handlers and
 * invalidates the accessor.
 */
using System;

using Minoza.DataComponent;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    internal sealed class TotalFocusingMethodEndScanDataConfigurator : ITotalFocusingMethodEndScanDataConfigurator,
        IDisposable
    {
        private readonly PipelineConfigurationKey _configurationKey;
        
        public TotalFocusingMethodEndScanDataConfigurator(PipelineConfigurationKey configurationKey)
        {
            _configurationKey = configurationKey;

            BusinessConfiguration = CreateNewConfiguration();
        }

        public BusinessCycleDataHandler CombinedDataHandler { get; private set; }

        public TotalFocusingMethodEndScanDataConfiguration BusinessConfiguration { get; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler)
        {
            if (dataHandler is null)
            {
                throw new ArgumentNullException(nameof(dataHandler));
            }

            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException(
                    $"Cannot register a data handler on an already applied configuration.");
            }

            // A null CombinedDataHandler is replaced by the handler itself; later ones extend the
            // multicast chain.
            CombinedDataHandler = (BusinessCycleDataHandler) Delegate.Combine(CombinedDataHandler, dataHandler);

            return GroupDataAccessor;
        }

        public void SetGroupDataID(int groupDataID)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataID);
            // The configuration reads the id back from the accessor after it is initialized.
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            CombinedDataHandler = null;
            GroupDataAccessor.Invalidate();
        }

        private TotalFocusingMethodEndScanDataConfiguration CreateNewConfiguration()
        {
            return new TotalFocusingMethodEndScanDataConfiguration
            {
                SourceContextGroups = {_configurationKey.GroupId},
                GroupDataID = GenerateGroupDataID()
            };
        }

        public void SetGpuDestination(IGpuDestination gpu)
        {
            // Has no IsConfigurationApplied check, so the destination can be replaced after the
            // configuration is applied.
            BusinessConfiguration.Gpu = gpu;
        }

        private int GenerateGroupDataID()
        {
            return (int) _configurationKey.GroupId;
        }
    }
}
