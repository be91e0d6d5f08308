/*
 * Maps each ReadingType to a ReadingDescriptor. The descriptor pairs the reading with a position
 * correction type and, for gate-bound readings, with the event, peak and synchronization types of
 * the gate it reads from. Create is one switch. Gate-bound cases go through CreateGate, which
 * looks the gate up by ID in the C-scan gate selector of the group currently chosen in the
 * injected choice property. Thickness cases get the thickness source from a getter instead. Every
 * lookup reads the current group at call time, so one factory follows group changes without being
 * rebuilt.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using System.Linq;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// Holds only the three injected accessors, so each descriptor is worked out fresh from the
    /// current group when Create runs.
    /// </summary>
    internal class ReadingDescriptorFactory : IReadingDescriptorFactory
    {
        /// <summary>
        /// Called on each thickness-type Create, so the descriptor gets the thickness source
        /// current at that moment, not one captured at construction.
        /// </summary>
        private readonly Func<IThicknessSource> _thicknessSourceGetter;
        /// <summary>
        /// Its Value is read on each lookup, so Create and GetGate work against whichever group is
        /// selected when they run.
        /// </summary>
        private readonly IChoiceProperty<IGroup> _groupSelector;
        /// <summary>
        /// Only the Gate1A and Gate2A cases call this getter; every other gate case takes
        /// CreateGate's Async default for synchronization.
        /// </summary>
        private readonly Func<GateID, GateSynchronizationType> _gateSynchronizationTypeGetter;

        /// <summary>
        /// The group selector is stored as a property rather than as its current value, which is
        /// what lets later calls follow group changes.
        /// </summary>
        public ReadingDescriptorFactory(IChoiceProperty<IGroup> groupSelector, Func<IThicknessSource> thicknessSourceGetter, Func<GateID, GateSynchronizationType> gateSynchronizationTypeGetter)
        {
            thicknessSourceGetter.ThrowIfNull(nameof(thicknessSourceGetter));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            gateSynchronizationTypeGetter.ThrowIfNull(nameof(gateSynchronizationTypeGetter));

            this._thicknessSourceGetter = thicknessSourceGetter;
            _groupSelector = groupSelector;
            _gateSynchronizationTypeGetter = gateSynchronizationTypeGetter;

        }

        /// <summary>
        /// Returns a new descriptor on each call; a ReadingType value with no matching case reaches
        /// the default branch and throws ArgumentOutOfRangeException.
        /// </summary>
        public ReadingDescriptor Create(ReadingType type)
        {
            switch (type)
            {
                case ReadingType.Gate1A:
                    // The synchronization getter runs as an argument before CreateGate looks the
                    // gate up, so it is called even when CreateGate then falls back to defaults
                    // and discards the value it returned.
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Total, _gateSynchronizationTypeGetter(GateID.GateIDA));
                case ReadingType.Gate2A:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.Total, _gateSynchronizationTypeGetter(GateID.GateIDB));
                case ReadingType.Gate3A:
                    return CreateGate(type, GateID.GateIDI, UltrasoundPositionCorrectionType.Total);
                case ReadingType.Gate3I:
                    return CreateGate(type, GateID.GateIDI, UltrasoundPositionCorrectionType.Total);
                case ReadingType.Gate1S:
                    // Gate1S takes its correction from the probe of the selected group: Total when
                    // IsDualPhasedArray is true, BeamSkew otherwise. Gate2S below always uses
                    // BeamSkew.
                    if (_groupSelector.Value.SourceProbeAssembly.Value.Pulser.ProbeConfiguration.Value.IsDualPhasedArray())
                        return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Total);
                    else
                        return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.BeamSkew);
                case ReadingType.Gate2S:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.BeamSkew);
                case ReadingType.Gate1I:
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Total);
                case ReadingType.Gate2I:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.Total);
                // Gate amplitude readings use Depth correction on gate A or gate B.
                case ReadingType.GateAmplitude1A:
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Depth);
                case ReadingType.GateAmplitude2A:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.Depth);
                // Thickness readings carry the thickness source instead of gate settings. Their
                // correction differs by case: Total for Thickness1 and the two position readings,
                // Half for the second thickness pair, and Third for the first and plain
                // echo-to-echo thickness.
                case ReadingType.Thickness1:
                    return new ReadingDescriptor(type, _thicknessSourceGetter(), UltrasoundPositionCorrectionType.Total);
                case ReadingType.Axial_Position:
                case ReadingType.Scan_Position:
                    return new ReadingDescriptor(type, _thicknessSourceGetter(), UltrasoundPositionCorrectionType.Total);
                case ReadingType.Thickness2:
                case ReadingType.Echo_To_Echo_Thickness2:
                    return new ReadingDescriptor(type, _thicknessSourceGetter(), UltrasoundPositionCorrectionType.Half);
                case ReadingType.Echo_To_Echo_Thickness1:
                case ReadingType.Echo_To_Echo_Thickness:
                    return new ReadingDescriptor(type, _thicknessSourceGetter(), UltrasoundPositionCorrectionType.Third);
                // All of these readings share one shape: gate A's current event and peak types
                // with Standard correction and Async synchronization.
                case ReadingType.LEGACY_EVENT_Echo_To_Echo:
                case ReadingType.LEGACY_EVENT_Threshold:
                case ReadingType.Echo_To_Echo:
                case ReadingType.Threshold:
                case ReadingType.Oblique_Thickness:
                case ReadingType.Oblique_Thickness2:
                case ReadingType.Const1_Velocity:
                case ReadingType.Const2_Velocity:
                case ReadingType.Velocity:
                case ReadingType.Velocity_2:
                case ReadingType.Time_Of_Flight:
                case ReadingType.WedgeDelayReference:
                case ReadingType.WedgeDelayError:
                case ReadingType.AmplitudeLevel:
                case ReadingType.AmplitudeError:
                case ReadingType.GateA_PeakAmplitude:
                case ReadingType.Envelope:
                case ReadingType.UT_TCG_CUR_A_AVG:
                case ReadingType.UT_TCG_CUR_A_MIN:
                case ReadingType.UT_TCG_CUR_A_MAX:
                case ReadingType.Gate:
                case ReadingType.BeamDelay:
                case ReadingType.VelocityWedge:
                case ReadingType.RefractedAngle:
                case ReadingType.RefractionPoint:
                case ReadingType.TrueDepth:
                case ReadingType.Projection:
                case ReadingType.TrueDepthCorrectedSoundPath:
                case ReadingType.ProjectionCorrectedSoundPath:
                case ReadingType.E_SP_1:
                case ReadingType.E_SP_2:
                case ReadingType.E_SP_3:
                case ReadingType.E_SP_4:
                case ReadingType.E_SP_5:
                case ReadingType.DGS_Reflector:
                case ReadingType.DGS_Material:
                case ReadingType.DGS_Defect:
                case ReadingType.DGS_TCG:
                case ReadingType.DGS_Probe:
                case ReadingType.SPosition:
                case ReadingType.MinDepth:
                case ReadingType.MaxDepth:
                case ReadingType.LateralAmplitude:
                case ReadingType.LateralWaveDepth:
                case ReadingType.MaxHeight:
                case ReadingType.DiffractionAmplitude:
                case ReadingType.SAFTAmplitude:
                case ReadingType.TfmMinDepth:
                case ReadingType.TfmMaxDepth:
                case ReadingType.MinFlankLength:
                case ReadingType.MaxFlankLength:
                case ReadingType.DistanceAmplitudeCorrectedSAFTAmplitude:
                case ReadingType.SAFTAmplitudeDepthPosition:
                case ReadingType.MaxAmplitudeDepth:
                case ReadingType.DefectLength:
                case ReadingType.MinDefectLength:
                case ReadingType.BestDepthValue:
                case ReadingType.WedgeDelayValue:
                case ReadingType.PaintDepthValue:
                case ReadingType.MinAmplitudePosition:
                case ReadingType.Depth:
                case ReadingType.MaxAmplitude:
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Standard);
                // The second-echo, echo transition and later velocity readings take gate B's
                // settings instead of gate A's.
                case ReadingType.LEGACY_EVENT_Echo_To_Echo_2:
                case ReadingType.Echo_To_Echo_2:
                case ReadingType.Echo_To_Echo_Transition:
                case ReadingType.Velocity_3:
                case ReadingType.Velocity_4:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.Standard);
                // GateAmplitude is the only Standard-correction case bound to gate I.
                case ReadingType.GateAmplitude:
                    return CreateGate(type, GateID.GateIDI, UltrasoundPositionCorrectionType.Standard);
                case ReadingType.TimeAmplitude1A:
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Depth);
                case ReadingType.TimeAmplitude2A:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.Depth);
                case ReadingType.Surface_Echo_Amplitude_1:
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.Depth);
                case ReadingType.Surface_Echo_Amplitude_2:
                    return CreateGate(type, GateID.GateIDB, UltrasoundPositionCorrectionType.Depth);
                // The two drop-in readings are built without any gate lookup and without a
                // thickness source argument.
                case ReadingType.Surface_Echo_DropIn:
                    return new ReadingDescriptor(type, UltrasoundPositionCorrectionType.BeamSkew);
                case ReadingType.Intermediate_Echo_DropIn_1:
                    return new ReadingDescriptor(type, UltrasoundPositionCorrectionType.Half);
                // LEGACY_EVENT_Data_Invalid is the only legacy event bound to gate A with BeamSkew
                // correction.
                case ReadingType.LEGACY_EVENT_Data_Invalid:
                    return CreateGate(type, GateID.GateIDA, UltrasoundPositionCorrectionType.BeamSkew);
    
                // None of these readings depends on a gate. Each gets a fixed descriptor with
                // Threshold events, MaxPeak, no position correction and Async synchronization,
                // whatever the current group is. ReadingType.None lands here too, so it returns a
                // descriptor rather than throwing.
                case ReadingType.LEGACY_EVENT_Threshold_transition:
                case ReadingType.Conductivity_value:
                case ReadingType.Output_Frequency:
                case ReadingType.Output_Percentage:
                case ReadingType.Liftoff_Value:
                case ReadingType.Liftoff_value_in_fraction:
                case ReadingType.Lift_off_gauge_percentage:
                case ReadingType.Conductivity_Temperature_Compensation_value:
                case ReadingType.Status_Flags_A:
                case ReadingType.Thickness_Status:
                case ReadingType.PulseEchoAmp:
                case ReadingType.PulseEchoPercent:
                case ReadingType.PulseEchoUncal:
                case ReadingType.PulseEchoVolts:
                case ReadingType.PulseEchoImpedancePhase:
                case ReadingType.PulseEchoImpedanceMagnitude:
                case ReadingType.PulseEchoVelocity:
                case ReadingType.TransmitterVelocity:
                case ReadingType.AirVelocity:
                case ReadingType.MaterialTemperature:
                case ReadingType.PulseEchoGateA:
                case ReadingType.PulseEchoGateB:
                case ReadingType.PulseEchoGateFlaw:
                case ReadingType.Pulser_Energy_Overvoltage:
                case ReadingType.Scan_Position_Remote_2:
                case ReadingType.IEMethodToF:
                case ReadingType.IEMethodV:
                case ReadingType.IEMethodCAF:
                case ReadingType.IEMethodEDI:
                case ReadingType.Scan_Position_Remote:
                case ReadingType.Block_Temperature:
                case ReadingType.Intermediate_Echo_Amplitude_1:
                case ReadingType.Intermediate_Echo_Amplitude_2:
                case ReadingType.Axial_Uncert:
                case ReadingType.Lateral_Uncert:
                case ReadingType.HF_Temperature:
                case ReadingType.Surface_Echo_DropOut:
                case ReadingType.Intermediate_Echo_DropIn_2:
                case ReadingType.Gain_Value:
                case ReadingType.Pulser_Voltage:
                case ReadingType.Battery_Level:
                case ReadingType.Probe_Temperature:
                case ReadingType.Couplant_Status:
                case ReadingType.Signal_Strength:
                case ReadingType.Min_Thickness:
                case ReadingType.Max_Thickness:
                case ReadingType.Average_Thickness:
                case ReadingType.Thickness_Difference:
                case ReadingType.Reduction_Rate:
                case ReadingType.Velocity_Status:
                case ReadingType.None:
                case ReadingType.Echo_Count:
                case ReadingType.Noise_Level:
                case ReadingType.Frequency_Value:
                case ReadingType.Phase_Value:
                case ReadingType.Status_Flags_B:
                case ReadingType.Liftoff_Status:
                case ReadingType.Conductivity_Status:
                case ReadingType.Oxide_Thickness:
                case ReadingType.Coating_Thickness:
                case ReadingType.Remote_Position_Status:
                    return new ReadingDescriptor(type, GateEventType.Threshold, GatePeakType.MaxPeak, UltrasoundPositionCorrectionType.None, GateSynchronizationType.Async);
                default:
                    throw new ArgumentOutOfRangeException(nameof(type), type, null);
            }
        }

        /// <summary>
        /// Builds a gate-bound descriptor from the live gate's EventType and PeakType values. If no
        /// gate selector is reachable, or no gate has this ID, it returns Threshold, FirstPeak and
        /// Async. In that case the requested correction is kept but the synchronization argument is
        /// ignored. Example: Gate3A on a group with no ultrasound formation yields (Gate3A,
        /// Threshold, FirstPeak, Total, Async).
        /// </summary>
        private ReadingDescriptor CreateGate(ReadingType type, GateID gateId, UltrasoundPositionCorrectionType ultrasoundPositionCorrectionType,
            GateSynchronizationType gateSynchronizationType = GateSynchronizationType.Async)
        {
            var gate = GetGate(gateId);

            if (gate == null)
            {
                return new ReadingDescriptor(type, GateEventType.Threshold,
                    GatePeakType.FirstPeak, ultrasoundPositionCorrectionType, GateSynchronizationType.Async);
            }

            return new ReadingDescriptor(type, gate.EventType.Value, gate.PeakType.Value,
                ultrasoundPositionCorrectionType, gateSynchronizationType);
        }

        /// <summary>
        /// Returns null when either the selected group or its ultrasound formation value is null.
        /// </summary>
        private IChoiceProperty<IGate> GetCurrentGateSelector()
        {
            return _groupSelector.Value?.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor.GetCurrentGateSelector();
        }

        /// <summary>
        /// Public lookup that CreateGate also uses. It returns the first available gate whose
        /// numeric ID equals the enum value cast to uint, or null when none matches or no selector
        /// exists.
        /// </summary>
        public IGate GetGate(GateID gateId)
        {
            var gateSelector = GetCurrentGateSelector();
            if (gateSelector == null)
                return null;
            return gateSelector.AvailableValues.FirstOrDefault(g => g.ID == (uint)gateId);
        }
    }
}
