using System;

using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataComponent;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// The configuration is created once and edited in place, so a setter never discards values set
    /// by another setter.
    /// </summary>
    internal sealed class BScanDataConfigurator : IBScanDataConfigurator, IDisposable
    {
        public BScanConfiguration BusinessConfiguration { get; } = new BScanConfiguration();

        public BufferDataHandler CombinedBufferHandler { get; private set; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public BScanDataConfigurator(PipelineConfigurationKey configurationKey)
        {
            BusinessConfiguration.ContextGroupId = configurationKey.GroupId;
        }

        public void SetPositionCorrectionLevel(BusinessCore.UltrasoundPositionCorrectionLevel correctionLevel)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot set an initialization parameter on an already applied configuration.");
            }

            BusinessConfiguration.PositionCorrectionLevel = correctionLevel;
        }

        public void SetContextSource(uint contextId)
        {
            // Context IDs above 65535 are truncated by the ushort cast, so 65536 becomes 0.
            BusinessConfiguration.Context.ContextId = (ushort)contextId;
        }

        public void SetIndexPosition(long indexPosition)
        {
            BusinessConfiguration.IndexPosition.IndexPosition = indexPosition;
        }

        /// <summary>
        /// Handlers are chained into one delegate and can only be added before the configuration is
        /// applied. All handlers share one accessor.
        /// </summary>
        public IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler dataHandler)
        {
            if (dataHandler == null)
            {
                throw new ArgumentNullException(nameof(dataHandler));
            }

            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot register a data handler on an already applied configuration.");
            }

            CombinedBufferHandler += dataHandler;

            return GroupDataAccessor;
        }

        /// <summary>
        /// Only the accessor receives this ID, and BusinessConfiguration is left as it is.
        /// </summary>
        public void SetGroupDataID(int groupDataID)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataID);
        }

        public void Dispose()
        {
            CombinedBufferHandler = null;
            GroupDataAccessor.Invalidate();
        }

        public void SetGpuDestination(IGpuDestination gpu)
        {
            BusinessConfiguration.Gpu = gpu;
        }
    }
}
