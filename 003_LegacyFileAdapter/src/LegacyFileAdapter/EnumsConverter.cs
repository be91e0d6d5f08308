/*
 * Translates enum values read from legacy Rdtiff setups into the enums of the business and model
 * setup types, with one static switch per enum. The methods share no state and can be called in
 * any order. Unrecognised input is handled in one of two ways. The group technology and mode, unit
 * type, beam formation, inspection type and transceiver mode conversions throw a
 * ConversionException carrying a LegacyConversionErrorCode. The display and reading conversions
 * return a default instead. ConvertSizingType also records an entry in the adjustments set when it
 * has to substitute a value.
 */
using BusinessSetupHistory.V1_0R37.Setup.Enums;
using Minoza.Model.File;
using Minoza.Model.Validation;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ModelEnums = ModelSetupHistory.V1_0R24.Setup.Enums;

namespace LegacyFileAdapter
{
    /// <summary>
    /// Holds only static converters; each result depends on the arguments alone, so callers never
    /// need an instance.
    /// </summary>
    public class EnumsConverter
    {
        /// <summary>
        /// TECH_SCAN keeps its meaning, but TECH_SNAPSCAN becomes Technology.TECH_TOFD, so the
        /// result cannot be told apart from any other TECH_TOFD value.
        /// </summary>
        public static Technology ConvertGroupTechnology(Rdtiff._ETechnology rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff._ETechnology.TECH_SCAN:
                    return Technology.TECH_SCAN;

                case Rdtiff._ETechnology.TECH_SNAPSCAN:
                    return Technology.TECH_TOFD;

                // Any other value, including an undefined integer cast to the enum, stops
                // conversion with InvalidGroupTechnology.
                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidGroupTechnology, "Invalid group technology.");
            }
        }

        /// <summary>
        /// Targets the same Technology enum as ConvertGroupTechnology: SCAN gives TECH_SCAN, TOFD
        /// gives TECH_TOFD, and anything else throws InvalidGroupMode.
        /// </summary>
        public static Technology ConvertGroupMode(Rdtiff.tageGroupMode rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tageGroupMode.GROUP_MODE_SCAN:
                    return Technology.TECH_SCAN;

                case Rdtiff.tageGroupMode.GROUP_MODE_TOFD:
                    return Technology.TECH_TOFD;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidGroupMode, "Invalid group mode.");
            }
        }

        /// <summary>
        /// BACK and REPEAT map one to one. Any other value falls back to Back, which is also what
        /// BACK returns, so the fallback cannot be detected from the result.
        /// </summary>
        public static ModelEnums.CursorMovingMode ConvertMovingMode(Rdtiff.tagECursorMovingMode rdtiffValue, ISet<AdjustmentType> adjustments)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagECursorMovingMode.ECURSOR_MOVING_MODE_BACK:
                    return ModelEnums.CursorMovingMode.Back;

                case Rdtiff.tagECursorMovingMode.ECURSOR_MOVING_MODE_REPEAT:
                    return ModelEnums.CursorMovingMode.Repeat;

                default:
                    return ModelEnums.CursorMovingMode.Back;
            }
        }

        /// <summary>
        /// The appearance arrives as a raw byte rather than an enum, so the cases match the numbers
        /// directly: 0 RegularColor, 1 ColoredAmplitudeMap, 2 NegativeColoredAmplitudeMap, 3
        /// BlackAndWhite. Any byte from 4 to 255 yields RegularColor; for example, 7 gives the same
        /// result as 0.
        /// </summary>
        public static ModelEnums.AscanAppearanceType ConvertAscanAppearance(byte rdtiffValue, ISet<AdjustmentType> adjustments)
        {
            switch (rdtiffValue)
            {
                case 0:
                    return ModelEnums.AscanAppearanceType.RegularColor;
                case 1:
                    return ModelEnums.AscanAppearanceType.ColoredAmplitudeMap;
                case 2:
                    return ModelEnums.AscanAppearanceType.NegativeColoredAmplitudeMap;
                case 3:
                    return ModelEnums.AscanAppearanceType.BlackAndWhite;
                default:
                    return ModelEnums.AscanAppearanceType.RegularColor;
            }
        }

        /// <summary>
        /// Matches the grid colour by exact equality on the uint. Only the four listed values
        /// select Blue, Red, Green or Yellow; every other value, for example 1 or 65534, becomes
        /// White. The return type is Minoza.Model.Setup.Enums.AscanGridColorType, not a ModelEnums
        /// type like its neighbours.
        /// </summary>
        public static Minoza.Model.Setup.Enums.AscanGridColorType ConvertGridColor(uint rdtiffValue, ISet<AdjustmentType> adjustments)
        {
            switch (rdtiffValue)
            {
                // Zero is an explicit case and yields Blue; only unlisted values reach the White
                // default.
                case 0:
                    return Minoza.Model.Setup.Enums.AscanGridColorType.Blue;
                case 65535:
                    return Minoza.Model.Setup.Enums.AscanGridColorType.Red;
                case 65280:
                    return Minoza.Model.Setup.Enums.AscanGridColorType.Green;
                case 9869055:
                    return Minoza.Model.Setup.Enums.AscanGridColorType.Yellow;
                default:
                    return Minoza.Model.Setup.Enums.AscanGridColorType.White;
            }
        }

        /// <summary>
        /// The six UT sources map to UT1 to UT6 by number and the RF source maps to Rf. Any other
        /// value falls back to UT1, so it is reported as the first UT channel with no error.
        /// </summary>
        public static ModelEnums.DataSourceType ConvertAscanDataSource(Rdtiff.tagE_UT_ASCAN_SOURCE rdtiffValue, ISet<AdjustmentType> adjustments)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_UT_1:
                    return ModelEnums.DataSourceType.UT1;

                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_UT_2:
                    return ModelEnums.DataSourceType.UT2;

                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_UT_3:
                    return ModelEnums.DataSourceType.UT3;

                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_UT_4:
                    return ModelEnums.DataSourceType.UT4;

                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_UT_5:
                    return ModelEnums.DataSourceType.UT5;

                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_UT_6:
                    return ModelEnums.DataSourceType.UT6;

                case Rdtiff.tagE_UT_ASCAN_SOURCE.UT_ASCAN_SOURCE_RF:
                    return ModelEnums.DataSourceType.Rf;
                default:
                    return ModelEnums.DataSourceType.UT1;
            }
        }

        /// <summary>
        /// Most readings map one to one, but some pairs share a target. HORIZ_L_TIP and
        /// FLAW_SIZE_DX both give FlawSizeDx; DEPTH_R_TIP and FLAW_SIZE_DY_L both give
        /// FlawSizeDyLower; TOF_L_TIP and FLAW_SIZE_TOF_L both give FlawTofDiff. The mapping
        /// therefore cannot be reversed for those values.
        /// </summary>
        public static ModelEnums.ReadingType ConvertReading(Rdtiff.tagEReading rdtiffValue, ISet<AdjustmentType> adjustments)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEReading.E_READING_A_LENGTH:
                    return ModelEnums.ReadingType.ALength;

                case Rdtiff.tagEReading.E_READING_BS_LENGTH:
                    return ModelEnums.ReadingType.BsLength;

                case Rdtiff.tagEReading.E_READING_P_LENGTH:
                    return ModelEnums.ReadingType.PLength;

                case Rdtiff.tagEReading.E_READING_PS_LENGTH:
                    return ModelEnums.ReadingType.PsLength;

                case Rdtiff.tagEReading.E_READING_SP_LENGTH:
                    return ModelEnums.ReadingType.SpLength;

                case Rdtiff.tagEReading.E_READING_HALF_SP_LENGTH:
                    return ModelEnums.ReadingType.HalfSpLength;

                case Rdtiff.tagEReading.E_READING_PPS_LENGTH:
                    return ModelEnums.ReadingType.PpsLength;

                case Rdtiff.tagEReading.E_READING_2STEP_LENGTH:
                    return ModelEnums.ReadingType.TwoStepLength;

                case Rdtiff.tagEReading.E_READING_PIPE_OD:
                    return ModelEnums.ReadingType.PipeOd;

                case Rdtiff.tagEReading.E_READING_PIPE_WT:
                    return ModelEnums.ReadingType.PipeWt;

                case Rdtiff.tagEReading.E_READING_FLIGHT_TIME:
                    return ModelEnums.ReadingType.FlightTime;

                case Rdtiff.tagEReading.E_READING_TIME_OF_FLIGHT:
                    return ModelEnums.ReadingType.TimeOfFlight;

                // The left tip maps to FlawSizeDx and the right tip to FlawSizeDxBis, so the two
                // horizontal tips stay distinct.
                case Rdtiff.tagEReading.E_READING_HORIZ_L_TIP:
                    return ModelEnums.ReadingType.FlawSizeDx;

                case Rdtiff.tagEReading.E_READING_HORIZ_R_TIP:
                    return ModelEnums.ReadingType.FlawSizeDxBis;

                case Rdtiff.tagEReading.E_READING_TOF_L_TIP:
                    return ModelEnums.ReadingType.FlawTofDiff;

                // Left-tip depth becomes the upper flaw size and right-tip depth the lower one.
                // The lower target is shared with E_READING_FLAW_SIZE_DY_L further down.
                case Rdtiff.tagEReading.E_READING_DEPTH_L_TIP:
                    return ModelEnums.ReadingType.FlawSizeDyUpper;

                case Rdtiff.tagEReading.E_READING_DEPTH_R_TIP:
                    return ModelEnums.ReadingType.FlawSizeDyLower;

                case Rdtiff.tagEReading.E_READING_METAL_DEPTH:
                    return ModelEnums.ReadingType.ElectronicBevelRadii;

                case Rdtiff.tagEReading.E_READING_X_SCAN:
                    return ModelEnums.ReadingType.XScan;

                case Rdtiff.tagEReading.E_READING_Y_INDEX:
                    return ModelEnums.ReadingType.YIndex;

                case Rdtiff.tagEReading.E_READING_N_SCAN:
                    return ModelEnums.ReadingType.NScan;

                case Rdtiff.tagEReading.E_READING_N_INDEX:
                    return ModelEnums.ReadingType.NIndex;

                case Rdtiff.tagEReading.E_READING_SKEW:
                    return ModelEnums.ReadingType.Skew;

                case Rdtiff.tagEReading.E_READING_DISTANCE:
                    return ModelEnums.ReadingType.Distance;

                case Rdtiff.tagEReading.E_READING_DEPTH:
                    return ModelEnums.ReadingType.Depth;

                case Rdtiff.tagEReading.E_READING_AMPLITUDE:
                    return ModelEnums.ReadingType.Amplitude;

                case Rdtiff.tagEReading.E_READING_COMPDIST:
                    return ModelEnums.ReadingType.Count;

                case Rdtiff.tagEReading.E_READING_VCUT:
                    return ModelEnums.ReadingType.VCut;

                case Rdtiff.tagEReading.E_READING_UT_SOUND_METAL:
                    return ModelEnums.ReadingType.UtPath;

                case Rdtiff.tagEReading.E_READING_UT_SOUND_WATER:
                    return ModelEnums.ReadingType.UtWaterPath;

                case Rdtiff.tagEReading.E_READING_UT_SOUND_ACRYL:
                    return ModelEnums.ReadingType.UtRoofPath;

                case Rdtiff.tagEReading.E_READING_UT_TOF_METAL:
                    return ModelEnums.ReadingType.UtTofMetal;

                case Rdtiff.tagEReading.E_READING_UT_TOF_WATER:
                    return ModelEnums.ReadingType.UtTofWater;

                case Rdtiff.tagEReading.E_READING_CURRENT_CYCLE:
                    return ModelEnums.ReadingType.UtCycle;

                case Rdtiff.tagEReading.E_READING_CURRENT_GAIN:
                    return ModelEnums.ReadingType.UtGain;

                case Rdtiff.tagEReading.E_READING_UT_REF_AMP:
                    return ModelEnums.ReadingType.UtRefAmp;

                case Rdtiff.tagEReading.E_READING_BEAMSKEW:
                    return ModelEnums.ReadingType.BeamAngle;

                case Rdtiff.tagEReading.E_READING_INTERNAL_DISTANCE:
                    return ModelEnums.ReadingType.InternalDistance;

                case Rdtiff.tagEReading.E_READING_INTERNAL_DEPTH:
                    return ModelEnums.ReadingType.InternalDepth;

                // The explicit unknown reading gives None, the same value as the default branch,
                // so callers cannot tell it from an unlisted reading.
                case Rdtiff.tagEReading.UNKNOWN_E_READING:
                    return ModelEnums.ReadingType.None;

                case Rdtiff.tagEReading.E_READING_FOCALPOINT_DEPTH:
                    return ModelEnums.ReadingType.FocalpointDepth;

                case Rdtiff.tagEReading.E_READING_FOCALPOINT_DISTANCE:
                    return ModelEnums.ReadingType.FocalpointDistance;

                case Rdtiff.tagEReading.E_READING_PROBE_TO_PART_LENGTH:
                    return ModelEnums.ReadingType.ProbeToPartLength;

                case Rdtiff.tagEReading.E_READING_A_LENGTH_DIFF:
                    return ModelEnums.ReadingType.ALengthDiff;

                case Rdtiff.tagEReading.E_READING_GATE_POSITION:
                    return ModelEnums.ReadingType.GatePosition;

                case Rdtiff.tagEReading.E_READING_GATE_WIDTH:
                    return ModelEnums.ReadingType.GateWidth;

                case Rdtiff.tagEReading.E_READING_GATE_HEIGHT_FSH:
                    return ModelEnums.ReadingType.GateHeightAsScreen;

                case Rdtiff.tagEReading.E_READING_GATE_DIFF_GAIN:
                    return ModelEnums.ReadingType.GateDiffGain;

                // The gate maxima map to FlawSizeDxMax and FlawSizeDyMax, while their _POS
                // variants map to the Gate-prefixed FlawSize maxima.
                case Rdtiff.tagEReading.E_READING_GATE_HORIZ_MAX:
                    return ModelEnums.ReadingType.FlawSizeDxMax;

                case Rdtiff.tagEReading.E_READING_GATE_VERT_MAX:
                    return ModelEnums.ReadingType.FlawSizeDyMax;

                case Rdtiff.tagEReading.E_READING_GATE_HORIZ_MAX_POS:
                    return ModelEnums.ReadingType.GateFlawSizeDxMax;

                case Rdtiff.tagEReading.E_READING_GATE_VERT_MAX_POS:
                    return ModelEnums.ReadingType.GateFlawSizeDyMax;

                case Rdtiff.tagEReading.E_READING_AWS_INDICATION_COUNT:
                    return ModelEnums.ReadingType.GateIndicationCount;

                case Rdtiff.tagEReading.E_READING_GATE_QUALITY_GRADE:
                    return ModelEnums.ReadingType.GateQualityGrade;

                case Rdtiff.tagEReading.E_READING_GATE_QUALITY_LEVEL:
                    return ModelEnums.ReadingType.GateQualityLevel;

                case Rdtiff.tagEReading.E_READING_GATE_QUALITY_APPLICATION:
                    return ModelEnums.ReadingType.GateQualityApplication;

                case Rdtiff.tagEReading.E_READING_JOINT_REFLECTOR_HEIGHT:
                    return ModelEnums.ReadingType.AwsReflectorHeight;

                case Rdtiff.tagEReading.E_READING_JOINT_REFLECTOR_POS:
                    return ModelEnums.ReadingType.AwsReflectorPosition;

                case Rdtiff.tagEReading.E_READING_REFERENCE_LEVEL:
                    return ModelEnums.ReadingType.GateReferenceLevel;

                case Rdtiff.tagEReading.E_READING_QUALITY_LEVEL:
                    return ModelEnums.ReadingType.QualityLevel;

                case Rdtiff.tagEReading.E_READING_QUALITY_RESPONSE:
                    return ModelEnums.ReadingType.QualityResponse;

                case Rdtiff.tagEReading.E_READING_FLAW_SIZE_DX:
                    return ModelEnums.ReadingType.FlawSizeDx;

                case Rdtiff.tagEReading.E_READING_FLAW_SIZE_DY_L:
                    return ModelEnums.ReadingType.FlawSizeDyLower;

                case Rdtiff.tagEReading.E_READING_FLAW_SIZE_TOF_L:
                    return ModelEnums.ReadingType.FlawTofDiff;

                case Rdtiff.tagEReading.E_READING_FLAW_AREA:
                    return ModelEnums.ReadingType.FlawArea;

                case Rdtiff.tagEReading.E_READING_MESSUNG_XP:
                    return ModelEnums.ReadingType.StrainXp;

                case Rdtiff.tagEReading.E_READING_MESSUNG_YP:
                    return ModelEnums.ReadingType.StrainYp;

                case Rdtiff.tagEReading.E_READING_TOFD_LINEAR_DIST:
                    return ModelEnums.ReadingType.TofdLinearDist;

                case Rdtiff.tagEReading.E_READING_WALL_THICKNESS:
                    return ModelEnums.ReadingType.WallThickness;

                case Rdtiff.tagEReading.E_READING_USER_DEFINED:
                    return ModelEnums.ReadingType.UserDefined;

                case Rdtiff.tagEReading.E_READING_SKIP_DISTANCE:
                    return ModelEnums.ReadingType.SkipDistance;

                case Rdtiff.tagEReading.E_READING_V_PATH:
                    return ModelEnums.ReadingType.VPath;

                case Rdtiff.tagEReading.E_READING_4STEP_LENGTH:
                    return ModelEnums.ReadingType.FourStepLength;

                case Rdtiff.tagEReading.E_READING_LSTEP_LENGTH:
                    return ModelEnums.ReadingType.LStepLength;

                case Rdtiff.tagEReading.E_READING_TSTEP_LENGTH:
                    return ModelEnums.ReadingType.TStepLength;

                case Rdtiff.tagEReading.E_READING_2STEP_HORIZ_DIST:
                    return ModelEnums.ReadingType.TwoStepHorizDist;

                case Rdtiff.tagEReading.E_READING_2STEP_SURF_DIST:
                    return ModelEnums.ReadingType.TwoStepSurfDist;

                case Rdtiff.tagEReading.E_READING_2STEP_DEPTH:
                    return ModelEnums.ReadingType.TwoStepDepth;

                case Rdtiff.tagEReading.E_READING_3STEP_LENGTH:
                    return ModelEnums.ReadingType.ThreeStepLength;

                case Rdtiff.tagEReading.E_READING_3STEP_HORIZ_DIST:
                    return ModelEnums.ReadingType.ThreeStepHorizDist;

                case Rdtiff.tagEReading.E_READING_3STEP_SURF_DIST:
                    return ModelEnums.ReadingType.ThreeStepSurfDist;

                case Rdtiff.tagEReading.E_READING_3STEP_DEPTH:
                    return ModelEnums.ReadingType.ThreeStepDepth;

                case Rdtiff.tagEReading.E_READING_NPSCC_STATUS:
                    return ModelEnums.ReadingType.NpsccStatus;

                case Rdtiff.tagEReading.E_READING_NPSCC_THICKNESS:
                    return ModelEnums.ReadingType.NpsccThicknessReading;

                case Rdtiff.tagEReading.E_READING_NPSCC_WEAR_RATE:
                    return ModelEnums.ReadingType.NpsccWearRate;

                case Rdtiff.tagEReading.E_READING_NPSCC_REMAINING_LIFE:
                    return ModelEnums.ReadingType.NpsccRemainingLife;

                case Rdtiff.tagEReading.E_READING_PHASE_90:
                    return ModelEnums.ReadingType.Phase90;

                // Readings not listed above, such as integers outside the legacy enum, quietly
                // become None instead of raising an error.
                default:
                    return ModelEnums.ReadingType.None;
            }
        }

        /// <summary>
        /// Millimetres map to Metric and inches to English. An unknown unit is not defaulted; it
        /// throws InvalidUnitType.
        /// </summary>
        public static ModelEnums.UltrasoundUnitType ConvertModelUnitType(Rdtiff.tageGroupSoundPathUnit rdtiffValue)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tageGroupSoundPathUnit.SOUND_PATH_UNIT_MM:
                    return ModelEnums.UltrasoundUnitType.Metric;

                case Rdtiff.tageGroupSoundPathUnit.SOUND_PATH_UNIT_INCH:
                    return ModelEnums.UltrasoundUnitType.English;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidUnitType, "Invalid unit type.");
            }
        }

        /// <summary>
        /// Returns a zero-based list index rather than an enum: UNIT_1 gives 0 and UNIT_2 gives 1.
        /// Any other value also gives 0, so the result is always 0 or 1.
        /// </summary>
        public static int ConvertReadingsListIndex(Rdtiff.tagEReadingsList rdtiffValue, ISet<AdjustmentType> adjustments)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagEReadingsList.READINGS_LIST_UNIT_1:
                    return 0;
                case Rdtiff.tagEReadingsList.READINGS_LIST_UNIT_2:
                    return 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Pulse-echo and transmit-receive map directly; any other technique falls back to
        /// PulseEcho without an error.
        /// </summary>
        public static InspectionTechnique ConvertInspectionTechnique(Rdtiff.tagEInspectionTechnic inspectionTechnique, ISet<AdjustmentType> adjustments)
        {
            switch (inspectionTechnique)
            {
                case Rdtiff.tagEInspectionTechnic.E_PULSE_ECHO:
                    return InspectionTechnique.PulseEcho;

                case Rdtiff.tagEInspectionTechnic.E_TRANSMIT_RECEIVE:
                    return InspectionTechnique.TransmitReceive;

                default:
                    return InspectionTechnique.PulseEcho;
            }
        }

        /// <summary>
        /// NORMAL and APA both become SixdB, 20DB and ENGINEERING map directly, and AWS throws
        /// InvalidSizingType. Any other value becomes SixdB and adds AdjustmentType.SizingType to
        /// the set, so the adjustments argument must be non-null on that path or Add throws
        /// NullReferenceException.
        /// </summary>
        public static SizingType ConvertSizingType(Rdtiff.tagESizingType sizingType, ISet<AdjustmentType> adjustments)
        {
            switch (sizingType)
            {
                case Rdtiff.tagESizingType.E_SIZING_TYPE_NORMAL:
                case Rdtiff.tagESizingType.E_SIZING_TYPE_APA:
                    return SizingType.SixdB;

                case Rdtiff.tagESizingType.E_SIZING_TYPE_20DB:
                    return SizingType.TwentydB;

                case Rdtiff.tagESizingType.E_SIZING_TYPE_ENGINEERING:
                    return SizingType.Engineering;

                // AWS sizing is recognised but rejected rather than defaulted, so a setup that
                // uses it fails conversion.
                case Rdtiff.tagESizingType.E_SIZING_TYPE_AWS:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidSizingType, "AWS Sizing type not supported");

                // This branch is the one place in the class that writes to adjustments. For
                // example, an integer outside the enum returns SixdB and leaves SizingType in the
                // set, while NORMAL returns SixdB and adds nothing.
                default:
                    adjustments.Add(AdjustmentType.SizingType);
                    return SizingType.SixdB;
            }
        }

        /// <summary>
        /// AZIMUTHAL maps to AzimuthalL, R_AZIMUTHAL to AzimuthalR, RECTIFIED_LINEAR to FocalLaw
        /// and COMPOUND to CompoundS. Any other configuration throws InvalidBeamFormationType.
        /// </summary>
        public static BeamFormationType ConvertBeamFormationType(Rdtiff.tageLawConfiguration lawConfiguration)
        {
            switch (lawConfiguration)
            {
                case Rdtiff.tageLawConfiguration.LAW_CONFIG_LINEAR:
                    return BeamFormationType.Linear;

                case Rdtiff.tageLawConfiguration.E_LAW_CONFIG_AZIMUTHAL:
                    return BeamFormationType.AzimuthalL;

                case Rdtiff.tageLawConfiguration.E_LAW_CONFIG_R_AZIMUTHAL:
                    return BeamFormationType.AzimuthalR;

                case Rdtiff.tageLawConfiguration.E_LAW_CONFIG_RECTIFIED_LINEAR:
                    return BeamFormationType.FocalLaw;

                case Rdtiff.tageLawConfiguration.E_LAW_CONFIG_COMPOUND:
                    return BeamFormationType.CompoundS;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidBeamFormationType, "Invalid formation type.");
            }
        }

        /// <summary>
        /// On-site and stationary inspections map directly; anything else throws
        /// InvalidInspectionType.
        /// </summary>
        public static InspectionType ConvertInspectionType(Rdtiff.tagEInspectionType inspectionType)
        {
            switch (inspectionType)
            {
                case Rdtiff.tagEInspectionType.E_IT_ON_SITE:
                    return InspectionType.OnSite;

                case Rdtiff.tagEInspectionType.E_IT_STATIONARY:
                    return InspectionType.Stationary;

                default:
                    throw new ConversionException(LegacyConversionErrorCode.InvalidInspectionType, "Invalid inspection type.");
            }
        }

        /// <summary>
        /// The result depends on isTOFD as well as the mode. ON yields Twin whatever isTOFD is, and
        /// OFF yields Tofd only when isTOFD is true.
        /// </summary>
        public static TransceiverMode ConvertTransceiverMode(Rdtiff.tagFblUTReceiver_enumMode rdtiffValue,
            [MarshalAs(UnmanagedType.U1)] bool isTOFD)
        {
            switch (rdtiffValue)
            {
                case Rdtiff.tagFblUTReceiver_enumMode.UT_RECEIVER_MODE_ON:
                    return TransceiverMode.Twin;
                case Rdtiff.tagFblUTReceiver_enumMode.UT_RECEIVER_MODE_OFF:
                    if (isTOFD)
                        return TransceiverMode.Tofd;
                    // Breaking out instead of returning makes OFF with isTOFD false share the
                    // InvalidTransceiverMode exception with unlisted modes.
                    break;
            }
            // Reached by every combination the switch did not return from; for example, (OFF,
            // false) ends here.
            throw new ConversionException(LegacyConversionErrorCode.InvalidTransceiverMode, "Invalid transceiver mode.");
        }
    }
}
