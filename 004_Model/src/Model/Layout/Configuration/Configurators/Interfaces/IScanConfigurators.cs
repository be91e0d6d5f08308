/*
 * These are the configurators through which each kind of scan sets up its part of the business
 * pipeline. Every interface has IsConfigurationApplied, a set of setters for sources, gates,
 * contexts or sizes, and one registration method that returns an IGroupDataAccessor. Some take a
 * BusinessCycleDataHandler and others a BufferDataHandler. Several also accept a GPU destination.
 */
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.UltrasoundTechnology.Gate;
using Pipeline = Minoza.BusinessCore.Pipeline;
using GateEventType = Minoza.Model.UltrasoundTechnology.Gate.GateEventType;

namespace Minoza.Model.Layout.Configuration.Configurators
{
    /// <summary>
    /// It has no access modifier, so like most interfaces here it is internal to the assembly. It
    /// pairs position correction, a maximum volumetric leg count and a GPU destination with cycle
    /// handler registration.
    /// </summary>
    interface IAScanFormationConfigurator
    {
        bool IsConfigurationApplied { get; }

        void SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel correctionLevel);
        void SetMaximumVolumetricLegCount(int legCount);

        /// <summary>
        /// Through the returned accessor the caller can check IsInitialized and read the
        /// GroupDataID for the handler it registered.
        /// </summary>
        IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler);

        void SetGpuDestination(DataComponent.IGpuDestination gpu);
    }

    interface IBScanDataConfigurator
    {
        bool IsConfigurationApplied { get; }

        void SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel correctionLevel);

        void SetContextSource(uint contextId);
        void SetIndexPosition(long indexPosition);

        IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler bufferHandler);

        void SetGpuDestination(DataComponent.IGpuDestination gpu);
    }

    /// <summary>
    /// This is the only public interface among these configurators, so code outside the assembly
    /// can use it.
    /// </summary>
    public interface IGateWindowConfigurator
    {
        bool IsConfigurationApplied { get; }

        /// <summary>
        /// Gate ids are passed as ushort values in a read-only list, not as the GateID type the
        /// other configurators use.
        /// </summary>
        void SwapGateIds(IReadOnlyList<ushort> gateIds);
        void SetUltrasoundCorrectionType(Minoza.Model.UltrasoundTechnology.UltrasoundPositionCorrectionType correctionType);

        IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler);
    }

    interface IMultiContextCScanDataConfigurator
    {
        bool IsConfigurationApplied { get; }

        /// <summary>
        /// The amplitude, position and thickness setters each take a dataSourceIndex, so one
        /// configurator can be given settings for several data sources.
        /// </summary>
        void SetAmplitudeGateSource(int dataSourceIndex, GateID gateId);

        /// <summary>
        /// The minimum and maximum thickness are given in millimetres, together with the gate, its
        /// event type and a correction type.
        /// </summary>
        void SetPositionGateSource(
            int dataSourceIndex,
            GateID gateId,
            GateEventType eventType,
            Model.UltrasoundTechnology.UltrasoundCorrectionType correctionType,
            double minimumThicknessInMillimeters,
            double maximumThicknessInMillimeters);

        void SetThicknessSource(
            int dataSourceIndex,
            IThicknessSource thicknessSource,
            double minimumThicknessInMillimeters,
            double maximumThicknessInMillimeters);

        void SetBufferScanSize(int bufferScanSize);

        IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler bufferHandler);

        void SetGpuDestination(DataComponent.IGpuDestination gpu);

        /// <summary>
        /// This flag is paired with SetGpuDestination. It is the only settable property in these
        /// interfaces.
        /// </summary>
        bool UseDirectToGpu { get; set; }
    }

    interface IMultiContextCScanEnvelopeConfigurator
    {
        bool IsConfigurationApplied { get; }

        void SetSourceGate(GateID gateId);

        void SetContexts(IEnumerable<uint> contextIds);

        /// <summary>
        /// echoType is optional and defaults to null, so a caller may pass only the data type.
        /// </summary>
        void SetDataType(Model.Data.DataType dataType, UltrasoundTechnology.Calibration.EchoType? echoType = null);

        void SetAScanSynchronization(UltrasoundTechnology.AScanSynchronizationType aScanSynchronization);

        void ClearEnvelope();

        void SetGateEventType(GateEventType? gateEventType);

        IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler);
    }

    interface ISingleContextAScanConfigurator
    {
        bool IsConfigurationApplied { get; }

        void SetPositionCorrectionLevel(UltrasoundPositionCorrectionLevel correctionLevel);

        void SetEnvelopeEnabled(bool isEnvelopeEnabled);

        void ClearEnvelope();

        void SetContextSourceNormal(uint contextId);

        /// <summary>
        /// The tracking, thickness and position setters each take a SourceCondition from the
        /// pipeline's source context configuration.
        /// </summary>
        void SetAmplitudeContextTracking(GateID gateId, Pipeline.SourceContextConfiguration.SourceCondition condition);

        /// <summary>
        /// The second gate and its event type come before the first gate's, so arguments must be
        /// passed in that order.
        /// </summary>
        void SetThicknessSource(
            GateID secondGateId,
            GateEventType secondGateEventType,
            GateID firstGateId,
            GateEventType firstGateEventType,
            Pipeline.SourceContextConfiguration.SourceCondition condition);

        void SetPositionSource(GateID gateId, GateEventType gateEventType, Pipeline.SourceContextConfiguration.SourceCondition condition);

        void SetContextSource(uint contextId);

        IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler);
    }

    interface ISingleContextCScanDataConfigurator
    {
        bool IsConfigurationApplied { get; }

        Pipeline.SingleContextCScanDataConfiguration BusinessConfiguration { get; }

        /// <summary>
        /// This read-only map goes from C-scan data identifiers to gate ids; the two gate
        /// registration methods return the same identifier type.
        /// </summary>
        IReadOnlyDictionary<Pipeline.CScanDataIdentifier, GateID> RegisteredGateDataIds { get; }

        Pipeline.CScanDataIdentifier RegisterAmplitudeGate(GateID gateId, GateSignalPolarity gateSignalPolarity);

        /// <summary>
        /// Position registration needs both an ultrasound correction and an angle correction type.
        /// Amplitude registration needs only a signal polarity.
        /// </summary>
        Pipeline.CScanDataIdentifier RegisterPositionGate(GateID gateId, GateEventType eventType, Model.UltrasoundTechnology.UltrasoundCorrectionType ultrasoundCorrection, UltrasoundFoundation.AngleCorrectionType angleCorrection);

        void SetReadingDescriptors(IEnumerable<Reading.ReadingDescriptor> readingDescriptors, bool clearConfigurations);

        void SetAmplitudeContextTracking(GateID gateId, Pipeline.SourceContextConfiguration.SourceCondition condition);
        void SetContextSourceNormal(uint contextId);

        void SetThicknessSource(
            GateID secondGateId,
            GateEventType secondGateEventType,
            GateID firstGateId,
            GateEventType firstGateEventType,
            Pipeline.SourceContextConfiguration.SourceCondition condition
        );

        void SetPositionSource(GateID gateId, GateEventType gateEventType, Pipeline.SourceContextConfiguration.SourceCondition condition);

        void SetContextSource(uint contextId);

        IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler);

        /// <summary>
        /// SetCursorsZone and SetCursorZone differ in their parameter types: one takes index-depth
        /// zone parameters, the other scan-index zone parameters.
        /// </summary>
        void SetCursorsZone(Pipeline.IndexDepthZoneParameters cursorsZonePositions);

        void ClearMinimumThickness();

        void SetCursorZone(Pipeline.ScanIndexZoneParameters scanIndexZonePositions);
    }

    interface ITotalFocusingMethodEndScanDataConfigurator
    {
        bool IsConfigurationApplied { get; }

        IGroupDataAccessor RegisterCycleDataHandler(BusinessCycleDataHandler dataHandler);
        void SetGpuDestination(DataComponent.IGpuDestination gpu);
    }

    interface ITotalFocusingMethodTopScanDataConfigurator
    {
        bool IsConfigurationApplied { get; }

        /// <summary>
        /// The top and side total focusing method configurators are sized differently: the top one
        /// takes a buffer scan size, the side one a buffer size.
        /// </summary>
        void SetBufferScanSize(int bufferScanSize);

        IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler bufferHandler);

        void SetGpuDestination(DataComponent.IGpuDestination gpu);
    }

    interface ITotalFocusingMethodSideScanDataConfigurator
    {
        bool IsConfigurationApplied { get; }

        void SetBufferSize(int bufferSize);

        IGroupDataAccessor RegisterBufferDataHandler(BufferDataHandler bufferHandler);

        void SetGpuDestination(DataComponent.IGpuDestination gpu);
    }
}
