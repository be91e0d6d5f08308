/*
 * Turns reading descriptors into entries of a SingleContextCScanDataConfiguration, each keyed by a
 * CScanDataIdentifier built from a reading type's numeric value. A ReadingDescriptor is built
 * first, and its constructors fill an ordered list of GateConfig entries: a gate chosen from the
 * reading type plus an optional synchronization gate, or the one or two measures of a thickness
 * source. AddRange walks the descriptors and hands each new one to Add. Add switches on the type
 * to choose which configuration methods to call and which gate entries to pass. Some cases
 * register identifiers of other reading types besides, or instead of, the reading's own.
 */
using System;
using System.Collections.Generic;
using Minoza.BusinessCore.Pipeline;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Reading
{
    // ReSharper disable once InconsistentNaming
    internal static class ReadingConfigurationFactory
    {
        /// <summary>
        /// Null descriptors are skipped. So is a reading whose own type identifier is already in
        /// Configurations, which means the first descriptor of a type wins within one call. The
        /// check covers only the reading's own identifier, not the extra identifiers Add may
        /// register for it. An exception from Add stops the loop, and readings added before it stay
        /// in the configuration.
        /// </summary>
        internal static void AddRange(IEnumerable<ReadingDescriptor> readings, SingleContextCScanDataConfiguration configuration)
        {
            foreach (var reading in readings)
            {
                if (reading != null)
                {
                    if (configuration.Configurations.ContainsKey(new CScanDataIdentifier((uint)reading.Type))) continue;
                    Add(reading, configuration);
                }
            }
        }

        /// <summary>
        /// Unlike AddRange, this does not check whether the reading's identifier already exists.
        /// Gate-based cases read only entry 0 of GateConfigs, except thickness cases with two or
        /// more entries. Gate-based cases with an empty list throw ArgumentException, and types not
        /// listed throw ArgumentOutOfRangeException.
        /// </summary>
        internal static void Add(ReadingDescriptor reading, SingleContextCScanDataConfiguration configuration)
        {
            switch (reading.Type)
            {
                case ReadingType.GatePositionMilli:
                case ReadingType.GateAmplitude:
                case ReadingType.GateWaterDistance:
                case ReadingType.GateFirstEcho:
                case ReadingType.GateSecondEcho:
                case ReadingType.GateThirdEcho:
                case ReadingType.FusionGate:
                    // The count check guards the index 0 access below, which would otherwise fail
                    // on an empty list with a less descriptive exception.
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    // Amplitude readings use the first entry's gate id, narrowed to ushort, and
                    // its polarity; its event and peak type are not passed.
                    configuration.AddGateAmplitude(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, reading.GateConfigs[0].GateSignalPolarity);
                    break;
                // These peak-position readings register two entries from the same first gate. An
                // amplitude goes under the GateAmplitude identifier, and a position goes under the
                // reading's own type. For example, GatePeakPositionMax yields the GateAmplitude
                // and GatePeakPositionMax identifiers, so a later GateAmplitude descriptor in the
                // same AddRange call is skipped.
                case ReadingType.GatePeakPositionMax:
                case ReadingType.GatePeakPositionMin:
                case ReadingType.TransmitterReceiverWavePositionMax:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    configuration.AddGateAmplitude(new CScanDataIdentifier((uint)ReadingType.GateAmplitude), (ushort)reading.GateConfigs[0].GateId, reading.GateConfigs[0].GateSignalPolarity);
                    // The last two arguments are the minimum-thickness and in-zone flags that the
                    // thickness cases compute; here both are false.
                    configuration.AddGatePosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType], ModelEnumsConverter.Convert(reading.PositionCorrectionType), false, false);
                    break;
                // Same two-entry pattern as above, but the amplitude is stored under the
                // GateSecondEcho identifier rather than GateAmplitude.
                case ReadingType.GatePeakTransmitterReceiverPositionMax:
                case ReadingType.GatePeakTransmitterReceiverPositionMin:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    configuration.AddGateAmplitude(new CScanDataIdentifier((uint)ReadingType.GateSecondEcho), (ushort)reading.GateConfigs[0].GateId, reading.GateConfigs[0].GateSignalPolarity);
                    configuration.AddGatePosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType], ModelEnumsConverter.Convert(reading.PositionCorrectionType), false, false);
                    break;
                // Plain position readings register a single position entry from the first gate,
                // with both thickness flags false.
                case ReadingType.GathererGatePositionMilli:
                case ReadingType.GatePositionSample:
                case ReadingType.GatePositionSampleMilli:
                case ReadingType.GateFrontSurfacePosition:
                case ReadingType.GateInterfacePosition:
                case ReadingType.GateBackSurfacePosition:
                case ReadingType.GateTransmitterReceiverPositionMilli:
                case ReadingType.GateDefectReceiverPositionMilli:
                case ReadingType.GathererProbeGatePositionMilli:
                case ReadingType.ProbeGatePosition:
                case ReadingType.GateGateRFAmplitudeAcquisitionFrame:
                case ReadingType.AlarmGatePositionMilli:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    configuration.AddGatePosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType], ModelEnumsConverter.Convert(reading.PositionCorrectionType), false, false);
                    break;
                case ReadingType.GateWaterPosition:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    // Water position takes the event and the position correction but no thickness
                    // flags.
                    configuration.AddGateWaterPosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType], ModelEnumsConverter.Convert(reading.PositionCorrectionType));
                    break;
                case ReadingType.ProbeGateToGateDistanceMilli:
                case ReadingType.WedgeGateToDelayLineSurfaceDistanceMilli:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    // The distance entry takes the gate and event only; the reading's
                    // PositionCorrectionType is not passed.
                    configuration.AddDistanceBetweenProbeFrontFaceAndGatePosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType]);
                    break;
                // Thickness readings pick one of two configuration shapes depending on how many
                // gate entries the descriptor carries.
                case ReadingType.InstrumentThickness:
                case ReadingType.InstrumentMinimumThickness:
                case ReadingType.InstrumentTransmitterReceiverThickness:
                case ReadingType.InstrumentTransmitterReceiverMinimumThickness:
                case ReadingType.InstrumentMinimumThicknessInGateAZoneSweepDuringInspection:
                case ReadingType.InstrumentMinimumThicknessInGateZone6In:
                case ReadingType.InstrumentDelayLineThicknessD4123:
                case ReadingType.InstrumentDelayLineMinimumThicknessD4241:
                case ReadingType.InstrumentMinimumThicknessInGateZoneD5088:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    // With exactly one entry the reading becomes a position on that gate, carrying
                    // the min/in-zone flags. With two or more it becomes a thickness between two
                    // gates, and any entries after index 1 are ignored.
                    if (reading.GateConfigs.Count == 1)
                    {
                        configuration.AddGatePosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId,
                            ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType],
                            ModelEnumsConverter.Convert(reading.PositionCorrectionType), IsReadingTypeMinimumThickness(reading), IsReadingTypeMinimumThicknessInZone(reading));
                    }
                    else
                    {
                        // Entry 1 is passed before entry 0. For a descriptor built from a
                        // thickness source, Measure2's gate and event come first and Measure1's
                        // second. For InstrumentThickness built with FirstEchoSynchronized,
                        // GateConfigs is [GateOne, ThirdEchoGate], so ThirdEchoGate is passed
                        // first.
                        configuration.AddThickness(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[1].GateId,
                            ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[1].EventType],
                            (ushort)reading.GateConfigs[0].GateId,
                            ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType],
                            ModelEnumsConverter.Convert(reading.PositionCorrectionType),
                            IsReadingTypeMinimumThickness(reading),
                            IsReadingTypeMinimumThicknessInZone(reading));
                    }
                    break;
                // These three cases do not read GateConfigs, so a descriptor with an empty list is
                // accepted.
                case ReadingType.GateSaturation:
                    configuration.AddAmplitude(new CScanDataIdentifier((uint)reading.Type));
                    break;
                case ReadingType.GateMaximumAmplitude:
                    configuration.AddZoneAmplitude(new CScanDataIdentifier((uint)reading.Type));
                    break;
                case ReadingType.TransducerTemperatureMilliCelsius:
                    configuration.AddPosition(new CScanDataIdentifier((uint)reading.Type), ModelEnumsConverter.Convert(reading.PositionCorrectionType));
                    break;
                // Besides its own position entry, this reading ensures a
                // TransducerTemperatureMilliCelsius position exists, using the temperature
                // correction instead of the reading's own. An existing entry is kept. Because the
                // temperature entry is added here, a later TransducerTemperatureMilliCelsius
                // descriptor in the same AddRange call is skipped, and its correction type is not
                // applied.
                case ReadingType.GathererGatePositionReferenceClockInNs:
                    configuration.AddPosition(new CScanDataIdentifier((uint)reading.Type), ModelEnumsConverter.Convert(reading.PositionCorrectionType));
                    var readingIdentifier = new CScanDataIdentifier((uint)ReadingType.TransducerTemperatureMilliCelsius);
                    if (!configuration.Configurations.ContainsKey(readingIdentifier))
                    {
                        configuration.AddPosition(readingIdentifier, ModelEnumsConverter.Convert(UltrasoundPositionCorrectionType.TemperatureMilliCelsius));
                    }
                    break;
                // There is no count check here, so this case depends on the gate one entry that
                // the first ReadingDescriptor constructor adds for this type.
                case ReadingType.ProbeGateRFOnlyToGateDistanceWaveAmplitude:
                    configuration.AddGatePosition(new CScanDataIdentifier((uint)reading.Type), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType], ModelEnumsConverter.Convert(reading.PositionCorrectionType), false, false);
                    break;
                // The alarm amplitude is registered under the FusionGate and
                // AlarmGatePositionMilli identifiers, never under AlarmGateAmplitude. AddRange's
                // existence check for this type therefore never matches, and each such descriptor
                // reaches Add.
                case ReadingType.AlarmGateAmplitude:
                    if (reading.GateConfigs.Count < 1)
                    {
                        throw new ArgumentException("Gate Config missing");
                    }
                    configuration.AddGateAmplitude(new CScanDataIdentifier((uint)ReadingType.FusionGate), (ushort)reading.GateConfigs[0].GateId, reading.GateConfigs[0].GateSignalPolarity);
                    configuration.AddGatePosition(new CScanDataIdentifier((uint)ReadingType.AlarmGatePositionMilli), (ushort)reading.GateConfigs[0].GateId, ModelEnumsConverter.GateEventTypeConverter[reading.GateConfigs[0].EventType], ModelEnumsConverter.Convert(reading.PositionCorrectionType), false, false);
                    break;
                // These types are accepted but register nothing, which keeps them out of the
                // throwing default branch.
                case ReadingType.ProbeGateFirstEcho:
                case ReadingType.ProbeGateTransmitterReceiverFirstEcho:
                case ReadingType.GateAmplitudeInZone6In:
                case ReadingType.DelayLineGatesMaximumAmplitude:
                case ReadingType.GateAmplitudeInGateZoneD5088:
                    break;
                default:
                    // nameof(reading.Type) yields just "Type" as the parameter name in the
                    // exception.
                    throw new ArgumentOutOfRangeException(nameof(reading.Type), reading.Type, null);
            }
        }
        

        /// <summary>
        /// Every in-zone type also counts as minimum thickness.
        /// InstrumentMinimumThicknessInGateZone6In gives true for both checks,
        /// InstrumentMinimumThickness gives true and not in-zone, and InstrumentThickness gives
        /// false for both.
        /// </summary>
        private static bool IsReadingTypeMinimumThickness(ReadingDescriptor reading)
        {
            return IsReadingTypeMinimumThicknessInZone(reading)
                   || reading.Type == ReadingType.InstrumentMinimumThickness
                   || reading.Type == ReadingType.InstrumentTransmitterReceiverMinimumThickness
                   || reading.Type == ReadingType.InstrumentDelayLineMinimumThicknessD4241;
        }

        private static bool IsReadingTypeMinimumThicknessInZone(ReadingDescriptor reading)
        {
            return reading.Type == ReadingType.InstrumentMinimumThicknessInGateAZoneSweepDuringInspection
                   || reading.Type == ReadingType.InstrumentMinimumThicknessInGateZone6In
                   || reading.Type == ReadingType.InstrumentMinimumThicknessInGateZoneD5088;
        }
    }

    /// <summary>
    /// Add relies on the order of GateConfigs: index 0 is the primary gate, and index 1 is read
    /// only by the thickness cases. The field is readonly, but the list's contents can still be
    /// changed.
    /// </summary>
    internal class ReadingDescriptor
    {
        internal ReadingType Type { get; }
        internal readonly List<GateConfig> GateConfigs;
        internal UltrasoundPositionCorrectionType PositionCorrectionType { get; set; }

        /// <summary>
        /// The primary gate is chosen by type: gate one, gate two or the third-echo gate. Only the
        /// first two groups append a synchronization entry, so the third group ignores
        /// gateSynchronizationType. Types in none of the groups get an empty list.
        /// InstrumentMinimumThickness built this way therefore makes Add throw "Gate Config
        /// missing".
        /// </summary>
        internal ReadingDescriptor(ReadingType type,
            GateEventType eventType = GateEventType.FirstPeak,
            GatePeakType peakType = GatePeakType.MaximumPeak,
            UltrasoundPositionCorrectionType positionCorrection = UltrasoundPositionCorrectionType.PositionMilliMillimeter,
            GateSynchronizationType gateSynchronizationType = GateSynchronizationType.None)
        {
            Type = type;
            GateConfigs = new List<GateConfig>();
            PositionCorrectionType = positionCorrection;

            switch (type)
            {
                case ReadingType.GateFirstEcho:
                case ReadingType.ProbeGateFirstEcho:
                case ReadingType.GatePositionSample:
                case ReadingType.GateAmplitude:
                case ReadingType.GatePeakPositionMax:
                case ReadingType.GatePeakPositionMin:
                case ReadingType.GatePositionMilli:
                case ReadingType.GateWaterDistance:
                case ReadingType.ProbeGatePosition:
                case ReadingType.ProbeGateToGateDistanceMilli:
                case ReadingType.GateGateRFAmplitudeAcquisitionFrame:
                case ReadingType.InstrumentThickness:
                case ReadingType.AlarmGatePositionMilli:
                case ReadingType.AlarmGateAmplitude:
                case ReadingType.GathererGatePositionMilli:
                case ReadingType.GateFrontSurfacePosition:
                case ReadingType.FusionGate:
                case ReadingType.TransmitterReceiverWavePositionMax:
                case ReadingType.ProbeGateRFOnlyToGateDistanceWaveAmplitude:
                    GateConfigs.Add(new GateConfig(GateID.GateOne, eventType, peakType));
                    AddSynchronizationGateConfig(gateSynchronizationType);
                    break;
                case ReadingType.GateSecondEcho:
                case ReadingType.GateTransmitterReceiverPositionMilli:
                case ReadingType.GatePeakTransmitterReceiverPositionMax:
                case ReadingType.GatePeakTransmitterReceiverPositionMin:
                case ReadingType.ProbeGateTransmitterReceiverFirstEcho:
                case ReadingType.InstrumentTransmitterReceiverThickness:
                case ReadingType.GateBackSurfacePosition:
                case ReadingType.WedgeGateToDelayLineSurfaceDistanceMilli:
                case ReadingType.GatePositionSampleMilli:
                case ReadingType.GathererProbeGatePositionMilli:
                case ReadingType.GateDefectReceiverPositionMilli:
                    GateConfigs.Add(new GateConfig(GateID.GateTwo, eventType, peakType));
                    AddSynchronizationGateConfig(gateSynchronizationType);
                    break;
                case ReadingType.GateThirdEcho:
                case ReadingType.GateInterfacePosition:
                case ReadingType.GateWaterPosition:
                    GateConfigs.Add(new GateConfig(GateID.ThirdEchoGate, eventType, peakType));
                    break;
            }

        }

        /// <summary>
        /// This runs after the primary entry is added, so a synchronization entry always sits at
        /// index 1. None adds nothing, and an unlisted value throws. Outside the thickness cases,
        /// Add does not read this entry.
        /// </summary>
        private void AddSynchronizationGateConfig(GateSynchronizationType gateSynchronizationType)
        {
            switch (gateSynchronizationType)
            {
                case GateSynchronizationType.None:
                    break;
                case GateSynchronizationType.FirstEchoSynchronized:
                    GateConfigs.Add(new GateConfig(GateID.ThirdEchoGate, GateEventType.NoGate, GatePeakType.NoGatePeak));
                    break;
                case GateSynchronizationType.SecondEchoSynchronized:
                    GateConfigs.Add(new GateConfig(GateID.GateOne, GateEventType.FirstPeak, GatePeakType.NoGatePeak));
                    break;
                case GateSynchronizationType.ToAlarmGateSynchronized:
                    GateConfigs.Add(new GateConfig(GateID.GateOne, GateEventType.NoGate, GatePeakType.NoGatePeak));
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(gateSynchronizationType), gateSynchronizationType, null);
            }
        }

        /// <summary>
        /// A null source gives a single gate one, first-peak entry with the default MaximumPeak
        /// type. A source without Measure2 gives one entry, and otherwise Measure1 and Measure2
        /// fill indices 0 and 1. Measure1 is read without a null check. The default correction here
        /// is Milli, whereas the first constructor defaults to PositionMilliMillimeter.
        /// </summary>
        internal ReadingDescriptor(ReadingType readingType, IThicknessSource thicknessSource,
            UltrasoundPositionCorrectionType positionCorrection = UltrasoundPositionCorrectionType.Milli)
        {
            Type = readingType;
            GateConfigs = new List<GateConfig>();
            PositionCorrectionType = positionCorrection;
            if (thicknessSource == null)
            {
                GateConfigs.Add(new GateConfig(GateID.GateOne, GateEventType.FirstPeak));
                return;
            }
            if (thicknessSource.Measure2 == null)
            {
                GateConfigs.Add(new GateConfig(thicknessSource.Measure1.Gate, thicknessSource.Measure1.Event,
                    thicknessSource.Measure1.PeakType));
                return;
            }
            
            GateConfigs.Add(new GateConfig(thicknessSource.Measure1.Gate, thicknessSource.Measure1.Event, thicknessSource.Measure1.PeakType));
            GateConfigs.Add(new GateConfig(thicknessSource.Measure2.Gate, thicknessSource.Measure2.Event, thicknessSource.Measure2.PeakType));

        }

        /// <summary>
        /// Leaves GateConfigs empty, so such a descriptor works only with the Add cases that do not
        /// read gate entries. Gate-based cases throw.
        /// </summary>
        internal ReadingDescriptor(ReadingType type, UltrasoundPositionCorrectionType positionCorrection)
        {
            Type = type;
            GateConfigs = new List<GateConfig>();
            PositionCorrectionType = positionCorrection;
        }
    }

    /// <summary>
    /// GateConfig is a struct, so the list holds copies. Assigning a property through
    /// GateConfigs[i] does not compile, and changing an entry means replacing the whole element.
    /// </summary>
    internal struct GateConfig
    {
        public GateEventType EventType { get; set; }
        public GatePeakType PeakType { get; set; }
        /// <summary>
        /// GateId has no setter and is fixed when the entry is constructed; the other properties
        /// stay settable.
        /// </summary>
        public GateID GateId { get; }

        public GateSignalPolarity GateSignalPolarity { get; set; }

        /// <summary>
        /// None of the entries created in this file passes a polarity, so amplitude entries get
        /// PositivePolarity unless a caller replaces the element with a different value.
        /// </summary>
        internal GateConfig(GateID gateId, GateEventType eventType = GateEventType.FirstPeak, GatePeakType peakType = GatePeakType.MaximumPeak, GateSignalPolarity gateSignalPolarity = GateSignalPolarity.PositivePolarity)
        {
            GateId = gateId;
            EventType = eventType;
            PeakType = peakType;
            GateSignalPolarity = gateSignalPolarity;
        }
    }
}
