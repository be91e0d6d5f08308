/*
 * Builds default setup objects for a new group from its Technology: reading lists, C-scan sources,
 * encoder and speed positions, palette zoom entries and thickness limits. GetGroupSetup assembles
 * a GroupSetup by calling GetReadingSetup, GetCScanSources and GetGroupPositions. GetReadingSetup
 * can also be called on its own with an explicit inspection technique. The reading lists are
 * expression-bodied properties, so each access builds fresh lists that a caller can change without
 * affecting later defaults.
 */
using System.Collections.Generic;
using Minoza.Model.Setup;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Setup.Layout.Scan.Descriptors;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using static Minoza.Model.Setup.Enums.ReadingType;

namespace Minoza.Model.UltrasoundTechnology
{
    internal static class DefaultState
    {
        /// <summary>
        /// Fallback reading lists, two lists of five readings each, returned for any technology and
        /// technique pair that GetReadingLists does not single out.
        /// </summary>
        internal static List<List<ReadingType>> ConventionalPhasedArrayReadingLists => new List<List<ReadingType>>
        {
            new List<ReadingType>
            {
                BestDepthValue,
                BestVelocityValue,
                WedgeDelayValue,
                PaintDepthValue,
                MinAmplitudePosition
            },
            new List<ReadingType>
            {
                CorrectedAmplitude,
                MaxAmplitudeDepth,
                Depth,
                Amplitude,
                MaxAmplitude
            }
        };

        /// <summary>
        /// Used only for TotalFocusingMethod groups, whatever the inspection technique.
        /// </summary>
        private static List<List<ReadingType>> TfmReadingLists => new List<List<ReadingType>>
        {
            new List<ReadingType>
            {
                TfmMinDepth,
                TfmMaxDepth,
                MinFlankLength,
                MaxFlankLength,
                DistanceAmplitudeCorrectedSAFTAmplitude
            },
            new List<ReadingType>
            {
                MinDepth,
                SAFTAmplitudeDepthPosition,
                MaxAmplitudeDepth,
                DefectLength,
                MinDefectLength
            }
        };

        /// <summary>
        /// Used only for ConventionalUltrasonic with Tofd; both lists start with SPosition and
        /// MinDepth and differ in their last three readings.
        /// </summary>
        internal static List<List<ReadingType>> ConventionalTimeOfFlightDiffractionReadingLists
        {
            get
            {
                var list1 = new List<ReadingType> { SPosition, MinDepth, MaxDepth, LateralAmplitude, LateralWaveDepth };
                var list2 = new List<ReadingType> { SPosition, MinDepth, MaxHeight, DiffractionAmplitude, SAFTAmplitude };
                return new List<List<ReadingType>> { list1, list2 };
            }
        }

        internal static GroupSetup GetGroupSetup(Technology groupTechnology)
        {
            // Reading lists are always built for Pulseecho here, so this path never yields the
            // TOFD lists; a conventional group gets the phased-array lists instead.
            return new GroupSetup
            {
                UltrasoundCorrectionType = Minoza.Model.Setup.Enums.UltrasoundCorrectionType.Amplitude,
                UltrasoundUnitType = Minoza.Model.Setup.Enums.UltrasoundUnitType.Decibel,
                CurrentGateID = 1,

                ReadingSetup = GetReadingSetup(groupTechnology, InspectionTechnique.Pulseecho),
                ThicknessSettings = new ThicknessSettingsSetup
                {
                    MinimumThickness = 3.75,
                    MaximumThickness = 15.75,
                    ThicknessSource = new ThicknessSourceSetup
                    {
                        FirstGateId = GateID.GateA,
                        FirstEventType = GateEventType.EchoEcho,
                        FirstPeakType = GatePeakType.FirstPeak
                    }
                },
                CScanSources = GetCScanSources(groupTechnology),
                GroupPositions = GetGroupPositions(),
                FormationSetup = null,
                PaletteZoomSetups = new List<PaletteZoomSetup>
                {
                    new PaletteZoomSetup { Pan = 0.5, Zoom = 1, PaletteType = PaletteType.Bottom },
                    new PaletteZoomSetup { Pan = 0.5, Zoom = 1, PaletteType = PaletteType.Left },
                    new PaletteZoomSetup { Pan = 0.5, Zoom = 1, PaletteType = PaletteType.Mask },
                    new PaletteZoomSetup { Pan = 0.5, Zoom = 1, PaletteType = PaletteType.Right },
                    new PaletteZoomSetup { Pan = 0.5, Zoom = 1, PaletteType = PaletteType.Setup },
                    new PaletteZoomSetup { Pan = 0.5, Zoom = 1, PaletteType = PaletteType.Top }
                }
            };
        }

