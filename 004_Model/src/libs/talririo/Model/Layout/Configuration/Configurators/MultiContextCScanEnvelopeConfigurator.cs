using System;
using System.Collections.Generic;

using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration;
using Minoza.Model.UltrasoundTechnology.Gate;

using ModelGateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;
using BusinessGateEventType = Minoza.BusinessCore.GateEventType;
using DataType = Minoza.Model.Data.DataType;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// Configures a C-scan envelope for one group over a chosen set of contexts. Every setter
    /// rebuilds the whole configuration from the stored fields, so each rebuild reflects all
    /// current choices.
    /// </summary>
    internal sealed class MultiContextCScanEnvelopeConfigurator : IMultiContextCScanEnvelopeConfigurator, IDisposable
    {
        private readonly List<uint> _contextIds = new List<uint>();

        private readonly PipelineConfigurationKey _configurationKey;
        private readonly Action _reconfigurePipeline;

        private DataType _dataType;
        private EchoType? _echoType;

        private GateID _sourceGateId;

        private AScanSynchronizationType _aScanSynchronization;

        private BusinessGateEventType? _gateEventType;

        public BusinessCycleDataHandler CombinedDataHandler { get; private set; }

        public MultiContextCScanEnvelopeConfiguration BusinessConfiguration { get; private set; }

        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();

        public MultiContextCScanEnvelopeConfigurator(PipelineConfigurationKey configurationKey, Action reconfigurePipeline)
        {
            if(reconfigurePipeline == null)
            {
                throw new ArgumentNullException(nameof(reconfigurePipeline));
            }

            _configurationKey = configurationKey;
            _reconfigurePipeline = reconfigurePipeline;

            BusinessConfiguration = CreateNewConfiguration();

            // This is assigned after the first build, so the initial configuration has no gate
            // event type. Peak applies from the next rebuild on.
            _gateEventType = BusinessGateEventType.Peak;
        }

        public void SetSourceGate(GateID gateId)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot set an initialization parameter on an already applied configuration.");
            }

            // An unchanged gate skips the rebuild.
            if (BusinessConfiguration.GateId == (ushort)gateId)
            {
                return;
            }

            _sourceGateId = gateId;
            BusinessConfiguration = CreateNewConfiguration();
        }

        public void SetContexts(IEnumerable<uint> contextIds)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot set an initialization parameter on an already applied configuration.");
            }

            // The IDs are copied into the list, so later changes to the caller's sequence have no
            // effect. An empty sequence leaves no contexts.
            _contextIds.Clear();
            _contextIds.AddRange(contextIds);

            BusinessConfiguration = CreateNewConfiguration();
        }

        public void SetDataType(DataType dataType, EchoType? echoType = null)
        {
            // Amplitude takes no echo type and Position requires one. After this method, the
            // Position branch of CreateNewConfiguration can read _echoType.Value.
            if(dataType == DataType.Amplitude && echoType != null)
            {
                throw new ArgumentException("Cannot set echo type for amplitude.", nameof(echoType));
            }

            if(dataType == DataType.Position && !echoType.HasValue)
            {
                throw new ArgumentException("Echo type is needed for position.", nameof(echoType));
            }
            
            _dataType = dataType;
            _echoType = echoType;

            BusinessConfiguration = CreateNewConfiguration();

            // The rebuild resets GroupDataID to the generated value. Re-initializing the accessor
            // keeps handlers on the same ID: switching group 7 from amplitude to position moves
            // both from 1007 to 2007.
            SetGroupDataId(BusinessConfiguration.GroupDataID);

            // Unlike SetSourceGate and SetContexts, this may change after the configuration is
            // applied, and then it requests a pipeline rebuild.
            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetGateEventType(ModelGateEventType? gateEventType)
        {
            if (!gateEventType.HasValue)
            {
                // A null event type is passed on as null to the position factories.
                _gateEventType = null;
            }
            else
            {
                _gateEventType = ModelEnumsConverter.GateEventTypeConverter.Convert(gateEventType.Value);
            }

            BusinessConfiguration = CreateNewConfiguration();

            SetGroupDataId(BusinessConfiguration.GroupDataID);

            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        /// <summary>
        /// There is no applied-state check, so this works both before and after the configuration
        /// is applied.
        /// </summary>
        public void SetAScanSynchronization(AScanSynchronizationType aScanSynchronization)
        {
            _aScanSynchronization = aScanSynchronization;
            BusinessConfiguration = CreateNewConfiguration();

            SetGroupDataId(BusinessConfiguration.GroupDataID);

            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        /// <summary>
        /// Clears the envelope in place without rebuilding or reconfiguring.
        /// </summary>
        public void ClearEnvelope()
        {
            BusinessConfiguration.ClearEnvelope();
        }

        public IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler)
        {
            if(dataHandler == null)
            {
                throw new ArgumentNullException(nameof(dataHandler));
            }

            if(IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot register a data handler on an already applied configuration.");
            }

            CombinedDataHandler += dataHandler;

            return GroupDataAccessor;
        }

        public void SetGroupDataId(int groupDataId)
        {
            GroupDataAccessor.InitializeGroupDataID(groupDataId);
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            CombinedDataHandler = null;
            GroupDataAccessor.Invalidate();
        }

        private MultiContextCScanEnvelopeConfiguration CreateNewConfiguration()
        {
            // Any synchronization value other than Synchronized builds an unsynchronized envelope.
            bool isSynchronized = _aScanSynchronization == AScanSynchronizationType.Synchronized;

            MultiContextCScanEnvelopeConfiguration configuration;
            switch (_dataType)
            {
                case DataType.Amplitude:
                    configuration = MultiContextCScanEnvelopeConfiguration.Factory.CreateForAmplitude(new List<uint>
                    {
                        _configurationKey.GroupId
                    }, _contextIds, (ushort)_sourceGateId, isSynchronized);
                    break;

                case DataType.Position:
                    // For position, the echo type selects true-depth or half-path distance.
                    switch (_echoType.Value)
                    {
                        case EchoType.PulseEchoTrue:
                            configuration = MultiContextCScanEnvelopeConfiguration.Factory.CreateForTrueDepthDistance(new List<uint>
                            {
                                _configurationKey.GroupId
                            }, _contextIds, (ushort)_sourceGateId, isSynchronized, _gateEventType);
                            break;

                        case EchoType.PulseEchoHalfPath:
                            configuration = MultiContextCScanEnvelopeConfiguration.Factory.CreateForHalfPathDistance(new List<uint>
                            {
                                _configurationKey.GroupId
                            }, _contextIds, (ushort)_sourceGateId, isSynchronized, _gateEventType);
                            break;

                        default:
                            throw new NotSupportedException($"Invalid or unsupported echo type {_echoType}.");
                    }
                    break;

                default:
                    throw new NotSupportedException($"Invalid or unsupported data type {_dataType}.");
            }

            // Overrides whatever ID the factory assigned.
            configuration.GroupDataID = GenerateGroupDataId();

            return configuration;
        }

        private int GenerateGroupDataId()
        {
            // The offset separates the two data types of one group: group 7 gives 1007 for
            // amplitude and 2007 for any other type.
            int dataTypeOffset = _dataType == DataType.Amplitude ? 1000 : 2000;

            return (int)_configurationKey.GroupId + dataTypeOffset;
        }
    }
}
