using System;

using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataComponent;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// Builds the A-scan formation configuration for one group. Correction level and leg count can
    /// change only before the configuration is applied, and each change replaces
    /// BusinessConfiguration with a new instance.
    /// </summary>
    internal sealed class AScanFormationConfigurator : IAScanFormationConfigurator, IDisposable
    {
        private readonly PipelineConfigurationKey _configurationKey;

        private UltrasoundPositionCorrectionLevel _correctionLevel;

        public BusinessCycleDataHandler CombinedDataHandler { get; private set; }

        public AScanFormationConfiguration BusinessConfiguration { get; private set; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        private int _maximumVolumetricLegCount = int.MaxValue; //UMAX unlimited

        public AScanFormationConfigurator(PipelineConfigurationKey configurationKey)
        {
            _configurationKey = configurationKey;
            BusinessConfiguration = CreateNewConfiguration();
        }

        public void SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel correctionLevel)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot set an initialization parameter on an already applied configuration.");
            }

            // When the value is unchanged, the method returns early and the rebuild below is
            // skipped.
            if (BusinessConfiguration.PositionCorrectionLevel == correctionLevel)
            {
                return;
            }

            _correctionLevel = correctionLevel;
            // Rebuilding drops any GroupDataID or Gpu set on the old instance, so call
            // SetGroupDataID and SetGpuDestination after this setter and
            // SetMaximumVolumetricLegCount.
            BusinessConfiguration = CreateNewConfiguration();
        }

        public void SetMaximumVolumetricLegCount(int legCount)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot set an initialization parameter on an already applied configuration.");
            }

            if (BusinessConfiguration.MaximumVolumetricLegsCount == legCount)
            {
                return;
            }
            
            _maximumVolumetricLegCount = legCount;
            BusinessConfiguration = CreateNewConfiguration();
        }

        public IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler)
        {
            if (dataHandler == null)
            {
                throw new ArgumentNullException(nameof(dataHandler));
            }

            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot register a data handler on an already applied configuration.");
            }
            
            // Handlers are combined into one multicast delegate. A handler registered twice runs
            // twice, and every handler receives the same shared accessor.
            CombinedDataHandler += dataHandler;

            return GroupDataAccessor;
        }

        public void SetGroupDataID(uint groupDataID)
        {
            // In the default unchecked context the uint round-trips through int without loss:
            // 3000000000 is stored as -1294967296 and then cast back to 3000000000.
            GroupDataAccessor.InitializeGroupDataID((int)groupDataID);
            BusinessConfiguration.GroupDataID = (uint)GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            CombinedDataHandler = null;
            // After this, holders of the returned accessor see IsInitialized false and ID -1.
            GroupDataAccessor.Invalidate();
        }

        public void SetGpuDestination(IGpuDestination gpu)
        {
            BusinessConfiguration.Gpu = gpu;
        }

        private AScanFormationConfiguration CreateNewConfiguration()
        {
            return new AScanFormationConfiguration
            {
                PositionCorrectionLevel = _correctionLevel,
                MaximumVolumetricLegsCount = _maximumVolumetricLegCount,
                SourceContextGroups =
                    {
                       _configurationKey.GroupId
                    },
                GroupDataID = GenerateGroupDataID()
            };
        }

        /// <summary>
        /// The initial group data ID is the group ID of the key.
        /// </summary>
        private uint GenerateGroupDataID()
        {
            return _configurationKey.GroupId;
        }
    }
}