        /// <summary>
        /// ReadingListId starts at 0, and Readings comes from GetReadingLists for the given
        /// technology and technique.
        /// </summary>
        internal static ReadingSetup GetReadingSetup(Technology groupTechnology, InspectionTechnique inspectionTechnique)
        {
            return new ReadingSetup
            {
                ReadingListId = 0,
                Readings = GetReadingLists(groupTechnology, inspectionTechnique)
            };
        }

        private static List<List<ReadingType>> GetReadingLists(Technology groupTechnology, InspectionTechnique inspectionTechnique)
        {
            // The order of checks matters: the TOFD case needs both conventional technology and
            // the Tofd technique, TFM is matched on technology alone, and everything else falls
            // through. For example, ConventionalUltrasonic with Pulseecho reaches the phased-array
            // lists at the end.
            if (groupTechnology == Technology.ConventionalUltrasonic && inspectionTechnique == InspectionTechnique.Tofd)
                return ConventionalTimeOfFlightDiffractionReadingLists;
            if (groupTechnology == Technology.TotalFocusingMethod)
                return TfmReadingLists;

            return ConventionalPhasedArrayReadingLists;
        }

        private static List<CScanSourceSetup> GetCScanSources(Technology groupTechnology)
        {
            var cscanSources = new List<CScanSourceSetup>();

            // TFM groups get an empty list, so no C-scan source is configured for them.
            if (groupTechnology == Technology.TotalFocusingMethod)
                return cscanSources;

            // Other technologies get two sources: gate A amplitude, and a thickness source with no
            // gate.
            cscanSources.Add(new CScanSourceSetup { Gate = GateID.GateA, IsAmplitude = true, IsPosition = false, IsThickness = false });
            cscanSources.Add(new CScanSourceSetup { Gate = null, IsAmplitude = false, IsPosition = false, IsThickness = true });

            return cscanSources;
        }

        private static GroupPositionSetup GetGroupPositions()
        {
            var groupPositionSetup = new GroupPositionSetup();

            // Holds 17 entries: a Current position for each of the seven axes Encoder1–4 and
            // Speed1–3, an OffsetValue for the same seven, and an OffsetZero only for Encoder3,
            // Encoder4 and Speed3. All values stay 0 because no value is passed.
            var positions = new List<PositionSetup>
            {
                CreatePositionSetup(AxisType.Encoder1, PositionType.Current),
                CreatePositionSetup(AxisType.Encoder2, PositionType.Current),
                CreatePositionSetup(AxisType.Encoder3, PositionType.Current),
                CreatePositionSetup(AxisType.Encoder4, PositionType.Current),
                CreatePositionSetup(AxisType.Speed1, PositionType.Current),
                CreatePositionSetup(AxisType.Speed2, PositionType.Current),
                CreatePositionSetup(AxisType.Speed3, PositionType.Current),
                CreatePositionSetup(AxisType.Encoder1, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Encoder2, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Encoder3, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Encoder4, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Speed1, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Speed2, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Speed3, PositionType.OffsetValue),
                CreatePositionSetup(AxisType.Encoder3, PositionType.OffsetZero),
                CreatePositionSetup(AxisType.Encoder4, PositionType.OffsetZero),
                CreatePositionSetup(AxisType.Speed3, PositionType.OffsetZero)
            };


            groupPositionSetup.Positions = positions;

            return groupPositionSetup;
        }

        /// <summary>
        /// value defaults to 0, and GetGroupPositions never overrides it.
        /// </summary>
        private static PositionSetup CreatePositionSetup(AxisType axisType, PositionType positionType, double value = 0)
        {
            return new PositionSetup
            {
                ReferenceAxisType = axisType,
                Type = positionType,
                Value = value
            };
        }

        /// <summary>
        /// Uses the same limits and gate source as the ThicknessSettings built inline in
        /// GetGroupSetup, but as one static instance created once, not built per call.
        /// </summary>
        internal static readonly ThicknessSettingsSetup DefaultThicknessSettings = new ThicknessSettingsSetup
        {
            MinimumThickness = 3.75,
            MaximumThickness = 15.75,
            ThicknessSource = new ThicknessSourceSetup
            {
                FirstGateId = GateID.GateA,
                FirstEventType = GateEventType.EchoEcho,
                FirstPeakType = GatePeakType.FirstPeak
            }
        };
    }
}
