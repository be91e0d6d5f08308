/*
 * Builds the display name of a reading by asking the reading source, adding gate information only
 * for gate-thickness reading types. Thickness types get a thickness source made from the
 * descriptor's one or two gate configs, and every other type passes null.
 */
using System;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Reading
{
    internal static class ReadingCaptionUtils
    {
        public static String GetReadingCaption(ReadingType readingType, IReadingSource readingSource, ReadingDescriptor readingDescriptor)
        {
            switch (readingType)
            {
                case ReadingType.GateAThickness:
                case ReadingType.GateBThickness:
                case ReadingType.Gate0Thickness:
                case ReadingType.Gate1Thickness:
                case ReadingType.Gate2Thickness:
                case ReadingType.Gate3Thickness:
                case ReadingType.Gate4Thickness:
                case ReadingType.Gate5Thickness:
                case ReadingType.Gate6Thickness:
                case ReadingType.Gate7Thickness:
                case ReadingType.Gate8Thickness:
                case ReadingType.Gate9Thickness:
                case ReadingType.Gate10Thickness:
                case ReadingType.Gate11Thickness:
                case ReadingType.Gate12Thickness:
                case ReadingType.Gate13Thickness:
                case ReadingType.Gate14Thickness:
                case ReadingType.Gate15Thickness:
                case ReadingType.Gate16Thickness:
                case ReadingType.Gate17Thickness:
                case ReadingType.Gate18Thickness:
                case ReadingType.Gate19Thickness:
                    // The thickness source passed here can itself be null when the descriptor has
                    // no gate config or more than two.
                    return readingSource.GetReadingName(readingType, GetGateInfo(readingDescriptor));
                default:
                    return readingSource.GetReadingName(readingType, null);
            }
        }

        /// <summary>
        /// Extension method: one gate config gives a source whose second measure is null, two give
        /// a pair in config order, and any other count, including zero, returns null.
        /// </summary>
        internal static Minoza.Model.UltrasoundTechnology.Gate.IThicknessSource GetGateInfo(
            this ReadingDescriptor descriptor)
        {
            switch (descriptor.GateConfigs.Count)
            {
                case 1:
                    return new ThicknessSource(GetGateInfo(descriptor.GateConfigs[0]), null);
                case 2:
                    return new ThicknessSource(
                        GetGateInfo(descriptor.GateConfigs[0]),
                        GetGateInfo(descriptor.GateConfigs[1]));

                default:
                    return null;
            }
        }

        /// <summary>
        /// Copies gate id, event type and peak type of one config into a thickness measure; this
        /// overload shares its name with the extension above and is chosen by argument type.
        /// </summary>
        private static IThicknessMeasure GetGateInfo(GateConfig gateConfig)
        {
            return new Minoza.Model.UltrasoundTechnology.Gate.ThicknessMeasure(gateConfig.GateId, gateConfig.EventType,
                                                                                gateConfig.PeakType);
        }
    }
}
