// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Alarm;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Calibration.Dgs;
using Minoza.BusinessCore.FocalLaws;
using Minoza.BusinessCore.RayTracing;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;
using IContextGatePositioningProvider = Minoza.Model.UltrasoundTechnology.IContextGatePositioningProvider;
using ModelInspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A phased array or conventional group: its contexts (beams), gates, A-scan window, pulser and receiver settings.
    /// </summary>
    public interface IPhasedArrayConventionalContextGroup : IContextGroup
    {
        /// <summary>Raised when gates are added or removed.</summary>
        event EventHandler GateCollectionChanged;

        /// <summary>Raised when a gate is enabled or disabled, with the gate identifier.</summary>
        event Action<uint, bool> GatesEnabledChanged;

        /// <summary>Raised when the inspection technique changes.</summary>
        event Action<ModelInspectionTechnique> InspectionTechniqueChanged;

        /// <summary>Raised when the law formation changes (the contexts are recreated).</summary>
        event EventHandler LawFormationConfigurationChanged;

        /// <summary>Gets the contexts (beams) of the group.</summary>
        IReadOnlyList<IContext> Contexts { get; }

        /// <summary>Gets the gates of the group.</summary>
        IGateCollection Gates { get; }

        /// <summary>Gets the alarms of the group.</summary>
        IReadOnlyList<IAlarm> Alarms { get; }

        /// <summary>Gets the A-scan window of the group.</summary>
        IAScanWindowSettings AScanWindow { get; }

        /// <summary>Gets the extension of the A-scan range.</summary>
        IChoiceValue<AscanExtraRangeType> AScanExtraRange { get; }

        /// <summary>Gets what the A-scan is synchronized on.</summary>
        IChoiceValue<SynchronizationSource> AScanSynchronization { get; }

        /// <summary>Gets the time resolution of the A-scan, in seconds.</summary>
        double AscanTimeResolution { get; }

        /// <summary>Gets the averaging factor.</summary>
        IChoiceValue<uint> AveragingFactor { get; }

        /// <summary>Gets the beam formation type.</summary>
        IChoiceValue<FormationType> BeamFormationType { get; }

        /// <summary>Gets the parameters the beams are generated from.</summary>
        ICommonBeamGenerationParameters BeamGenerationParameters { get; }

        /// <summary>Gets whether the delays were adjusted for the instrument limitations.</summary>
        IObservableValue<bool> AreDelaysAdjustedForInstrumentLimitations { get; }

        /// <summary>Gets whether a beam generator is available.</summary>
        IObservableValue<bool> IsGeneratorAvailable { get; }

        /// <summary>Gets whether the law generation is supported.</summary>
        IObservableValue<bool> IsLawGenerationSupported { get; }

        /// <summary>Gets the calibration state of the group.</summary>
        ICalibrationState CalibrationState { get; }

        /// <summary>Gets the DGS information of the group.</summary>
        IDGSGroupInfo DgsInfo { get; }

        /// <summary>Gets the filter of the receiver.</summary>
        IChoiceValue<Filter.FilterInfo> Filter { get; }

        /// <summary>Gets the inspection technique.</summary>
        IChoiceValue<ModelInspectionTechnique> InspectionTechnique { get; }

        /// <summary>Gets the pulse width.</summary>
        IBoundedValue<double> PulseWidth { get; }

        /// <summary>Gets how the pulse width is set.</summary>
        IChoiceValue<PulseWidthType> PulseWidthType { get; }

        /// <summary>Gets the pulser frequency.</summary>
        IBoundedValue<double> PulserFrequency { get; }

        /// <summary>Gets the rejection level.</summary>
        IBoundedValue<double> RejectionLevel { get; }

        /// <summary>Gets the reference amplitude.</summary>
        IBoundedValue<double> ReferenceAmplitude { get; }

        /// <summary>Gets the total aperture of the laws.</summary>
        IBoundedValue<double> TotalLawsAperture { get; }

        /// <summary>Gets the wedge delay.</summary>
        IBoundedValue<double> WedgeDelay { get; }

        /// <summary>Gets the transceiver mode.</summary>
        IChoiceValue<TransceiverMode> TransceiverMode { get; }

        /// <summary>Gets the wave type.</summary>
        IChoiceValue<WaveType> WaveType { get; }

        /// <summary>Gets the velocity of the current wave type.</summary>
        IVelocity Velocity { get; }

        /// <summary>Gets the velocity of the wave type the group uses, by its wave type.</summary>
        IReadOnlyDictionary<WaveType, IVelocity> Velocities { get; }

        /// <summary>Gets the ray tracing of the beams.</summary>
        IRayTracingAccessor RayTracing { get; }

        /// <summary>Gets the beam positions, angle corrected.</summary>
        IAngleCorrectedBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider { get; }

        /// <summary>Gets the beam positions, volume corrected.</summary>
        IVolumeCorrectedBeamFormationPositioningProvider VolumeCorrectedBeamFormationPositioningProvider { get; }

        /// <summary>Gets the beam positions along the sound path.</summary>
        IContextGatePositioningProvider SoundPathBeamFormationPositioningProvider { get; }

        /// <summary>Tells whether the scan offset of the beams can be edited.</summary>
        bool CanEditBeamPositioningScanOffset();

        /// <summary>Tells whether the sizing curve follows the group.</summary>
        bool IsSizingCurveSynchronized();

        /// <summary>Sets the beam formation type.</summary>
        void ConfigureBeamFormation(FormationType formationType);

        /// <summary>Sets the parameters the beams are generated from.</summary>
        void ConfigureBeamParameters(ICommonBeamGenerationParameters parameters, bool generateBeams);

        /// <summary>Gets the range compatible with an extension of the A-scan.</summary>
        Limits GetCompatibleRange(AscanExtraRangeType type);

        /// <summary>Gets the start compatible with an extension of the A-scan.</summary>
        Limits GetCompatibleStart(AscanExtraRangeType type);

        /// <summary>Sets the beam delay of several contexts.</summary>
        void SetMultipleBeamDelays(Dictionary<uint, double> contextDelays, UnitType unit);

        /// <summary>Sets the DGS delta Vt.</summary>
        void SetDeltaVt(double deltaVt);

        /// <summary>Sets the factor applied to the reference amplitude (the percentage mode).</summary>
        void SetReferenceAmplitudeFactor(double factor);

        /// <summary>Sets the gain so that an amplitude reaches the reference amplitude, on every context.</summary>
        void SetToReferenceAmplitude(double amplitude);

        /// <summary>Sets the gain so that an amplitude reaches the reference amplitude, on one context.</summary>
        void SetToReferenceAmplitude(double amplitude, uint contextId);

        /// <summary>Creates an editor of the DAC curve of a context.</summary>
        IDistanceAmplitudeCorrectionEditor CreateDacEditor(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter);

        /// <summary>Creates a read-only editor of the DAC curve of a context.</summary>
        IDistanceAmplitudeCorrectionEditor CreateReadOnlyDacEditor(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter);

        /// <summary>Creates a manual DAC calibration of a context.</summary>
        IManualDacCalibration CreateManualDacCalibration(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter, double percentageMode);

        /// <summary>Creates a DAC calibration fed by an envelope grabber.</summary>
        IDacCalibration CreateDacCalibration(ICalibrationEnvelopeGrabber envelopeGrabber, IUnitConverter<double> converter, IUnitConverter<double> dacConverter, double percentageMode);
    }
}
