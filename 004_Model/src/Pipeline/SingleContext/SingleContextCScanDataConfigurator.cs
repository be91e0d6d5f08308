/*
 * Builds and holds the C-scan data configuration for one pipeline group and tracks which gates
 * feed it. Each gate registration draws a fresh data id from the injected generator, adds the gate
 * to the configuration and records the pairing in both directions, so a repeated registration
 * returns the earlier id. Registration of gates and handlers throws once the owner sets
 * IsConfigurationApplied, while thickness and position source changes made after that run the
 * reconfigure callback. Dispose drops the combined handler and invalidates the shared group data
 * accessor but leaves the configuration in place.
 */
using System;
using System.Collections.Generic;

using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using GateEventType = Minoza.BusinessCore.GateEventType;

using BaseUtil.Net.Id;
using Minoza.BusinessCore;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    internal sealed class SingleContextCScanDataConfigurator : ISingleContextCScanDataConfigurator,
        IDisposable
    {
        /// <summary>
        /// Maps every issued data id back to its gate, for amplitude and position registrations
        /// alike.
        /// </summary>
        private readonly Dictionary<CScanDataIdentifier, UltrasoundTechnology.Gate.GateID> _registeredGateDataIds =
            new Dictionary<CScanDataIdentifier, UltrasoundTechnology.Gate.GateID>();

        /// <summary>
        /// Amplitude and position registrations are kept apart, so one gate can hold one id of each
        /// kind.
        /// </summary>
        private readonly Dictionary<UltrasoundTechnology.Gate.GateID, CScanDataIdentifier> _registeredAmplitudeGates =
            new Dictionary<UltrasoundTechnology.Gate.GateID, CScanDataIdentifier>();

        private readonly Dictionary<UltrasoundTechnology.Gate.GateID, CScanDataIdentifier> _registeredPositionGates
            = new Dictionary<UltrasoundTechnology.Gate.GateID, CScanDataIdentifier>();

        private readonly PipelineConfigurationKey _configurationKey;
        /// <summary>
        /// Invoked after thickness or position source changes once the configuration is applied.
        /// </summary>
        private readonly Action _reconfigurePipeline;

        public SingleContextCScanDataConfigurator(PipelineConfigurationKey configurationKey,
            Action reconfigurePipeline, IIdGenerator<ushort> customCScanDataIdGenerator)
        {
            if (reconfigurePipeline == null)
            {
                throw new ArgumentNullException(nameof(reconfigurePipeline));
            }

            if (customCScanDataIdGenerator == null)
            {
                throw new ArgumentNullException(nameof(customCScanDataIdGenerator));
            }

            // _configurationKey must be set before CreateNewConfiguration, which reads its
            // GroupId.
            _configurationKey = configurationKey;
            _reconfigurePipeline = reconfigurePipeline;
            _customCScanDataIdGenerator = customCScanDataIdGenerator;

          
            BusinessConfiguration = CreateNewConfiguration();
        }
        private readonly IIdGenerator<ushort> _customCScanDataIdGenerator;

        public BusinessCycleDataHandler CombinedDataHandler  { get; private set; }
        
        public SingleContextCScanDataConfiguration BusinessConfiguration  { get; private set; }

        public IReadOnlyDictionary<CScanDataIdentifier, UltrasoundTechnology.Gate.GateID> RegisteredGateDataIds 
            => _registeredGateDataIds;

        /// <summary>
        /// Set by the owner once the configuration is in use; it gates the registration methods and
        /// the reconfigure calls.
        /// </summary>
        public bool IsConfigurationApplied { get; set; }

        public GroupDataAccessor GroupDataAccessor { get; } = new GroupDataAccessor();


        public CScanDataIdentifier RegisterAmplitudeGate(
            UltrasoundTechnology.Gate.GateID gateId, UltrasoundTechnology.Gate.GateSignalPolarity gateSignalPolarity)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException(
                    $"Cannot set an initialization parameter on an already applied configuration.");
            }

            // A gate already registered for amplitude returns its first id, and the polarity
            // passed in the new call is ignored.
            if (!_registeredAmplitudeGates.TryGetValue(gateId, out CScanDataIdentifier gateDataId))
            {
                // The generator's ushort is widened to uint; the Add calls below throw if the
                // generator repeats an id already in _registeredGateDataIds.
                gateDataId = new CScanDataIdentifier((uint) _customCScanDataIdGenerator.GetNext());
                BusinessConfiguration.AddGateAmplitude(gateDataId, (ushort) gateId, gateSignalPolarity);

                _registeredGateDataIds.Add(gateDataId, gateId);
                _registeredAmplitudeGates.Add(gateId, gateDataId);
            }

            return gateDataId;
        }

        public CScanDataIdentifier RegisterPositionGate(
            UltrasoundTechnology.Gate.GateID gateId, UltrasoundTechnology.Gate.GateEventType eventType,
            UltrasoundTechnology.UltrasoundCorrectionType ultrasoundCorrection,
            UltrasoundFoundation.AngleCorrectionType angleCorrection)
        {
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException(
                    $"Cannot set an initialization parameter on an already applied configuration.");
            }

            // As with amplitude gates, a repeat returns the stored id and ignores the event type
            // and corrections passed now.
            if (!_registeredPositionGates.TryGetValue(gateId, out CScanDataIdentifier gateDataId))
            {
                // The event type is converted to its business enum and the two corrections are
                // merged by ModelToBusiness, which throws for unsupported ultrasound corrections
                // before any id is drawn.
                var businessGateEventType = Tool.Converter.ModelEnumsConverter.Convert(eventType);
                UltrasoundPositionCorrectionType businessUltrasoundPostionCorrection =
                    ModelToBusiness(ultrasoundCorrection, angleCorrection);

                gateDataId = new CScanDataIdentifier((uint) _customCScanDataIdGenerator.GetNext());
                BusinessConfiguration.AddGatePosition(gateDataId, (ushort) gateId,
                    businessGateEventType, businessUltrasoundPostionCorrection, false, false);

                _registeredGateDataIds.Add(gateDataId, gateId);
                _registeredPositionGates.Add(gateId, gateDataId);
            }

            return gateDataId;
        }

        /// <summary>
        /// Unlike gate registration, neither this nor the source setters below check
        /// IsConfigurationApplied; only the thickness and position setters trigger a reconfigure.
        /// </summary>
        public void SetReadingDescriptors(IEnumerable<Reading.ReadingDescriptor> readingDescriptors, bool clearConfigurations)
        {
            if (readingDescriptors == null)
            {
                throw new ArgumentNullException(nameof(readingDescriptors));
            }

            // Without clearConfigurations the new readings are added to whatever the configuration
            // already holds.
            if (clearConfigurations)
            {
                BusinessConfiguration.ClearConfigurations();
            }

            Reading.ReadingConfigurationFactory.AddRange(readingDescriptors, BusinessConfiguration);
        }

        public void SetAmplitudeContextTracking(UltrasoundTechnology.Gate.GateID gateId,
            SourceContextConfiguration.SourceCondition condition)
        {
            BusinessConfiguration.Source.Context.SetAmplitudeSource((ushort) gateId, condition);
        }

        public void SetContextSourceNormal(uint contextId)
        {
            BusinessConfiguration.Source.Context.SetNormalSource((ushort) contextId);
        }

        public void SetThicknessSource(UltrasoundTechnology.Gate.GateID secondGateId,
            UltrasoundTechnology.Gate.GateEventType secondGateEventType,
            UltrasoundTechnology.Gate.GateID firstGateId,
            UltrasoundTechnology.Gate.GateEventType firstGateEventType,
            SourceContextConfiguration.SourceCondition condition)
        {
            GateEventType businessSecondGateEventType =
                Tool.Converter.ModelEnumsConverter.Convert(secondGateEventType);
            GateEventType businessFirstGateEventType =
                Tool.Converter.ModelEnumsConverter.Convert(firstGateEventType);

            BusinessConfiguration.Source.Context.SetThicknessSource((ushort) secondGateId,
                businessSecondGateEventType, (ushort) firstGateId, businessFirstGateEventType, condition);

            // Before the configuration is applied the change only sits in BusinessConfiguration;
            // afterwards the reconfigure callback is run.
            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetPositionSource(UltrasoundTechnology.Gate.GateID gateId,
            UltrasoundTechnology.Gate.GateEventType gateEventType, SourceContextConfiguration.SourceCondition condition)
        {
            GateEventType businessGateEventType = Tool.Converter.ModelEnumsConverter.Convert(gateEventType);

            BusinessConfiguration.Source.Context.SetPositionSource((ushort) gateId, businessGateEventType, condition);

            if (IsConfigurationApplied)
            {
                _reconfigurePipeline();
            }
        }

        public void SetContextSource(uint contextId)
        {
            SourceContextConfiguration sourceContextConfiguration = BusinessConfiguration.Source.Context;
            // Only changes the context id when the source is already Normal; for other source
            // types the call does nothing, unlike SetContextSourceNormal.
            if (sourceContextConfiguration.Type == SourceContextConfiguration.SourceType.Normal)
            {
                sourceContextConfiguration.SetNormalSource((ushort) contextId);
            }
        }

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

            // Delegate.Combine with a null first argument returns the handler itself; later
            // handlers are chained into one multicast delegate invoked in registration order.
            CombinedDataHandler = (BusinessCycleDataHandler) Delegate.Combine(CombinedDataHandler, dataHandler);

            // Every caller receives the same accessor instance.
            return GroupDataAccessor;
        }

        public void SetGroupDataID(int groupDataID)
        {
            // The configuration takes the id back from the accessor after initialization rather
            // than the argument, keeping both in step; the constructor's default was the group id.
            GroupDataAccessor.InitializeGroupDataID(groupDataID);
            BusinessConfiguration.GroupDataID = GroupDataAccessor.GroupDataID;
        }

        public void Dispose()
        {
            // BusinessConfiguration is left untouched; only handlers and the accessor are
            // released.
            CombinedDataHandler = null;
            GroupDataAccessor.Invalidate();
        }

        public void SetCursorsZone(IndexDepthZoneParameters cursorsZonePositions)
        {
            BusinessConfiguration.SetCursorsZone(cursorsZonePositions);
        }

        public void ClearMinimumThickness()
        {
            BusinessConfiguration.ClearMinimumThickness();
        }

        public void SetCursorZone(ScanIndexZoneParameters scanIndexZoneParameters)
        {
            BusinessConfiguration.SetScanIndexZone(scanIndexZoneParameters);
        }


        private SingleContextCScanDataConfiguration CreateNewConfiguration()
        {
            return new SingleContextCScanDataConfiguration
                {Source = {ContextGroupIndex = _configurationKey.GroupId}, GroupDataID = GenerateGroupDataID()};
        }

        /// <summary>
        /// The default group data id is the pipeline group id cast to int, replaceable through
        /// SetGroupDataID.
        /// </summary>
        private int GenerateGroupDataID()
        {
            return (int) _configurationKey.GroupId;
        }

        private static UltrasoundPositionCorrectionType ModelToBusiness(
            UltrasoundTechnology.UltrasoundCorrectionType ultrasoundCorrectionType,
            UltrasoundFoundation.AngleCorrectionType angleCorrectionType)
        {
            // Any angle correction other than None yields Incidence, as does
            // VelocityPlusRefraction in every case; with no angle correction, None maps to Time
            // and Velocity to Velocity, and other values throw NotSupportedException.
            switch (ultrasoundCorrectionType)
            {
                case UltrasoundTechnology.UltrasoundCorrectionType.None:
                    return angleCorrectionType != UltrasoundFoundation.AngleCorrectionType.None
                        ? UltrasoundPositionCorrectionType.Incidence
                        : UltrasoundPositionCorrectionType.Time;
                case UltrasoundTechnology.UltrasoundCorrectionType.Velocity:
                    return angleCorrectionType != UltrasoundFoundation.AngleCorrectionType.None
                        ? UltrasoundPositionCorrectionType.Incidence
                        : UltrasoundPositionCorrectionType.Velocity;
                case UltrasoundTechnology.UltrasoundCorrectionType.VelocityPlusRefraction:
                    return UltrasoundPositionCorrectionType.Incidence;
                default:
                    throw new NotSupportedException(
                        $"Invalid or unsupported {nameof(UltrasoundTechnology.UltrasoundCorrectionType)} '{ultrasoundCorrectionType}'");
            }
        }
    }
}
