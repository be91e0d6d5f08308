/*
 * Holds the side-scan total focusing method data configuration for one pipeline group, starting
 * with a buffer size of two and the group id as group data id. Buffer data handlers are combined
 * into one multicast delegate and all share one group data accessor; registration throws once the
 * owner sets IsConfigurationApplied. Buffer size, GPU destination and group data id can be set
 * with no such check. Dispose clears the handlers and invalidates the accessor.
 */
using System;
using Minoza.DataComponent;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    internal sealed class TotalFocusingMethodSideScanDataConfigurator : ITotalFocusingMethodSideScanDataConfigurator,
        IDisposable
    {
        /// <summary>
        /// Buffer size used until SetBufferSize overrides it.
        /// </summary>
        private const int InitialBufferSize = 2;

        private readonly PipelineConfigurationKey _configurationKey;

        public BufferDataHandler CombinedBufferHandler { get; private set; }

        public TotalFocusingMethodSideScanDataConfiguration BusinessConfiguration { get; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public TotalFocusingMethodSideScanDataConfigurator(PipelineConfigurationKey configurationKey)
        {
            // Assigned before CreateNewConfiguration, which reads GroupId from it.
            _configurationKey = configurationKey;

            BusinessConfiguration = CreateNewConfiguration();
        }

        public void SetBufferSize(int bufferSize)
        {
            BusinessConfiguration.BufferSize = bufferSize;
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

            // Delegate.Combine returns the handler itself when nothing is registered yet.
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
            // The configuration takes the id the accessor holds after initialization.
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            CombinedBufferHandler = null;
            GroupDataAccessor.Invalidate();
        }

        private TotalFocusingMethodSideScanDataConfiguration CreateNewConfiguration()
        {
            return new TotalFocusingMethodSideScanDataConfiguration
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
