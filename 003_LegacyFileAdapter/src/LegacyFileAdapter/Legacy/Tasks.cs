/*
 * Translates legacy Rdtiff enum values, codes and measurements into the setup model while an old
 * file is converted. Most methods are stateless lookups. For a value with no counterpart they
 * either throw ConversionException with a specific LegacyConversionErrorCode or fall back to a
 * fixed default. ConvertCurveFamilyType and ConvertCurveType also add an entry to the caller's
 * adjustments set when they fall back. A few methods compute geometry or view values, such as
 * skew-rotated offsets, beam exit point, zoom and pan, or build default setup objects. The two
 * ConvertToCurrent methods lift history setup objects to the current types, either by an XML round
 * trip or through a reflection converter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Minoza.BusinessCore.Setup;
using Minoza.Model.File;
using Minoza.Model.Validation;

// ReSharper disable once CheckNamespace
namespace LegacyFileAdapter
{
    // ReSharper disable once UnusedMember.Global
    internal static class LegacyConversionHelpers
    {
        /// <summary>
        /// Acts purely as a gate: it returns nothing, throws for sizing types that cannot be
        /// carried over, and returns normally for every other value.
        /// </summary>
        internal static void ValidateSizingType(Rdtiff.tagESizingType sizingType)
        {
            // Noise metering, TCG, envelope and linear max share one error code, so the exception
            // alone does not tell these four apart.
            if (sizingType == Rdtiff.tagESizingType.eST_NOISE_METERING ||
                sizingType == Rdtiff.tagESizingType.eST_TCG ||
                sizingType == Rdtiff.tagESizingType.eST_ENVELOPE ||
                sizingType == Rdtiff.tagESizingType.eST_LINEAR_MAX)
            {
                throw new ConversionException(LegacyConversionErrorCode.UnsupportedSizingCurveType,
                                              "Sizing type not supported.");
            }

            // DGS is reported with its own code, separate from the other unsupported types, and is
            // only reached when the first check did not throw.
            if (sizingType == Rdtiff.tagESizingType.eST_DGS)
            {
                throw new ConversionException(LegacyConversionErrorCode.DGSSizingCurveType,
                                              "DGS not supported since its curves are not converted.");
            }
        }

        /// <summary>
        /// Returns the target curve family for a legacy compliance mode. The three known modes map
        /// one to one, and any other value still produces a result instead of an exception.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.CurveFamilyType ConvertCurveFamilyType
            (Rdtiff.tagEDACTCGCompliance compliance, ISet<AdjustmentType> adjustments)
        {
            switch (compliance)
            {
                case Rdtiff.tagEDACTCGCompliance.eDependencyMode:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveFamilyType.DependencyMode;

                case Rdtiff.tagEDACTCGCompliance.eIndependentMode:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveFamilyType.IndependentMode;

                case Rdtiff.tagEDACTCGCompliance.eFamilyMode:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveFamilyType.FamilyMode;

                // On the fallback path, the default DependencyMode cannot be told apart from a
                // real dependency mode, so CurveFamilyTypeFromEncoded is added to adjustments to
                // mark it. adjustments must be non-null here, and because it is a set, repeated
                // fallbacks leave one entry.
                default:
                    {
                        adjustments.Add(AdjustmentType.CurveFamilyTypeFromEncoded);
                        return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveFamilyType.DependencyMode;
                    }
            }
        }

        /// <summary>
        /// Absolute and relative curves map directly; any other legacy value becomes Absolute.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.CurveType ConvertCurveType
            (Rdtiff.tagEDACCurveType curveType, ISet<AdjustmentType> adjustments)
        {
            switch (curveType)
            {
                case Rdtiff.tagEDACCurveType.eAbsolute:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveType.Absolute;

                case Rdtiff.tagEDACCurveType.eRelative:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveType.Relative;

                default:
                    {
                        // Records CurveTypeFromEncoded so the substituted Absolute can be told
                        // apart from a genuine one. adjustments must be non-null only on this
                        // path.
                        adjustments.Add(AdjustmentType.CurveTypeFromEncoded);
                        return BusinessSetupHistory.V1_0R37.Setup.Enums.CurveType.Absolute;
                    }
            }
        }

        /// <summary>
        /// Rotates the beam's (primary, secondary) offset pair by the probe skew and returns the
        /// new primary component: sin(s)·secondary + cos(s)·primary. The skew is given in degrees
        /// and converted to radians first. At skew 0 the primary offset passes through unchanged.
        /// At skew 90 with primary 2 and secondary 5 the result is 5, up to floating-point
        /// rounding.
        /// </summary>
        internal static double GetPrimaryOffset
            (double probeSkew, double beamPrimaryOffset, double beamSecondaryOffset)
        {
            var skew = BaseUtil.Net.Math.AngleConversion.ConvertDegreesToRadians(probeSkew);
            return System.Math.Sin(skew) * beamSecondaryOffset + System.Math.Cos(skew) * beamPrimaryOffset;
        }

        /// <summary>
        /// Secondary component of the same rotation as GetPrimaryOffset: cos(s)·secondary −
        /// sin(s)·primary. With skew 90, primary 2 and secondary 5 the result is −2. Calling both
        /// methods with identical arguments gives the full rotated pair.
        /// </summary>
        internal static double GetSecondaryOffset
            (double probeSkew, double beamPrimaryOffset, double beamSecondaryOffset)
        {
            var skew = BaseUtil.Net.Math.AngleConversion.ConvertDegreesToRadians(probeSkew);
            return System.Math.Cos(skew) * beamSecondaryOffset - System.Math.Sin(skew) * beamPrimaryOffset;
        }

        /// <summary>
        /// A thickness source is not tied to a gate, so Gate stays null. The amplitude builder
        /// below sets a gate instead, and both builders set the two flags as opposites.
        /// </summary>
        internal static Minoza.Model.Setup.CScanSourceSetup CreateThicknessCScanSource()
        {
            var source = new Minoza.Model.Setup.CScanSourceSetup
            {
                IsAmplitude = false,
                IsThickness = true,
                Gate = null
            };

            return source;
        }

        /// <summary>
        /// Returns a new amplitude source bound to gateID. Each call yields a separate object, so
        /// changing one leaves the others untouched.
        /// </summary>
        internal static Minoza.Model.Setup.CScanSourceSetup CreateAmplitudeCScanSource
            (Minoza.Model.Setup.Enums.GateID gateID)
        {
            var source = new Minoza.Model.Setup.CScanSourceSetup
            {
                IsAmplitude = true,
                IsThickness = false,
                Gate = gateID
            };

            return source;
        }

        /// <summary>
        /// Maps a legacy digital input code to a command plus a flag. Codes 2 and 3 become encoder
        /// channels A and B. Code 0, and any code outside 0 to 4, gives Unknown with false. Code 1
        /// depends on the input's position. The flag is true for codes 1 (positions 0 to 2), 2, 3
        /// and 4, and false otherwise.
        /// </summary>
        internal static Tuple<ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand, bool> ConvertDigitalInput
            (int legacyDigitalInput, int dinIndex, ISet<AdjustmentType> adjustments)
        {
            switch (legacyDigitalInput)
            {
                case 0:
                    return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.Unknown,
                                        false);

                case 1:
                    {
                        // For code 1 the command comes from dinIndex: 0 gives HardwareSynchro, 1
                        // gives HardwareSave and 2 gives HardwareTrigger. For example, (1, 1)
                        // returns (HardwareSave, true) while (1, 3) returns (Unknown, false).
                        switch (dinIndex)
                        {
                            case 0:
                                return Tuple.Create(
                                    ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.HardwareSynchro,
                                    true);

                            case 1:
                                return Tuple.Create(
                                    ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.HardwareSave,
                                    true);

                            case 2:
                                return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.HardwareTrigger,
                                                    true);

                            default:
                                return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.Unknown,
                                                    false);
                        }
                    }

                case 2:
                    return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.EncoderChannelA,
                                        true);

                case 3:
                    return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.EncoderChannelB, true);

                // Code 4 keeps Unknown as the command but returns true. Code 0 and unlisted codes
                // return false, so the flag is the only thing separating them.
                case 4:
                    return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.Unknown, true);

                default:
                    return Tuple.Create(ModelSetupHistory.V1_0R24.Setup.Enums.DigitalInputCommand.Unknown, false);
            }
        }

        /// <summary>
        /// Each of the five recognised reflector kinds maps to one target kind. Any other value
        /// throws InvalidDsgReflectorType instead of falling back to a default.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.DistanceGainSizingReflectorType ConvertReflectorType
            (Rdtiff.tagEDGSReflectorType reflectorType)
        {
            switch (reflectorType)
            {
                case Rdtiff.tagEDGSReflectorType.eDGS_FBH:
                    return
                        BusinessSetupHistory.V1_0R37.Setup.Enums.DistanceGainSizingReflectorType.FlatBottomHole;

                case Rdtiff.tagEDGSReflectorType.eDGS_CBH:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DistanceGainSizingReflectorType.SideDrilledHole;

                case Rdtiff.tagEDGSReflectorType.eDGS_SDH:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DistanceGainSizingReflectorType.SlotDrilledHole;

                case Rdtiff.tagEDGSReflectorType.eDGS_EDMSN:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DistanceGainSizingReflectorType.ElectroDischargeMachineNotch;

                case Rdtiff.tagEDGSReflectorType.eDGS_USER_DEFINED:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DistanceGainSizingReflectorType.UserDefined;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidDsgReflectorType,
                                                  "Invalid reflector type.");
            }
        }

        /// <summary>
        /// Only time-based and frequency-based encoders become Time. Every other value, including
        /// eEncoderNone, eEncoderIOB and values not listed at all, ends as Linear through one of
        /// the three Linear branches, so this never throws.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType ConvertEncoderType
            (Rdtiff.tagEEncoderType encoderType, ISet<AdjustmentType> adjustments)
        {
            switch (encoderType)
            {
                case Rdtiff.tagEEncoderType.eEncoderNone:
                case Rdtiff.tagEEncoderType.eEncoderX4:
                case Rdtiff.tagEEncoderType.eEncoderEX2:
                case Rdtiff.tagEEncoderType.eEncoderEX4:
                case Rdtiff.tagEEncoderType.eEncoderEX2MOTION:
                case Rdtiff.tagEEncoderType.eEncoderEX4MOTION:
                case Rdtiff.tagEEncoderType.eEncoderControlledByIOB:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType.Linear;

                case Rdtiff.tagEEncoderType.eEncoderX2:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType.Linear;

                case Rdtiff.tagEEncoderType.eEncoderTimeBased:
                case Rdtiff.tagEEncoderType.eEncoderFrequencyBased:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType.Time;

                default:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType.Linear;
            }
        }

        /// <summary>
        /// Decides the scan direction mode from three legacy values, checked in a fixed order: axis
        /// positioning first, then pattern together with encoder type, then the Automatic default.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.DirectionMode ConvertDirectionMode
            (Rdtiff.tagenumPatternType pattern, Rdtiff.tagEAxisPositioning axisPositioning,
             Rdtiff.tagEEncoderType encoderType)
        {
            // Horizontal or vertical positioning gives Unidirectional whatever the pattern or
            // encoder. Other positioning values fall through to the checks below.
            switch (axisPositioning)
            {
                case Rdtiff.tagEAxisPositioning.eHorizontal:
                case Rdtiff.tagEAxisPositioning.eVertical:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DirectionMode.Unidirectional;
            }

            // Only a diagonal pattern can override the default: with no encoder it becomes
            // Bidirectional, and with an X2 encoder it becomes Unidirectional. For example, a
            // diagonal pattern with an X4 encoder and neither horizontal nor vertical positioning
            // reaches Automatic.
            if (pattern == Rdtiff.tagenumPatternType.eDiagonal)
            {
                if (encoderType == Rdtiff.tagEEncoderType.eEncoderNone)
                {
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DirectionMode.Bidirectional;
                }

                if (encoderType == Rdtiff.tagEEncoderType.eEncoderX2)
                {
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.DirectionMode.Unidirectional;
                }
            }

            return BusinessSetupHistory.V1_0R37.Setup.Enums.DirectionMode.Automatic;
        }

        /// <summary>
        /// The return attribute asks for a one-byte boolean only when the value is marshalled to
        /// native code. Managed callers see a plain comparison that is true only for eEncoderIOB.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool IsIobEncoder(Rdtiff.tagEEncoderType encoderType)
        {
            return encoderType == Rdtiff.tagEEncoderType.eEncoderIOB;
        }

        /// <summary>
        /// Builds exactly two encoder setups, with identifiers 0 and 1, that differ only in
        /// Identifier. Both are linear with resolution 12.0, unknown polarity, unidirectional mode
        /// and no reset of the other encoder. A new object is created on each pass, so the two list
        /// entries are distinct instances.
        /// </summary>
        internal static List<BusinessSetupHistory.V1_0R37.Setup.EncoderSetup> CreateDefaultEncoderSetups()
        {
            BusinessSetupHistory.V1_0R37.Setup.EncoderSetup encoderSetup;
            var list = new List<BusinessSetupHistory.V1_0R37.Setup.EncoderSetup>();

            uint num = 0;
            do
            {
                encoderSetup = new BusinessSetupHistory.V1_0R37.Setup.EncoderSetup
                {
                    Identifier = num,
                    EncoderType = BusinessSetupHistory.V1_0R37.Setup.Enums.EncoderType.Linear,
                    Resolution = 12.0,
                    Polarity = BusinessSetupHistory.V1_0R37.Setup.Enums.Polarity.Unknown,
                    DirectionMode = BusinessSetupHistory.V1_0R37.Setup.Enums.DirectionMode.Unidirectional,
                    ResetOtherEncoderOnCount = false
                };

                list.Add(encoderSetup);
                num = num + 1;
            }
            while (num < 2);

            return list;
        }

        /// <summary>
        /// Straight-beam and path gates both become Shape, and sound-path gates become Geometric.
        /// Any other geometry throws InvalidGateGeometry.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.GateConfigurationType ConvertGateConfigurationType
            (Rdtiff.tagEGateGeometry rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEGateGeometry.eGateStraightBeam:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateConfigurationType.Shape;

                case Rdtiff.tagEGateGeometry.eGateSound:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateConfigurationType.Geometric;

                case Rdtiff.tagEGateGeometry.eGatePath:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateConfigurationType.Shape;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidGateGeometry,
                                                  "Invalid gate geometry.");
            }
        }

        /// <summary>
        /// Returns Geometric whatever geometry is passed in, so it never throws.
        /// </summary>
        internal static UltrasoundFoundation.PathCorrectionType ConvertPathCorrectionType
            (Rdtiff.tagEGateGeometry gateGeometry)
        {
            return UltrasoundFoundation.PathCorrectionType.Geometric;
        }

        /// <summary>
        /// Only eGateSound gives Geometric. Every other value, including ones
        /// ConvertGateConfigurationType would reject, gives Shape, so this never throws.
        /// </summary>
        internal static UltrasoundFoundation.AngleCorrectionType ConvertAngleCorrectionType
            (Rdtiff.tagEGateGeometry gateGeometry)
        {
            UltrasoundFoundation.AngleCorrectionType angleCorrectionType;
            if (gateGeometry != Rdtiff.tagEGateGeometry.eGateSound)
            {
                angleCorrectionType = UltrasoundFoundation.AngleCorrectionType.Shape;
            }
            else
            {
                angleCorrectionType = UltrasoundFoundation.AngleCorrectionType.Geometric;
            }

            return angleCorrectionType;
        }

        /// <summary>
        /// Measurement mode maps to Flank and detection mode to Crossing; other modes throw
        /// InvalidGateMeasurementMode. ConvertModelGateEventType below makes the same pairing for
        /// the model enum but returns null instead of throwing.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.GateEventType ConvertGateEventType
            (Rdtiff.tagEGateMeasurementMode rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEGateMeasurementMode.eGateMeasurement:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateEventType.Flank;

                case Rdtiff.tagEGateMeasurementMode.eGateDetection:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateEventType.Crossing;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidGateMeasurementMode,
                                                  "Invalid gate measurement mode.");
            }
        }

        /// <summary>
        /// True maximum maps to FirstPeak and flank maximum to StrongestPeak; other modes throw
        /// InvalidGatePeakType. ConvertModelGatePeakType uses the same pairing but returns null for
        /// unknown modes.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.GatePeakType ConvertGatePeakType
            (Rdtiff.tagEGatePeakMode rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEGatePeakMode.eGateTrueMaximum:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GatePeakType.FirstPeak;

                case Rdtiff.tagEGatePeakMode.eGateFlankMaximum:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GatePeakType.StrongestPeak;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidGatePeakType,
                                                  "Invalid gate peak type.");
            }
        }

        /// <summary>
        /// Positive, negative and both-edge thresholds map to PositiveEdge, NegativeEdge and
        /// EitherEdge. Any other threshold type throws InvalidGateThresholdType.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.GateSignalPolarity ConvertGateSignalPolarity
            (Rdtiff.tagFblUTGate_enumThresholdType rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagFblUTGate_enumThresholdType.eFTPositiveEdge:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateSignalPolarity.PositiveEdge;

                case Rdtiff.tagFblUTGate_enumThresholdType.eFTNegativeEdge:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateSignalPolarity.NegativeEdge;

                case Rdtiff.tagFblUTGate_enumThresholdType.eFTBothEdges:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.GateSignalPolarity.EitherEdge;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidGateThresholdType,
                                                  "Invalid gate threshold type.");
            }
        }

        internal static uint? ConvertGateIdentifier(Rdtiff.tagEGate gate)
        {
            if (gate != Rdtiff.tagEGate.GATE_INVALID)
            {
                switch (gate)
                {
                    case Rdtiff.tagEGate.GATE_A:
                        return 0;

                    case Rdtiff.tagEGate.GATE_B:
                        return 1;

                    case Rdtiff.tagEGate.GATE_I:
                        return 2;

                    default:
                        throw new ConversionException(LegacyConversionErrorCode.InvalidGateId, "Invalid gate ID.");
                }
            }

            return null;
        }

        /// <summary>
        /// Recognises only four (start, range) extension pairs, compared with exact floating-point
        /// equality: (0, 0), (0, 10), (5, 5) and (10, 10). Anything else throws
        /// InvalidAscanExtraRange, including values only slightly off such as 5.0000001.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.AscanExtraRangeType ConvertAscanExtraRange
            (double startExtension, double rangeExtension)
        {
            // A zero start accepts a range of 0 or 10. For any other range, such as (0, 5), the
            // later checks cannot match because they need a non-zero start, so it throws.
            if (startExtension == 0.0)
            {
                if (rangeExtension == 0.0)
                {
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.AscanExtraRangeType.NoExtension;
                }

                if (rangeExtension == 10.0)
                {
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.AscanExtraRangeType.RangeAdd10mm;
                }
            }

            if (startExtension == 5.0 && rangeExtension == 5.0)
            {
                return BusinessSetupHistory.V1_0R37.Setup.Enums.AscanExtraRangeType.StartMinus5mmRangeAdd5mm;
            }

            if (startExtension == 10.0 && rangeExtension == 10.0)
            {
                return BusinessSetupHistory.V1_0R37.Setup.Enums.AscanExtraRangeType.
                    StartMinus10mmRangeAdd10mm;
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidAscanExtraRange,
                                          "Invalid ascan extra range.");
        }

        /// <summary>
        /// Reads the rectification as a raw byte: 0 is full sine, 1 positive half sine, 2 negative
        /// half sine and 3 radio. Any value from 4 to 255 throws InvalidReceiverRectification.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.RectificationType ConvertRectification
            (byte rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case 0:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.RectificationType.FullSine;

                case 1:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.RectificationType.HalfSinePositive;

                case 2:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.RectificationType.HalfSineNegative;

                case 3:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.RectificationType.Radio;
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidReceiverRectification,
                                          "Invalid rectification.");
        }

        /// <summary>
        /// Wide band and narrow band map first, then user-defined. Every other filter type becomes
        /// Unknown instead of throwing, so an unrecognised filter is still converted.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.FilterType ConvertFilterType
            (Rdtiff.tagEFilterTypeUltrasound rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEFilterTypeUltrasound.eFilterWideBand:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.FilterType.Broadband;

                case Rdtiff.tagEFilterTypeUltrasound.eFilterNarrowBand:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.FilterType.Narrowband;
            }

            if (rdtiffValue == Rdtiff.tagEFilterTypeUltrasound.eFilterUserDefined)
            {
                return BusinessSetupHistory.V1_0R37.Setup.Enums.FilterType.UserDefined;
            }

            return BusinessSetupHistory.V1_0R37.Setup.Enums.FilterType.Unknown;
        }

        /// <summary>
        /// Normal-beam, easy normal-beam and plain UT probes all become Contact, and angle-beam
        /// probes become AngleBeam. Any other probe type throws InvalidProbeType.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.ProbeConfigurationType ConvertProbeConfigurationType
            (Rdtiff.tagEProbeTypeUltrasound rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEProbeTypeUltrasound.eProbeNormalBeam:
                case Rdtiff.tagEProbeTypeUltrasound.eProbeNormalBeamEasy:
                case Rdtiff.tagEProbeTypeUltrasound.eProbeUT:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.ProbeConfigurationType.Contact;

                case Rdtiff.tagEProbeTypeUltrasound.eProbeAngleBeam:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.ProbeConfigurationType.AngleBeam;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidProbeType, "Invalid probe type.");
            }
        }

        /// <summary>
        /// Underwater, guided horizontal shear and rippling surface waves all become
        /// InternalSurface, and eOxy becomes ShearWave. Any other wave type throws
        /// InvalidProbeWaveType.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.WaveType ConvertWaveType(Rdtiff.tagenumWaveType rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagenumWaveType.eUnderWater:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.WaveType.InternalSurface;

                case Rdtiff.tagenumWaveType.eOxy:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.WaveType.ShearWave;

                case Rdtiff.tagenumWaveType.eGuidedHorizontalShear:
                case Rdtiff.tagenumWaveType.eRipplingSurface:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.WaveType.InternalSurface;
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidProbeWaveType, "Invalid wave type.");
        }

        /// <summary>
        /// Scale factor per amplitude mode: 1.0 for screen height, 2.0 for full wave and 2.5 for
        /// full wave squared. Unlisted modes also give 1.0, whereas GetAmplitudeRange throws for
        /// the same input, so a mode can pass here and fail there.
        /// </summary>
        internal static double GetAmplitudeModeFactor(Rdtiff.tagEAScanAmplitudeMode rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEAScanAmplitudeMode.eAScanAmplitudeScreenHeight:
                    return 1.0;

                case Rdtiff.tagEAScanAmplitudeMode.eAScanAmplitudeFullWave:
                    return 2.0;

                case Rdtiff.tagEAScanAmplitudeMode.eAScanAmplitudeFullWaveSquared:
                    return 2.5;
            }

            return 1.0;
        }

        /// <summary>
        /// Adds the inset and wedge travel to the primary wedge offset projected by the sine of the
        /// wedge angle, which must already be in radians. Abs drops the offset's sign. For example,
        /// offset −4, angle π/6 (sine 0.5), inset 10 and travel 3 give 2 + 13 = 15.
        /// </summary>
        internal static double ComputeBeamExitPoint
            (double inset, double wedgeTravel, double primaryWedgeOffset, double wedgeAngleInRadians)
        {
            return System.Math.Abs(primaryWedgeOffset) * System.Math.Sin(wedgeAngleInRadians) + (inset + wedgeTravel);
        }

        /// <summary>
        /// Rounds the four wedge dimensions in place on the passed object using Math.Round, which
        /// rounds midpoints to the even neighbour: with numberDigits 0, 2.5 becomes 2 and 3.5
        /// becomes 4. numberDigits must be between 0 and 15, or Math.Round throws
        /// ArgumentOutOfRangeException before any dimension is changed.
        /// </summary>
        internal static void RoundWedgeDimensions
            (int numberDigits, BusinessSetupHistory.V1_0R37.Setup.Conventional.ConventionalWedgeSetup wedge)
        {
            wedge.Inset = System.Math.Round(wedge.Inset, numberDigits);
            wedge.Height = System.Math.Round(wedge.Height, numberDigits);
            wedge.Length = System.Math.Round(wedge.Length, numberDigits);
            wedge.Width = System.Math.Round(wedge.Width, numberDigits);
        }

        /// <summary>
        /// Along-wedge and perpendicular orientations map directly; any other orientation throws
        /// InvalidProbeOrientation.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.ProbeOrientation ConvertProbeOrientation
            (Rdtiff.tageOrientationOfProbeOnWedge orientation)
        {
            switch (orientation)
            {
                case Rdtiff.tageOrientationOfProbeOnWedge.eOrientationAlongWedge:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.ProbeOrientation.AlongWedge;

                case Rdtiff.tageOrientationOfProbeOnWedge.eOrientationPerpendicularToWedge:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.ProbeOrientation.PerpendicularToWedge;
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidProbeOrientation,
                                          "Invalid orientation.");
        }

        /// <summary>
        /// Message synchronisation gives null and initial-pulse synchronisation gives 0, so callers
        /// must keep null and 0 apart. Any other value throws InvalidAscanSynchronization.
        /// </summary>
        internal static uint? ConvertAscanSynchronization(Rdtiff.tagEAScanSynchronisation legacySynchronization)
        {
            switch (legacySynchronization)
            {
                case Rdtiff.tagEAScanSynchronisation.eAScanSynchronisationMsg:
                    return null;

                case Rdtiff.tagEAScanSynchronisation.eAScanSynchronisationInitialPulse:
                    return 0;
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidAscanSynchronization,
                                          "Invalid Ascan synchronization.");
        }

        /// <summary>
        /// Turns a skew angle in degrees to the opposite direction by adding 180 and wrapping once
        /// at 360: 90 gives 270, 270 gives 90 and 180 gives 0. Only one wrap is applied, so the
        /// result lies in [0, 360) only for inputs from −180 up to 540; 600, for example, gives
        /// 420.
        /// </summary>
        internal static double ReverseSkew(double skew)
        {
            var skew2 = skew + 180.0;
            if (skew2 >= 360.0)
            {
                skew2 = skew2 - 360.0;
            }

            return skew2;
        }

        /// <summary>
        /// Brings a history business setup to the current BusinessSetup type. A null input returns
        /// null without touching the serializer or the converter.
        /// </summary>
        internal static BusinessSetup ConvertToCurrentBusinessSetup(BusinessSetupHistory.V1_0R37.Setup.BusinessSetup businessSetup)
        {
            System.Xml.Serialization.XmlSerializer serializer = null;
            BusinessSetup setup;

            if (businessSetup == null)
            {
                return null;
            }

            try
            {
                var currentSetup = new BusinessSetup();
                // Versions are compared through their hash codes. Equal hashes select the XML
                // path, and anything else goes to the reflection converter.
                if (currentSetup.Version.GetHashCode() == businessSetup.Version.GetHashCode())
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(currentSetup.GetType());
                    // On the same-version path, the text from businessSetup.ToString() is
                    // deserialized as XML of the current type, so that text must be the setup's
                    // XML form.
                    setup = (BusinessSetup)serializer.Deserialize(new System.IO.StringReader(businessSetup.ToString()));
                }
                else
                {
                    var destionSetup = new BusinessSetup();

                    // On the different-version path, the reflection converter maps the source type
                    // onto a fresh current instance using the business setup history converters.
                    setup =
                        (BusinessSetup)Minoza.SetupHistoryConverter.ReflectionConverter.Convert(businessSetup.GetType(),
                            destionSetup.GetType(),
                            businessSetup, BusinessSetupHistory.Versions.Converters);
                }
            }
            catch (Exception)
            {
                // Any exception from either path, including an XML format error, is replaced by
                // SetupConversionFailure. No inner exception is attached, so the message is the
                // only detail callers receive.
                throw new ConversionException(LegacyConversionErrorCode.SetupConversionFailure,
                                              "Cannot convert setup to latest version.");
            }
            return setup;
        }

        /// <summary>
        /// Same flow as ConvertToCurrentBusinessSetup, for model setups. Null returns null, and
        /// equal version hash codes take the XML path over modelSetup.ToString(). Other versions go
        /// through the reflection converter with the model history converters, and every failure
        /// becomes SetupConversionFailure.
        /// </summary>
        internal static Minoza.Model.Setup.ModelSetup ConvertToCurrentModelSetup(ModelSetupHistory.V1_0R24.Setup.ModelSetup modelSetup)
        {
            System.Xml.Serialization.XmlSerializer serializer = null;
            Minoza.Model.Setup.ModelSetup output;
            if (modelSetup == null)
            {
                return null;
            }

            try
            {
                var currentSetup = new Minoza.Model.Setup.ModelSetup();
                if (currentSetup.Version.GetHashCode() == modelSetup.Version.GetHashCode())
                {
                    serializer = new System.Xml.Serialization.XmlSerializer(currentSetup.GetType());
                    output = (Minoza.Model.Setup.ModelSetup)serializer.Deserialize(new System.IO.StringReader(modelSetup.ToString()));
                }
                else
                {
                    var destionSetup = new Minoza.Model.Setup.ModelSetup();

                    output = (Minoza.Model.Setup.ModelSetup)Minoza.SetupHistoryConverter.ReflectionConverter.Convert(modelSetup.GetType(),
                        destionSetup.GetType(),
                        modelSetup, ModelSetupHistory.Versions.Converters);
                }
            }
            catch (Exception)
            {
                throw new ConversionException(LegacyConversionErrorCode.SetupConversionFailure,
                                              "Cannot convert setup to latest version.");
            }
            return output;
        }

        /// <summary>
        /// Collapses the many legacy layout IDs onto fewer model layout types, several IDs per
        /// type. Unlisted layouts fall through to UTAscan, the same result as a simple A layout, so
        /// the result alone cannot tell the two apart.
        /// </summary>
        internal static Minoza.Model.Setup.Enums.LayoutType ConvertLayoutType
            (Rdtiff.tageLayoutID layout, ISet<AdjustmentType> adjustments)
        {
            switch (layout)
            {
                case Rdtiff.tageLayoutID.eSimpleA:
                case Rdtiff.tageLayoutID.eCompoundA:
                case Rdtiff.tageLayoutID.eTOFDSingleA:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan;

                case Rdtiff.tageLayoutID.eSimpleX:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_Cscan;

                case Rdtiff.tageLayoutID.eSimpleAX:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_CscanSized;

                case Rdtiff.tageLayoutID.eSimpleC:
                case Rdtiff.tageLayoutID.eSimpleTXT:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_Text;

                case Rdtiff.tageLayoutID.eSimpleXY:
                case Rdtiff.tageLayoutID.eUniversal4DeadwallHybrid:
                    return Minoza.Model.Setup.Enums.LayoutType.UTCscan;

                case Rdtiff.tageLayoutID.eSimpleXC:
                case Rdtiff.tageLayoutID.eAnnularScanLayout:
                case Rdtiff.tageLayoutID.eUniversal4:
                case Rdtiff.tageLayoutID.eAutoAscanAndCscanView:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_CscanText;

                case Rdtiff.tageLayoutID.eAscanXCscanYLayout:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_CscanXCscanY;

                case Rdtiff.tageLayoutID.eAscan16Layout:
                case Rdtiff.tageLayoutID.eAscan8Layout:
                case Rdtiff.tageLayoutID.eAscanMatrix1616Layout:
                case Rdtiff.tageLayoutID.eAscanLogicalLayout:
                case Rdtiff.tageLayoutID.eAscan4UltrasonicLayout:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_Cscan16;

                case Rdtiff.tageLayoutID.eAscan4LevelLayout:
                case Rdtiff.tageLayoutID.eAscan4Level2Layout:
                    return Minoza.Model.Setup.Enums.LayoutType.Ultrasonic4;

                case Rdtiff.tageLayoutID.eAscan4UltDualLayout:
                case Rdtiff.tageLayoutID.eAscan4UltralLayout:
                case Rdtiff.tageLayoutID.eAscan4UltralPlusLayout:
                    return Minoza.Model.Setup.Enums.LayoutType.DualUltrasonic;

                case Rdtiff.tageLayoutID.eAscan4Ult8Layout:
                    return Minoza.Model.Setup.Enums.LayoutType.Ultrasonic8;

                case Rdtiff.tageLayoutID.eAScanCScanCScan:
                case Rdtiff.tageLayoutID.eLaminationLayout:
                case Rdtiff.tageLayoutID.eAScanAnnularLayout:
                case Rdtiff.tageLayoutID.eUniversal4DualRotation:
                case Rdtiff.tageLayoutID.eAScanCScanCScanDebug:
                case Rdtiff.tageLayoutID.eAscan4GroupLayout:
                    return Minoza.Model.Setup.Enums.LayoutType.UTAscan_CscanText2;

                case Rdtiff.tageLayoutID.eHybridLayout:
                    return Minoza.Model.Setup.Enums.LayoutType.HybridSingleH;

                case Rdtiff.tageLayoutID.eCompoundARF:
                case Rdtiff.tageLayoutID.eAscan4LayerLayout:
                    return Minoza.Model.Setup.Enums.LayoutType.CompoundARF;

                case Rdtiff.tageLayoutID.eSimpleTimeCscanTimesAScan:
                    return Minoza.Model.Setup.Enums.LayoutType.TimeCscanTimesAscan;
            }

            return Minoza.Model.Setup.Enums.LayoutType.UTAscan;
        }

        /// <summary>
        /// Amplitude range per mode: 200 for screen height and full wave, 800 for full wave
        /// squared. Unlike GetAmplitudeModeFactor, an unlisted mode throws InvalidPercentageMode.
        /// </summary>
        internal static double GetAmplitudeRange(Rdtiff.tagEAScanAmplitudeMode rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEAScanAmplitudeMode.eAScanAmplitudeScreenHeight:
                    return 200.0;

                case Rdtiff.tagEAScanAmplitudeMode.eAScanAmplitudeFullWave:
                    return 200.0;

                case Rdtiff.tagEAScanAmplitudeMode.eAScanAmplitudeFullWaveSquared:
                    return 800.0;
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidPercentageMode,
                                          "Invalid percentage mode.");
        }

        /// <summary>
        /// Returns a weld template for six weld types. eWeldNoneType and any unlisted type both
        /// return null, so null alone does not tell a weld without a template from an unknown one.
        /// </summary>
        internal static ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType? ConvertWeldTemplateType
            (Rdtiff.tageWeldType weldType, ISet<AdjustmentType> adjustments)
        {
            switch (weldType)
            {
                case Rdtiff.tageWeldType.eWeldNoneType:
                    return null;

                case Rdtiff.tageWeldType.eWeldSimpleDouble:
                    return
                        ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType.NPeakXAscanButt_SimpleSingleDouble;

                case Rdtiff.tageWeldType.eWeldCoverPass:
                    return ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType.NPeakXAscan_5Cover;

                case Rdtiff.tageWeldType.eWeldLSIForSimpleScans:
                    return ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType.OnePeakXAscan_5LSI;

                case Rdtiff.tageWeldType.eWeldLOF:
                    return ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType.OnePeakXAscan_5LOF;

                case Rdtiff.tageWeldType.eWeldCrown:
                    return ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType.OnePeakXAscan_4Crown;

                case Rdtiff.tageWeldType.eWeldCircumferential:
                    return ModelSetupHistory.V1_0R24.Setup.Enums.WeldTemplateType.OnePeakXAscan_2Circ;
            }

            return null;
        }

        /// <summary>
        /// Zoom is how many times the zoomed range fits in the full axis range: 100 over 25 gives
        /// 4. A zoomed range of approximately zero returns 1.0, the unzoomed value, instead of
        /// dividing by zero.
        /// </summary>
        internal static double ComputeZoom(double axisRange, double zoomedRange)
        {
            if (BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(zoomedRange, 0.0))
            {
                return 1.0;
            }

            return axisRange / zoomedRange;
        }

        /// <summary>
        /// Pan is where the zoomed window starts within the travel left to it, as a fraction from 0
        /// to 1. For an axis of 0 to 100 and a window of 20 to 45, the travel is 100 − 25 = 75 and
        /// the pan is 20 / 75 ≈ 0.267.
        /// </summary>
        internal static double ComputePan(double start, double end, double zoomedStart, double zoomedEnd)
        {
            var panTravel = end - start - (zoomedEnd - zoomedStart);
            // A window as wide as the axis leaves no travel. In that case 0.5 is returned rather
            // than dividing by zero; it is the centred value also used by
            // CreateDefaultPaletteZoom.
            if (BaseUtil.Net.Math.Comparison.AreApproximatelyEqual(panTravel, 0.0))
            {
                return 0.5;
            }

            // Clipping keeps windows that start before the axis, or run past its end, within 0 to
            // 1. In the example above, a window starting at −10 gives −0.133, clipped to 0.
            return BaseUtil.Net.Math.Clipping.Clip((zoomedStart - start) / panTravel, 0.0, 1.0);
        }

        /// <summary>
        /// Intensity and noise-intensity palettes map to their own axis types, and noise-points
        /// palettes map to the noise-point axis. Any other palette type falls back to the intensity
        /// axis rather than throwing.
        /// </summary>
        internal static Rdtiff.tagE_UTAXIS_TYPE ConvertPaletteAxisType
            (Rdtiff.tagE_UTPALETTE_TYPE paletteType)
        {
            switch (paletteType)
            {
                case Rdtiff.tagE_UTPALETTE_TYPE.eUTPALETTE_INTENSITY:
                    return Rdtiff.tagE_UTAXIS_TYPE.eUTAXIS_INTENSITY;

                case Rdtiff.tagE_UTPALETTE_TYPE.eUTPALETTE_NOISE_INTENSITY:
                    return Rdtiff.tagE_UTAXIS_TYPE.eUTAXIS_NOISE;
            }

            Rdtiff.tagE_UTAXIS_TYPE tagE_UTAXIS_TYPE;
            if (paletteType == Rdtiff.tagE_UTPALETTE_TYPE.eUTPALETTE_NOISE_POINTS)
            {
                tagE_UTAXIS_TYPE = Rdtiff.tagE_UTAXIS_TYPE.eUTAXIS_NOISE_POINT;
            }
            else
            {
                tagE_UTAXIS_TYPE = Rdtiff.tagE_UTAXIS_TYPE.eUTAXIS_INTENSITY;
            }

            return tagE_UTAXIS_TYPE;
        }

        /// <summary>
        /// Zoom 1.0 and pan 0.5 are the values ComputeZoom and ComputePan return for a view with
        /// nothing zoomed, so a default palette starts unzoomed and centred.
        /// </summary>
        internal static Minoza.Model.Setup.PaletteZoomSetup CreateDefaultPaletteZoom
            (Minoza.Model.Setup.Layout.Scan.Descriptors.PaletteType paletteType)
        {
            var output = new Minoza.Model.Setup.PaletteZoomSetup();
            output.PaletteType = paletteType;
            output.Zoom = 1.0;
            output.Pan = 0.5;
            return output;
        }

        /// <summary>
        /// Builds a probe assembly for the given connector. The bool parameters are marshalled as
        /// one-byte values for native callers.
        /// </summary>
        internal static Minoza.Model.Setup.ProbeAssemblySetup CreateProbeAssemblySetup
            (int connectorIdentifier, [MarshalAs(UnmanagedType.U1)] bool hasReceiver,
             [MarshalAs(UnmanagedType.U1)] bool isCentered)
        {
            var probeSetup = new Minoza.Model.Setup.ProbeAssemblySetup
            {
                ConnectorIdentifier = connectorIdentifier,
                ProbeAssemblyHasReceiver = hasReceiver,
                ProbeAssemblyIsCentered = isCentered
            };

            int legCount;
            // Leg count follows the receiver flag alone: 2 with a receiver, 0 without. isCentered
            // has no effect on it.
            if (!hasReceiver)
            {
                legCount = 0;
            }
            else
            {
                legCount = 2;
            }

            probeSetup.LegCount = legCount;
            return probeSetup;
        }

        /// <summary>
        /// Converts the gain from decibels to a relative factor through UnitUtils and returns the
        /// reciprocal, so a relative factor of 2 gives 0.5. A conversion result of zero would give
        /// infinity, since double division does not throw.
        /// </summary>
        internal static double ComputeInverseGainFactor(double gain)
        {
            return 1.0 / BaseUtil.Net.Unit.UnitUtils.Convert(gain, BaseUtil.Net.Unit.UnitType.dB, BaseUtil.Net.Unit.UnitType.Relative);
        }

        /// <summary>
        /// Each listed material maps to a fixed name string returned exactly as written. Any
        /// material not listed throws InvalidMaterialType.
        /// </summary>
        internal static string ConvertMaterialName(Rdtiff.tagSpecimen_enumMaterialType rdtiffType)
        {
            switch (rdtiffType)
            {
                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialAluminiumOxide:
                    return "Aluminium_Oxide";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialAluminium:
                    return "Aluminium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialBeryllium:
                    return "Berylium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialBrass:
                    return "Brass";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialCadmium:
                    return "Cadmium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialCopper:
                    return "Copper";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialCrownGlass:
                    return "Crown_Glass";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialGlycerin:
                    return "Glycerin";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialGold:
                    return "Gold";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialIce:
                    return "Ice";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialInconel:
                    return "Inconel";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialIron:
                    return "Iron";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialCastIron:
                    return "Iron_Cast";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialLead:
                    return "Lead";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialMagnesium:
                    return "Magnesium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialMercury:
                    return "Mercury";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialMolybdenum:
                    return "Molybdenum";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialMonel:
                    return "Monel";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialNeoprene:
                    return "Neoprene";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialNickel:
                    return "Nickel";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialNylon:
                    return "Nylon";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialOilSae30:
                    return "Oil_SAE";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialPlatinum:
                    return "Platinum";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialPlexiglas:
                    return "Plexiglass";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialPolyethylene:
                    return "Polyethylene";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialPolystyrene:
                    return "Polystyrene";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialPolyurethane:
                    return "Polyurethane";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialQuartz:
                    return "Quartz";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialRubberButyl:
                    return "Rubber_Butyl";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialSilver:
                    return "Silver";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialSteelMild1020:
                    return "Steel_Mild";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialSteelStainless302:
                    return "Steel_Stainless";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialTeflon:
                    return "Teflon";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialTin:
                    return "Tin";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialTitanium:
                    return "Titanium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialTungsten:
                    return "Tungsten";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialUranium:
                    return "Uranium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialWater68f:
                    return "Water";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialZinc:
                    return "Zinc";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialZirconium:
                    return "Zirconium";

                case Rdtiff.tagSpecimen_enumMaterialType.eMaterialComposite:
                    return "Composite";
            }

            throw new ConversionException(LegacyConversionErrorCode.InvalidMaterialType,
                                          "Invalid material type.");
        }

        /// <summary>
        /// None maps to Undefined, and symmetric and asymmetric map directly. Any other value also
        /// becomes Undefined, so an unknown symmetry is not reported separately.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.WeldSymmetry ConvertWeldSymmetry
            (Rdtiff.tageWeldSymmetry weldSymmetry, ISet<AdjustmentType> adjustments)
        {
            switch (weldSymmetry)
            {
                case Rdtiff.tageWeldSymmetry.eWeldSymmetryNone:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.WeldSymmetry.Undefined;

                case Rdtiff.tageWeldSymmetry.eWeldSymmetrySymmetric:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.WeldSymmetry.Symmetric;
            }

            BusinessSetupHistory.V1_0R37.Setup.Enums.WeldSymmetry weldSymmetry2;
            if (weldSymmetry == Rdtiff.tageWeldSymmetry.eWeldSymmetryAsymmetric)
            {
                weldSymmetry2 = BusinessSetupHistory.V1_0R37.Setup.Enums.WeldSymmetry.Asymmetric;
            }
            else
            {
                weldSymmetry2 = BusinessSetupHistory.V1_0R37.Setup.Enums.WeldSymmetry.Undefined;
            }

            return weldSymmetry2;
        }

        /// <summary>
        /// Only circumferential welds become Circumferential. Every other weld type, eWeldNoneType
        /// included, becomes Longitudinal.
        /// </summary>
        internal static BusinessSetupHistory.V1_0R37.Setup.Enums.WeldType ConvertWeldType
            (Rdtiff.tageWeldType weldType)
        {
            switch (weldType)
            {
                case Rdtiff.tageWeldType.eWeldCircumferential:
                    return BusinessSetupHistory.V1_0R37.Setup.Enums.WeldType.Circumferential;
            }

            return BusinessSetupHistory.V1_0R37.Setup.Enums.WeldType.Longitudinal;
        }

        /// <summary>
        /// Model counterpart of ConvertGateEventType with the same pairing, but an unknown mode
        /// yields null instead of an exception, so callers must handle null.
        /// </summary>
        internal static Minoza.Model.Setup.Enums.GateEventType? ConvertModelGateEventType(Rdtiff.tagEGateMeasurementMode gateEventType)
        {
            switch (gateEventType)
            {
                case Rdtiff.tagEGateMeasurementMode.eGateMeasurement:
                    return Minoza.Model.Setup.Enums.GateEventType.Flank;

                case Rdtiff.tagEGateMeasurementMode.eGateDetection:
                    return Minoza.Model.Setup.Enums.GateEventType.Crossing;
            }

            return null;
        }

        /// <summary>
        /// Same pairing as ConvertGatePeakType, for the model enum; unknown modes give null.
        /// </summary>
        internal static Minoza.Model.Setup.Enums.GatePeakType? ConvertModelGatePeakType(Rdtiff.tagEGatePeakMode gatePeakMode)
        {
            switch (gatePeakMode)
            {
                case Rdtiff.tagEGatePeakMode.eGateTrueMaximum:
                    return Minoza.Model.Setup.Enums.GatePeakType.FirstPeak;

                case Rdtiff.tagEGatePeakMode.eGateFlankMaximum:
                    return Minoza.Model.Setup.Enums.GatePeakType.StrongestPeak;
            }

            return null;
        }

        internal static Minoza.Model.Setup.Enums.GateID? ConvertModelGateId(Rdtiff.tagEGate gateId)
        {
            switch (gateId)
            {
                case Rdtiff.tagEGate.GATE_A:
                    return Minoza.Model.Setup.Enums.GateID.GateA;

                case Rdtiff.tagEGate.GATE_B:
                    return Minoza.Model.Setup.Enums.GateID.GateB;

                case Rdtiff.tagEGate.GATE_I:
                    return Minoza.Model.Setup.Enums.GateID.GateI;
            }

            return null;
        }
    }
}
