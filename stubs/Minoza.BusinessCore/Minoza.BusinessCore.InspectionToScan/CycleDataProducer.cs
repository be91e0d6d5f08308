// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.InspectionToScan.Converter.Envelope;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.DataComponent;
using UltrasoundFoundation.Data;
using PipelineDataConfiguration = Minoza.BusinessCore.Pipeline.DataConfiguration.DataConfiguration;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// Turns acquired cycles into the data the configurations of a data configuration ask for, and keeps what spans cycles
    /// (tracked contexts, envelopes, minimum thicknesses, scrolling buffers).
    /// </summary>
    public sealed class CycleDataProducer
    {
        private const double MillimetersPerMeter = 1000.0;
        private readonly IReadOnlyAxis _amplitudeAxis = new DiscreteAxis(UnitType.Percent, 0.0, 100.0, 1.0);
        private readonly Action<uint> _trackedContextChanged;
        private readonly Dictionary<SourceContextConfiguration, int> _trackedContexts = new Dictionary<SourceContextConfiguration, int>();
        private readonly Dictionary<object, EnvelopeAccumulator> _aScanEnvelopes = new Dictionary<object, EnvelopeAccumulator>();
        private readonly Dictionary<object, EnvelopeAccumulator> _contextEnvelopes = new Dictionary<object, EnvelopeAccumulator>();
        private readonly Dictionary<SingleContextCScanDataConfiguration, MinimumRecord> _minimums =
            new Dictionary<SingleContextCScanDataConfiguration, MinimumRecord>();
        private readonly Dictionary<object, CScanDataBuffer> _buffers = new Dictionary<object, CScanDataBuffer>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CycleDataProducer"/> class.
        /// </summary>
        /// <param name="trackedContextChanged">Is told when a tracking source follows another context.</param>
        public CycleDataProducer(Action<uint> trackedContextChanged)
        {
            _trackedContextChanged = trackedContextChanged;
        }

        /// <summary>
        /// Produces the data of a data configuration for a cycle.
        /// </summary>
        /// <param name="configuration">The data configuration.</param>
        /// <param name="cycle">The acquired cycle.</param>
        /// <param name="configurationNumber">The number of the acquisition configuration.</param>
        /// <param name="encoding">The encoding of the inspection, if any.</param>
        /// <returns>The data of the cycle.</returns>
        public CycleData Produce(PipelineDataConfiguration configuration, AcquiredCycle cycle, ulong configurationNumber, IEncoding encoding)
        {
            var timeStamps = new TimeStamps();
            timeStamps.Add("Published", DateTime.Now);
            var data = new CycleData(configurationNumber, cycle.CycleId, timeStamps);

            foreach (SingleContextAScanConfiguration aScan in configuration.SingleContextAScans)
            {
                AddAScanSamples(data, aScan, cycle);
            }

            foreach (SingleContextCScanDataConfiguration cScan in configuration.SingleContextCScanDatas)
            {
                AddCScans(data, cScan, cycle);
            }

            foreach (AScanFormationConfiguration formation in configuration.AScanFormations)
            {
                AddFormation(data, formation, cycle);
            }

            foreach (MultiContextCScanEnvelopeConfiguration envelope in configuration.MultiContextEnvelopeCScanDatas)
            {
                AddEnvelope(data, envelope, cycle);
            }

            foreach (TotalFocusingMethodEndScanDataConfiguration endScan in configuration.TotalFocusingMethodEndScanDatas)
            {
                AddEndScan(data, endScan, cycle);
            }

            data.GateSynchronization = CreateGateSynchronization(configuration.GateWindows, cycle);
            AddEncoderReadings(data, configuration.EncoderConfiguration, cycle, encoding);
            return data;
        }

        /// <summary>
        /// Appends the columns of a cycle to the buffers of a data configuration.
        /// </summary>
        /// <param name="configuration">The data configuration.</param>
        /// <param name="cycle">The acquired cycle.</param>
        /// <param name="cycleData">The data produced for the cycle.</param>
        /// <returns>The buffers.</returns>
        public BufferContainer ProduceBuffers(PipelineDataConfiguration configuration, AcquiredCycle cycle, IUltrasoundData cycleData)
        {
            var container = new BufferContainer();
            foreach (TotalFocusingMethodSideScanDataConfiguration side in configuration.TotalFocusingMethodSideScanDatas)
            {
                CScanDataBuffer buffer = AppendTfmColumn(side, side.SourceContextGroups, side.BufferSize, cycle, cycleData, true);
                if (buffer != null)
                {
                    container.SideScanBuffers[side.GroupDataID] = buffer;
                }
            }

            foreach (TotalFocusingMethodTopScanDataConfiguration top in configuration.TotalFocusingMethodTopScanDatas)
            {
                CScanDataBuffer buffer = AppendTfmColumn(top, top.SourceContextGroups, top.BufferSize, cycle, cycleData, false);
                if (buffer != null)
                {
                    container.TopScanBuffers[top.GroupDataID] = buffer;
                }
            }

            return container;
        }

        /// <summary>
        /// Writes the line of a cycle of the C-scans and B-scans that a data configuration sends straight to the display's GPU into the
        /// GPU buffer of their destination: the C-scans of each context, one per gate as in the raw cycle (the peak amplitude in the
        /// gate, 255 for full screen height), the A-scan samples of the B-scan's context.
        /// </summary>
        /// <param name="configuration">The data configuration.</param>
        /// <param name="cycle">The acquired cycle.</param>
        /// <param name="bufferOf">Gives the buffer to fill for a destination; null when the destination holds them all.</param>
        public void ProduceGpuData(PipelineDataConfiguration configuration, AcquiredCycle cycle, Func<IGpuDestination, IGpuBufferData> bufferOf)
        {
            List<uint> groupIds = cycle.Layouts.Keys.OrderBy(id => id).ToList();
            foreach (MultiContextCScanDataConfiguration cScan in configuration.MultiContextCScanDatas)
            {
                uint groupId = cScan.SourceContextGroupsIds.FirstOrDefault(cycle.HasGroup);
                IGpuBufferData buffer = cScan.UseDirectToGpu && cScan.Gpu != null && cycle.HasGroup(groupId) ? bufferOf(cScan.Gpu) : null;
                if (buffer == null)
                {
                    continue;
                }

                GroupLayout layout = cycle.Layouts[groupId];
                CscanBuffer target = buffer.CscanBuffer[groupIds.IndexOf(groupId)];
                int offset = target.Height * layout.Gates.Count * layout.ContextCount;
                if (offset + layout.Gates.Count * layout.ContextCount > target.Amplitudes.Length)
                {
                    continue;
                }

                for (int context = 0; context < layout.ContextCount; context++)
                {
                    float[] amplitudes = cycle.GetAmplitudes(groupId, context);
                    for (int gate = 0; gate < layout.Gates.Count; gate++)
                    {
                        GateMeasure measure = GateMeasure.Read(amplitudes, layout, layout.Gates[gate]);
                        target.Amplitudes[offset + context * layout.Gates.Count + gate] = (byte)Math.Round(2.55 * Math.Max(0f, Math.Min(100f, measure.Peak)));
                    }
                }

                target.Height++;
            }

            foreach (BScanConfiguration bScan in configuration.BScans)
            {
                IGpuBufferData buffer = bScan.Gpu != null && cycle.HasGroup(bScan.ContextGroupId) ? bufferOf(bScan.Gpu) : null;
                if (buffer == null)
                {
                    continue;
                }

                GroupLayout layout = cycle.Layouts[bScan.ContextGroupId];
                AscanBuffer target = buffer.BscanBuffer[groupIds.IndexOf(bScan.ContextGroupId)];
                float[] amplitudes = cycle.GetAmplitudes(bScan.ContextGroupId, Math.Min(bScan.Context.ContextId, Math.Max(0, layout.ContextCount - 1)));
                int offset = target.Height * layout.PointCount;
                if (offset + amplitudes.Length > target.Amplitudes.Length)
                {
                    continue;
                }

                for (int index = 0; index < amplitudes.Length; index++)
                {
                    target.Amplitudes[offset + index] = (short)Math.Round(amplitudes[index] / 100.0 * short.MaxValue);
                }

                target.Height++;
            }
        }

        /// <summary>
        /// Forgets what spans cycles: the acquired data was cleared.
        /// </summary>
        public void Clear()
        {
            _aScanEnvelopes.Clear();
            _contextEnvelopes.Clear();
            _minimums.Clear();
            _buffers.Clear();
        }

        private void AddAScanSamples(CycleData data, SingleContextAScanConfiguration configuration, AcquiredCycle cycle)
        {
            uint groupId = configuration.Source.ContextGroupIndex;
            if (!cycle.HasGroup(groupId) || cycle.Layouts[groupId].ContextCount == 0)
            {
                return;
            }

            GroupLayout layout = cycle.Layouts[groupId];
            int contextIndex = ResolveContext(configuration.Source, cycle);
            float[] amplitudes = cycle.GetAmplitudes(groupId, contextIndex);
            var samples = new AScanSamples
            {
                GroupDataID = configuration.GroupDataID,
                SignalPoints = new AScanData(amplitudes, layout, contextIndex, configuration.PositionCorrectionLevel)
            };

            if (configuration.IsEnvelopeEnabled)
            {
                EnvelopeAccumulator envelope = GetOrCreate(_aScanEnvelopes, configuration);
                envelope.Add(amplitudes, configuration.ClearCount);
                samples.LowerEnvelopePoints = new AScanData(envelope.Lower, layout, contextIndex, configuration.PositionCorrectionLevel);
                samples.UpperEnvelopePoints = new AScanData(envelope.Upper, layout, contextIndex, configuration.PositionCorrectionLevel);
            }

            data.AScanSampleList.Add(samples);
        }

        private void AddCScans(CycleData data, SingleContextCScanDataConfiguration configuration, AcquiredCycle cycle)
        {
            uint groupId = configuration.Source.ContextGroupIndex;
            if (!cycle.HasGroup(groupId) || cycle.Layouts[groupId].ContextCount == 0)
            {
                return;
            }

            GroupLayout layout = cycle.Layouts[groupId];
            int contextIndex = ResolveContext(configuration.Source, cycle);
            float[] amplitudes = cycle.GetAmplitudes(groupId, contextIndex);
            MinimumRecord minimum = GetOrCreate(_minimums, configuration);
            if (minimum.ClearCount != configuration.MinimumThicknessClearCount)
            {
                minimum.ClearCount = configuration.MinimumThicknessClearCount;
                minimum.Values.Clear();
            }

            var collection = new CScanDataCollection(configuration.GroupDataID, data.ConfigurationNumber, data.CycleID, data.PublishedTimeStamps);
            foreach (KeyValuePair<CScanDataIdentifier, CScanDataConfiguration> pair in configuration.Configurations)
            {
                CScanDatum datum = Measure(pair.Value, amplitudes, layout, configuration.CursorsZone, data);
                if (pair.Value.IsMinimumThickness && datum.IsDetected)
                {
                    if (minimum.Values.TryGetValue(pair.Key, out CScanDatum kept) && kept.Value <= datum.Value)
                    {
                        datum = kept;
                    }

                    minimum.Values[pair.Key] = datum;
                }

                collection.Add(pair.Key, datum);
            }

            data.CScanList.Add(collection);
        }

        private void AddFormation(CycleData data, AScanFormationConfiguration configuration, AcquiredCycle cycle)
        {
            uint groupId = configuration.SourceContextGroups.FirstOrDefault(cycle.HasGroup);
            if (!cycle.HasGroup(groupId))
            {
                return;
            }

            GroupLayout layout = cycle.Layouts[groupId];
            var aScans = new Dictionary<uint, IAScan>();
            for (int contextIndex = 0; contextIndex < layout.ContextCount; contextIndex++)
            {
                aScans[(uint)contextIndex] = new AScanData(cycle.GetAmplitudes(groupId, contextIndex), layout, contextIndex,
                    configuration.PositionCorrectionLevel);
            }

            if (aScans.Count > 0)
            {
                data.AScanFormationList.Add(new AScanFormationData((int)configuration.GroupDataID, aScans));
            }
        }

        private void AddEnvelope(CycleData data, MultiContextCScanEnvelopeConfiguration configuration, AcquiredCycle cycle)
        {
            uint groupId = configuration.SourceContextGroups.FirstOrDefault(cycle.HasGroup);
            if (!cycle.HasGroup(groupId))
            {
                return;
            }

            GroupLayout layout = cycle.Layouts[groupId];
            GateLayout gate = layout.FindGate(configuration.GateId);
            List<int> contexts = configuration.ContextIds.Count == 0
                ? Enumerable.Range(0, layout.ContextCount).ToList()
                : configuration.ContextIds.Where(id => id < layout.ContextCount).Select(id => (int)id).ToList();

            if (contexts.Count == 0)
            {
                return;
            }

            var values = new float[contexts.Count];
            var detected = new bool[contexts.Count];
            for (int index = 0; index < contexts.Count; index++)
            {
                GateMeasure measure = GateMeasure.Read(cycle.GetAmplitudes(groupId, contexts[index]), layout, gate);
                detected[index] = measure.IsDetected;
                values[index] = configuration.Kind == CScanDataKind.GateAmplitude
                    ? measure.Peak
                    : (float)(configuration.IsHalfPath ? measure.HalfPath : measure.HalfPath * Math.Cos(layout.GetRefractedAngle(contexts[index])));
            }

            float[] envelopeValues = values;
            if (configuration.Kind == CScanDataKind.GateAmplitude)
            {
                EnvelopeAccumulator envelope = GetOrCreate(_contextEnvelopes, configuration);
                envelope.Add(values, configuration.ClearCount);
                envelopeValues = envelope.Upper;
            }

            var corrected = new CScanDataCollection(configuration.GroupDataID, data.ConfigurationNumber, data.CycleID, data.PublishedTimeStamps);
            var uncorrected = new CScanDataCollection(configuration.GroupDataID, data.ConfigurationNumber, data.CycleID, data.PublishedTimeStamps);
            var source = new CScanDataCollection(configuration.GroupDataID, data.ConfigurationNumber, data.CycleID, data.PublishedTimeStamps);
            IReadOnlyAxis axis = configuration.Kind == CScanDataKind.GateAmplitude ? _amplitudeAxis : layout.CreateHalfPathDistanceAxis();
            for (int index = 0; index < contexts.Count; index++)
            {
                bool isAmplitude = configuration.Kind == CScanDataKind.GateAmplitude;
                CScanDataStatus status = CreateStatus(gate != null, detected[index], values[index], isAmplitude);
                CScanDataStatus envelopeStatus = CreateStatus(gate != null, isAmplitude || detected[index], envelopeValues[index], isAmplitude);
                var identifier = new CScanDataIdentifier((uint)contexts[index]);
                corrected.Add(identifier, new CScanDatum(data, envelopeValues[index], envelopeStatus, axis));
                uncorrected.Add(identifier, new CScanDatum(data, envelopeValues[index], envelopeStatus, axis));
                source.Add(identifier, new CScanDatum(data, values[index], status, axis));
            }

            data.EnvelopeList.Add(new MultiContextCScanEnvelopeData(corrected, uncorrected, source));
        }

        private void AddEndScan(CycleData data, TotalFocusingMethodEndScanDataConfiguration configuration, AcquiredCycle cycle)
        {
            uint groupId = configuration.SourceContextGroups.FirstOrDefault(cycle.HasGroup);
            if (!cycle.HasGroup(groupId) || cycle.Layouts[groupId].TfmColumnCount == 0)
            {
                return;
            }

            GroupLayout layout = cycle.Layouts[groupId];
            DiscreteAxis depthAxis = CreateTfmDepthAxis(layout);
            var columns = new Dictionary<uint, IVolumetricPolylineData>();
            for (int column = 0; column < layout.TfmColumnCount; column++)
            {
                columns[(uint)column] = new VolumetricPolylineData(cycle.GetTfmColumn(groupId, column), (float)(column * layout.IndexStep), depthAxis);
            }

            var indexAxis = new DiscreteAxis(UnitType.Meter, 0.0, (layout.TfmColumnCount - 1) * layout.IndexStep, layout.IndexStep);
            data.TotalFocusingMethodEndScanList.Add(new VolumetricPolylineDataCollection(configuration.GroupDataID, columns, indexAxis, depthAxis, data));
        }

        private CScanDataBuffer AppendTfmColumn(object configuration, IReadOnlyList<uint> groups, int bufferSize, AcquiredCycle cycle,
            IUltrasoundData cycleData, bool isSideView)
        {
            uint groupId = groups.FirstOrDefault(cycle.HasGroup);
            if (!cycle.HasGroup(groupId) || cycle.Layouts[groupId].TfmColumnCount == 0)
            {
                return null;
            }

            GroupLayout layout = cycle.Layouts[groupId];
            List<float[]> columns = Enumerable.Range(0, layout.TfmColumnCount).Select(column => cycle.GetTfmColumn(groupId, column)).ToList();
            DiscreteAxis yAxis;
            float[] values;
            if (isSideView)
            {
                yAxis = CreateTfmDepthAxis(layout);
                values = Enumerable.Range(0, layout.TfmPointCountPerColumn).Select(point => columns.Max(column => column[point])).ToArray();
            }
            else
            {
                yAxis = new DiscreteAxis(UnitType.Meter, 0.0, (layout.TfmColumnCount - 1) * layout.IndexStep, layout.IndexStep);
                values = columns.Select(column => column.Length == 0 ? 0f : column.Max()).ToArray();
            }

            if (!_buffers.TryGetValue(configuration, out CScanDataBuffer buffer))
            {
                buffer = new CScanDataBuffer(bufferSize, yAxis);
                _buffers[configuration] = buffer;
            }

            buffer.Append(values, cycleData, bufferSize, yAxis);
            return buffer;
        }

        private IGateSynchronization CreateGateSynchronization(IEnumerable<GateWindowConfiguration> configurations, AcquiredCycle cycle)
        {
            var windows = new List<IGateWindow>();
            GroupLayout firstLayout = null;
            foreach (GateWindowConfiguration configuration in configurations)
            {
                uint groupId = configuration.Source.ContextGroupIndex;
                if (!cycle.HasGroup(groupId))
                {
                    continue;
                }

                GroupLayout layout = cycle.Layouts[groupId];
                firstLayout = firstLayout ?? layout;
                foreach (GateLayout gate in layout.Gates)
                {
                    if (configuration.GateIds.Count == 0 || configuration.GateIds.Contains(gate.Id))
                    {
                        windows.Add(new GateWindowData(configuration.GroupDataID, gate, layout));
                    }
                }
            }

            firstLayout = firstLayout ?? cycle.Layouts.Values.FirstOrDefault();
            return firstLayout == null
                ? new GateSynchronizationData(windows, 0.0, 1.0)
                : new GateSynchronizationData(windows, firstLayout.AScanStart, firstLayout.AScanRange);
        }

        private static void AddEncoderReadings(CycleData data, EncoderConfiguration configuration, AcquiredCycle cycle, IEncoding encoding)
        {
            IEncoding source = configuration.Encoding ?? encoding;
            var identifiers = new List<EncoderIdentifier>(configuration.Identifiers);
            if (configuration.IncludesInspectionEncoders && source != null)
            {
                identifiers.AddRange(source.InspectionEncoders.Values.Select(choice => choice.Value).Where(id => !identifiers.Contains(id)));
            }

            for (int index = 0; index < identifiers.Count; index++)
            {
                EncoderIdentifier identifier = identifiers[index];
                int rawPosition;
                double position;
                if (source is EncodingSystem system)
                {
                    rawPosition = system.GetRawEncoderPosition(identifier);
                    position = system.GetEncoderPosition(identifier) / MillimetersPerMeter;
                }
                else
                {
                    rawPosition = cycle.EncoderCount == 0 ? 0 : cycle.GetRawEncoderPosition(index % cycle.EncoderCount);
                    position = rawPosition;
                }

                // An encoder calibration reads the counts; the inspection reads the positions in metres, as its data area, and whether
                // they lie in it.
                data.EncoderReadingDictionary[identifier] = configuration.IsCalibrationEncoder
                    ? new EncoderReading(identifier, UnitType.Counts, rawPosition, rawPosition, true)
                    : new EncoderReading(identifier, UnitType.Meter, position, rawPosition, IsInsideDataArea(configuration.DataArea, source, identifier, position));
            }
        }

        private static bool IsInsideDataArea(IDataArea dataArea, IEncoding encoding, EncoderIdentifier identifier, double position)
        {
            if (dataArea == null || encoding == null || !encoding.IsEncoderInCurrentInspection(identifier))
            {
                return true;
            }

            bool isIndex = encoding.GetAxisFromEncoderIdentifier(identifier) == EncoderAxis.Index;
            double start = isIndex ? dataArea.IndexStart.Value : dataArea.ScanStart.Value;
            double end = isIndex ? dataArea.IndexEnd.Value : dataArea.ScanEnd.Value;
            return position >= Math.Min(start, end) && position <= Math.Max(start, end);
        }

        private CScanDatum Measure(CScanDataConfiguration configuration, float[] amplitudes, GroupLayout layout, IndexDepthZoneParameters zone,
            IUltrasoundData cycle)
        {
            GateLayout gate = layout.FindGate(configuration.GateId);
            GateMeasure measure = GateMeasure.Read(amplitudes, layout, gate);
            IReadOnlyAxis distanceAxis = layout.CreateHalfPathDistanceAxis();
            CScanDatum datum;
            switch (configuration.Kind)
            {
                case CScanDataKind.GateAmplitude:
                    datum = new CScanDatum(cycle, measure.Peak, CreateStatus(gate != null, measure.IsDetected, measure.Peak, true), _amplitudeAxis);
                    break;

                case CScanDataKind.GatePosition when configuration.CorrectionType == UltrasoundPositionCorrectionType.Time:
                    // Uncorrected: the time of the echo, from the pulse.
                    datum = new CScanDatum(cycle, measure.IsDetected ? (float)(2.0 * measure.HalfPath / layout.Velocity) : 0f,
                        CreateStatus(gate != null, measure.IsDetected, measure.Peak, false),
                        new DiscreteAxis(UnitType.Second, layout.AScanStart, layout.AScanRange, Math.Max(layout.GetSamplePeriod(), double.Epsilon)));
                    break;

                case CScanDataKind.GatePosition:
                case CScanDataKind.GateWaterPosition:
                case CScanDataKind.ProbeFrontFaceToGateDistance:
                    datum = new CScanDatum(cycle, measure.IsDetected ? (float)measure.HalfPath : 0f,
                        CreateStatus(gate != null, measure.IsDetected, measure.Peak, false), distanceAxis);
                    break;

                case CScanDataKind.Thickness:
                    GateMeasure first = GateMeasure.Read(amplitudes, layout, layout.FindGate(configuration.FirstGateId));
                    bool isDetected = measure.IsDetected && first.IsDetected;
                    datum = new CScanDatum(cycle, isDetected ? (float)Math.Abs(measure.HalfPath - first.HalfPath) : 0f,
                        CreateStatus(gate != null && first.IsPresent, isDetected, measure.Peak, false), distanceAxis);
                    break;

                case CScanDataKind.Amplitude:
                    float peak = amplitudes.Length == 0 ? 0f : amplitudes.Max();
                    datum = new CScanDatum(cycle, peak, CreateStatus(amplitudes.Length > 0, amplitudes.Length > 0, peak, true), _amplitudeAxis);
                    break;

                case CScanDataKind.ZoneAmplitude:
                    float zonePeak = ReadZonePeak(amplitudes, layout, zone, out bool hasSamples);
                    datum = new CScanDatum(cycle, zonePeak, CreateStatus(hasSamples, hasSamples, zonePeak, true), _amplitudeAxis);
                    break;

                default:
                    datum = new CScanDatum(cycle, 0f, CreateStatus(false, false, 0f, false), distanceAxis);
                    break;
            }

            datum.CorrectionType = configuration.CorrectionType;
            if (gate != null)
            {
                datum.GateStart = (float)layout.ToHalfPath(gate.Start);
                datum.GateRange = (float)layout.ToHalfPath(gate.Range);
                datum.GateThreshold = (float)gate.Threshold;
            }

            return datum;
        }

        private static float ReadZonePeak(float[] amplitudes, GroupLayout layout, IndexDepthZoneParameters zone, out bool hasSamples)
        {
            hasSamples = false;
            float peak = 0f;
            double depthStart = zone == null ? double.MinValue : Math.Min(zone.DepthReference, zone.DepthMeasure);
            double depthEnd = zone == null ? double.MaxValue : Math.Max(zone.DepthReference, zone.DepthMeasure);
            for (int index = 0; index < amplitudes.Length; index++)
            {
                double depth = layout.ToHalfPath(layout.AScanStart + index * layout.GetSamplePeriod()) * Math.Cos(layout.RefractedAngle);
                if (depth >= depthStart && depth <= depthEnd)
                {
                    hasSamples = true;
                    peak = Math.Max(peak, amplitudes[index]);
                }
            }

            return peak;
        }

        private static CScanDataStatus CreateStatus(bool isPresent, bool isDetected, float amplitude, bool isAmplitude)
        {
            return new CScanDataStatus
            {
                IsMissed = !isPresent,
                IsDetected = isPresent && isDetected,
                IsSynchronized = true,
                IsSaturated = amplitude >= 100f,
                IsAmplitudeValid = isPresent && isAmplitude,
                IsPositionValid = isPresent && isDetected && !isAmplitude
            };
        }

        private int ResolveContext(SourceConfiguration source, AcquiredCycle cycle)
        {
            GroupLayout layout = cycle.Layouts[source.ContextGroupIndex];
            SourceContextConfiguration context = source.Context;
            int fixedContext = Math.Min(context.ContextId, Math.Max(0, layout.ContextCount - 1));
            if (context.Type == SourceContextConfiguration.SourceType.Normal)
            {
                return fixedContext;
            }

            if (!_trackedContexts.TryGetValue(context, out int tracked))
            {
                tracked = fixedContext;
            }

            if (context.Condition == SourceContextConfiguration.SourceCondition.CurrentContext)
            {
                return tracked;
            }

            int best = tracked;
            double bestScore = double.MinValue;
            for (int contextIndex = 0; contextIndex < layout.ContextCount; contextIndex++)
            {
                float[] amplitudes = cycle.GetAmplitudes(source.ContextGroupIndex, contextIndex);
                GateMeasure measure = GateMeasure.Read(amplitudes, layout, layout.FindGate(context.GateId));
                double score;
                switch (context.Type)
                {
                    case SourceContextConfiguration.SourceType.Amplitude:
                        score = measure.Peak;
                        break;

                    case SourceContextConfiguration.SourceType.Thickness:
                        GateMeasure first = GateMeasure.Read(amplitudes, layout, layout.FindGate(context.FirstGateId));
                        score = measure.IsDetected && first.IsDetected ? -Math.Abs(measure.HalfPath - first.HalfPath) : double.MinValue;
                        break;

                    default:
                        score = measure.IsDetected ? -measure.HalfPath : double.MinValue;
                        break;
                }

                if (score > bestScore)
                {
                    bestScore = score;
                    best = contextIndex;
                }
            }

            _trackedContexts[context] = best;
            if (best != tracked)
            {
                _trackedContextChanged?.Invoke((uint)best);
            }

            return best;
        }

        private static DiscreteAxis CreateTfmDepthAxis(GroupLayout layout)
        {
            var axis = new DiscreteAxis(UnitType.Meter);
            axis.ResizeStartRangeCount(layout.ToHalfPath(layout.AScanStart), layout.ToHalfPath(layout.AScanRange), Math.Max(1, layout.TfmPointCountPerColumn));
            return axis;
        }

        private static TValue GetOrCreate<TKey, TValue>(IDictionary<TKey, TValue> dictionary, TKey key)
            where TValue : new()
        {
            if (!dictionary.TryGetValue(key, out TValue value))
            {
                value = new TValue();
                dictionary[key] = value;
            }

            return value;
        }

        private sealed class MinimumRecord
        {
            public int ClearCount { get; set; } = -1;

            public Dictionary<CScanDataIdentifier, CScanDatum> Values { get; } = new Dictionary<CScanDataIdentifier, CScanDatum>();
        }
    }
}
