/*
 * Holds the top-scan total focusing method data configuration for one pipeline group, initialized
 * with a buffer size of two, the group added to its source context groups and the group id as
 * group data id. Buffer handlers registered before the owner sets IsConfigurationApplied are
 * merged into one delegate and get the shared group data accessor; later registration throws.
 * Dispose drops the handlers and invalidates that accessor, leaving the configuration as it is.
 */
using System;

using Minoza.DataComponent;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;


namespace Minoza.Model.Layout.Configuration.Configurators
{
    internal sealed class TotalFocusingMethodTopScanDataConfigurator : ITotalFocusingMethodTopScanDataConfigurator,
        IDisposable
    {
        /// <summary>
        /// Default for BusinessConfiguration.BufferSize until SetBufferScanSize writes a new value.
        /// </summary>
        private const int InitialBufferSize = 2;

        private readonly PipelineConfigurationKey _configurationKey;

        public TotalFocusingMethodTopScanDataConfigurator(PipelineConfigurationKey configurationKey)
        {
            // Must precede CreateNewConfiguration, which reads the key's GroupId.
            _configurationKey = configurationKey;

            BusinessConfiguration = CreateNewConfiguration();
        }

        public BufferDataHandler CombinedBufferHandler { get; private set; }

        public TotalFocusingMethodTopScanDataConfiguration BusinessConfiguration { get; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        /// <summary>
        /// Overwrites BufferSize at any time, with no IsConfigurationApplied check.
        /// </summary>
        public void SetBufferScanSize(int bufferScanSize)
        {
            BusinessConfiguration.BufferSize = bufferScanSize;
        }

        public IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler bufferHandler)
        {
            if (bufferHandler is null)
            {
                throw new ArgumentNullException(nameof(bufferHandler));
            }

            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException(
                    $"Cannot register a data handler on an already applied configuration.");
            }

            // The first handler is stored as is, since Delegate.Combine with null returns its
            // other argument.
            CombinedBufferHandler = (BufferDataHandler) Delegate.Combine(CombinedBufferHandler, bufferHandler);

            return GroupDataAccessor;
        }

        public void SetGpuDestination(IGpuDestination gpu)
        {
            BusinessConfiguration.Gpu = gpu;
        }

        public void SetGroupDataID(int groupDataID)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataID);
            // Mirrors the accessor's id into the configuration after initialization.
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            CombinedBufferHandler = null;
            GroupDataAccessor.Invalidate();
        }

        private TotalFocusingMethodTopScanDataConfiguration CreateNewConfiguration()
        {
            return new TotalFocusingMethodTopScanDataConfiguration
            {
                SourceContextGroups = {_configurationKey.GroupId},
                BufferSize = InitialBufferSize,
                GroupDataID = GenerateGroupDataID()
            };
        }

        private int GenerateGroupDataID()
        {
            return (int) _configurationKey.GroupId;
        }
    }
}
