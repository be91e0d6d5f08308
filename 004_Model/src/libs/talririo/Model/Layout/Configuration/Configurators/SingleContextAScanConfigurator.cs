using System;

using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Gate;

using BusinessGateEventType = Minoza.BusinessCore.GateEventType;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// Configures A-scan output for one context of a group. The correction level is fixed once the
    /// configuration is applied. The envelope, thickness and position sources can still change
    /// afterwards and then trigger a pipeline rebuild.
    /// </summary>
    internal sealed class SingleContextAScanConfigurator : ISingleContextAScanConfigurator, IDisposable
    {
        private readonly PipelineConfigurationKey _configurationKey;
        private readonly Action _reconfigurePipeline;

        public BusinessCycleDataHandler CombinedDataHandler { get; private set; }

        public SingleContextAScanConfiguration BusinessConfiguration { get; private set; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public SingleContextAScanConfigurator(PipelineConfigurationKey configurationKey, Action reconfigurePipeline)
        {
            if(reconfigurePipeline == null)
            {
                throw new ArgumentNullException(nameof(reconfigurePipeline));
            }

            _configurationKey = configurationKey;
            _reconfigurePipeline = reconfigurePipeline;

            // Starts with no position correction.
            BusinessConfiguration = CreateNewConfiguration(UltrasoundPositionCorrectionLevel.None);
        }

        public void SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel correctionLevel)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot set an initialization parameter on an already applied configuration.");
            }

            if (BusinessConfiguration.PositionCorrectionLevel == correctionLevel)
            {
                return;
            }

            // The configuration is edited in place, so GroupDataID and source settings are kept.
            BusinessConfiguration.PositionCorrectionLevel = correctionLevel;
        }

        public void SetEnvelopeEnabled(bool isEnvelopeEnabled)
        {
            BusinessConfiguration.IsEnvelopeEnabled = isEnvelopeEnabled;

            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void ClearEnvelope()
        {
            // Clears the envelope in place without requesting a rebuild.
            BusinessConfiguration.ClearEnvelope();
        }

        public void SetContextSourceNormal(uint contextId)
        {
            // Switches the source to normal whatever tracking mode was set before. Context IDs
            // above 65535 are truncated.
            BusinessConfiguration.Source.Context.SetNormalSource((ushort)contextId);
        }

        public void SetAmplitudeContextTracking(GateID gateId, SourceContextConfiguration.SourceCondition condition)
        {
            ushort businessGateId = (ushort)gateId;
            // This does not request a pipeline rebuild, even after the configuration is applied.
            BusinessConfiguration.Source.Context.SetAmplitudeSource(businessGateId, condition);
        }

        public void SetThicknessSource(GateID secondGateId, GateEventType secondGateEventType,
            GateID firstGateId, GateEventType firstGateEventType, SourceContextConfiguration.SourceCondition condition)
        {
            BusinessGateEventType businessSecondGateEventType = ModelEnumsConverter.Convert(secondGateEventType);
            BusinessGateEventType businessFirstGateEventType = ModelEnumsConverter.Convert(firstGateEventType);

            // The second gate is passed before the first, in the same order as this method's
            // parameters.
            BusinessConfiguration.Source.Context.SetThicknessSource((ushort)secondGateId, businessSecondGateEventType,
                (ushort)firstGateId, businessFirstGateEventType, condition);

            if(IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetPositionSource(GateID gateId, GateEventType gateEventType, SourceContextConfiguration.SourceCondition condition)
        {
            var businessGateEventType = ModelEnumsConverter.Convert(gateEventType);
            BusinessConfiguration.Source.Context.SetPositionSource((ushort)gateId, businessGateEventType, condition);

            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetContextSource(uint contextId)
        {
            SourceContextConfiguration contextConfiguration = BusinessConfiguration.Source.Context;
            // Only a normal source is retargeted. For any other source type the call does nothing
            // and the tracking setup is kept.
            if(contextConfiguration.Type == SourceContextConfiguration.SourceType.Normal)
            {
                contextConfiguration.SetNormalSource((ushort)contextId);
            }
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
        /// Keeps the accessor and the configuration on the same ID.
        /// </summary>
        public void SetGroupDataID(int groupDataID)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataID);
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            CombinedDataHandler = null;

            GroupDataAccessor.Invalidate();
        }

        private SingleContextAScanConfiguration CreateNewConfiguration(UltrasoundPositionCorrectionLevel positionCorrectionLevel)
        {
            return new SingleContextAScanConfiguration(positionCorrectionLevel)
            {
                Source =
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
