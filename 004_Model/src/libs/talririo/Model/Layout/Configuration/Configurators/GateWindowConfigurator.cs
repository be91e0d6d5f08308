using System;
using System.Collections.Generic;

using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// Configures gate window extraction for one group. The configuration is built once in the
    /// constructor and then edited in place.
    /// </summary>
    internal sealed class GateWindowConfigurator : IGateWindowConfigurator, IDisposable
    {
        private readonly PipelineConfigurationKey _configurationKey;

        public BusinessCycleDataHandler CombinedDataHandler { get; private set; }

        public GateWindowConfiguration BusinessConfiguration { get; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public GateWindowConfigurator(PipelineConfigurationKey configurationKey)
        {
            _configurationKey = configurationKey;
            BusinessConfiguration = CreateNewConfiguration();
        }

        /// <summary>
        /// Keeps the accessor and the configuration on the same ID. Until this is called, the
        /// configuration carries the group ID from the constructor.
        /// </summary>
        public void SetGroupDataID(int groupDataID)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataID);
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        /// <summary>
        /// Replaces the whole gate ID set. This has no applied-state check and requests no pipeline
        /// rebuild.
        /// </summary>
        public void SwapGateIds(IReadOnlyList<ushort> gateIds)
        {
            BusinessConfiguration.ReplaceGateIds(gateIds);
        }
        
        public void SetUltrasoundCorrectionType(UltrasoundPositionCorrectionType correctionType)
        {
            BusinessConfiguration.CorrectionType = ModelEnumsConverter.Convert(correctionType);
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

            CombinedDataHandler += dataHandler;

            return GroupDataAccessor;
        }

        /// <summary>
        /// Only the accessor is invalidated here, and CombinedDataHandler keeps its value.
        /// </summary>
        public void Dispose()
        {
            GroupDataAccessor.Invalidate();
        }

        private GateWindowConfiguration CreateNewConfiguration()
        {
            return new GateWindowConfiguration
            {
                Source = new SourceConfiguration
                {
                    ContextGroupIndex = _configurationKey.GroupId
                },
                GroupDataID = GenerateGroupDataID()
            };
        }

        private int GenerateGroupDataID()
        {
            // In an unchecked context, group IDs above int.MaxValue become negative.
            return (int)_configurationKey.GroupId;
        }
    }
}
