// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.DataLayerToolbox.RawCycleData;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// One acquired cycle: a RAW cycle laid out by 002's <see cref="RawCycleDataBuilder"/> from the group layouts, with an echo
    /// written in each gate of each A-scan and, in its C-scans, what each gate measures of it.
    /// </summary>
    public sealed class AcquiredCycle
    {
        private const double FullScreenHeight = 100.0;

        private readonly IRawCycleData _raw;
        private readonly Dictionary<uint, int> _firstAScanOfGroup = new Dictionary<uint, int>();
        private readonly Dictionary<uint, int> _firstTfmColumnOfGroup = new Dictionary<uint, int>();

        private AcquiredCycle(IRawCycleData raw, IReadOnlyDictionary<uint, GroupLayout> layouts, ulong cycleId)
        {
            _raw = raw;
            Layouts = layouts;
            CycleId = cycleId;

            int aScanIndex = 0;
            int tfmColumnIndex = 0;
            foreach (uint groupId in layouts.Keys.OrderBy(id => id))
            {
                _firstAScanOfGroup[groupId] = aScanIndex;
                _firstTfmColumnOfGroup[groupId] = tfmColumnIndex;
                aScanIndex += layouts[groupId].ContextCount;
                tfmColumnIndex += layouts[groupId].TfmColumnCount;
            }
        }

        /// <summary>Gets the identifier of the cycle.</summary>
        public ulong CycleId { get; }

        /// <summary>Gets the layouts of the groups, by group identifier.</summary>
        public IReadOnlyDictionary<uint, GroupLayout> Layouts { get; }

        /// <summary>Gets the RAW cycle, as a data file records it.</summary>
        public IRawCycleData Raw => _raw;

        /// <summary>Gets the number of encoders of the cycle.</summary>
        public int EncoderCount => _raw.Encoders.DiscreteMemoryZones.Count;

        /// <summary>
        /// Acquires a cycle from the group layouts.
        /// </summary>
        /// <param name="layouts">The layouts of the groups, by group identifier.</param>
        /// <param name="cycleId">The identifier of the cycle.</param>
        /// <returns>The cycle.</returns>
        public static AcquiredCycle Acquire(IReadOnlyDictionary<uint, GroupLayout> layouts, ulong cycleId)
        {
            if (layouts == null)
            {
                throw new ArgumentNullException(nameof(layouts));
            }

            RawCycleDataImpl raw = new RawCycleDataBuilder(ToGroups(layouts)).CreateRawCycle(cycleId);
            var cycle = new AcquiredCycle(raw, layouts, cycleId);
            cycle.WriteEchoes();
            cycle.WriteGateMeasures();
            return cycle;
        }

        /// <summary>
        /// Takes a cycle recorded in a data file again (a playback), read with the group layouts it was acquired with.
        /// </summary>
        /// <param name="raw">The RAW cycle read from the file.</param>
        /// <param name="layouts">The layouts of the groups, by group identifier.</param>
        /// <returns>The cycle.</returns>
        public static AcquiredCycle FromRecorded(IRawCycleData raw, IReadOnlyDictionary<uint, GroupLayout> layouts)
        {
            return new AcquiredCycle(raw ?? throw new ArgumentNullException(nameof(raw)), layouts, raw.Information.CycleId);
        }

        /// <summary>
        /// Gets the RAW cycle layout (002's groups) of the group layouts, in the order of the cycle.
        /// </summary>
        /// <param name="layouts">The layouts of the groups, by group identifier.</param>
        /// <returns>One group per layout.</returns>
        public static List<Group> ToGroups(IReadOnlyDictionary<uint, GroupLayout> layouts)
        {
            return layouts.OrderBy(pair => pair.Key).Select(pair => new Group
            {
                AscanCount = pair.Value.ContextCount,
                AscanPointCount = pair.Value.PointCount,
                CscanCountPerAscan = pair.Value.Gates.Count,
                TfmColumnCount = pair.Value.TfmColumnCount,
                TfmPointCountPerColumn = pair.Value.TfmPointCountPerColumn
            }).ToList();
        }

        /// <summary>
        /// Gets whether the cycle holds a group.
        /// </summary>
        /// <param name="groupId">The group.</param>
        /// <returns>True when the cycle holds the group.</returns>
        public bool HasGroup(uint groupId)
        {
            return Layouts.ContainsKey(groupId);
        }

        /// <summary>
        /// Gets the amplitudes of an A-scan.
        /// </summary>
        /// <param name="groupId">The group.</param>
        /// <param name="contextIndex">The context.</param>
        /// <returns>The amplitudes, in percent of the full screen height.</returns>
        public float[] GetAmplitudes(uint groupId, int contextIndex)
        {
            IMemoryZone<short> zone = _raw.AscanAmplitude16.DiscreteMemoryZones[_firstAScanOfGroup[groupId] + contextIndex];
            var amplitudes = new float[zone.Count];
            for (int index = 0; index < amplitudes.Length; index++)
            {
                amplitudes[index] = (float)(zone[index] * FullScreenHeight / short.MaxValue);
            }

            return amplitudes;
        }

        /// <summary>
        /// Gets the amplitudes of a total focusing method column.
        /// </summary>
        /// <param name="groupId">The group.</param>
        /// <param name="columnIndex">The column.</param>
        /// <returns>The amplitudes, as written in the RAW cycle.</returns>
        public float[] GetTfmColumn(uint groupId, int columnIndex)
        {
            IMemoryZone<float> zone = _raw.TfmAmplitudeNormalized.DiscreteMemoryZones[_firstTfmColumnOfGroup[groupId] + columnIndex];
            var amplitudes = new float[zone.Count];
            for (int index = 0; index < amplitudes.Length; index++)
            {
                amplitudes[index] = zone[index];
            }

            return amplitudes;
        }

        /// <summary>
        /// Gets the raw position of an encoder as the RAW cycle holds it.
        /// </summary>
        /// <param name="encoderIndex">The index of the encoder in the cycle.</param>
        /// <returns>The position, in encoder steps.</returns>
        public int GetRawEncoderPosition(int encoderIndex)
        {
            return _raw.Encoders.DiscreteMemoryZones[encoderIndex][0].Position;
        }

        private void WriteEchoes()
        {
            foreach (KeyValuePair<uint, GroupLayout> pair in Layouts)
            {
                GroupLayout layout = pair.Value;
                for (int contextIndex = 0; contextIndex < layout.ContextCount; contextIndex++)
                {
                    IMemoryZone<short> zone = _raw.AscanAmplitude16.DiscreteMemoryZones[_firstAScanOfGroup[pair.Key] + contextIndex];
                    for (int index = 0; index < zone.Count; index++)
                    {
                        double amplitude = Math.Min(FullScreenHeight, GetEchoAmplitude(layout, contextIndex, index));
                        zone[index] = (short)Math.Round(amplitude / FullScreenHeight * short.MaxValue);
                    }
                }
            }
        }

        // The C-scans of each A-scan, one per gate in the order of the layout: the gate named in the descriptor, the peak (in samples,
        // as the A-scan) and the times of the peak and of the threshold crossing (not a number when the echo stays under it).
        private void WriteGateMeasures()
        {
            int cscanIndex = 0;
            foreach (uint groupId in Layouts.Keys.OrderBy(id => id))
            {
                GroupLayout layout = Layouts[groupId];
                for (int contextIndex = 0; contextIndex < layout.ContextCount; contextIndex++)
                {
                    float[] amplitudes = GetAmplitudes(groupId, contextIndex);
                    foreach (GateLayout gate in layout.Gates)
                    {
                        IMemoryZone<CscanDescriptor> descriptor = _raw.Descriptor.CscanDescriptors.DiscreteMemoryZones[cscanIndex];
                        CscanDescriptor gateDescriptor = descriptor[0];
                        gateDescriptor.GateId = gate.Id;
                        descriptor[0] = gateDescriptor;

                        GateMeasure measure = GateMeasure.Read(amplitudes, layout, gate);
                        float crossing = float.NaN;
                        for (int index = 0; index < amplitudes.Length && measure.IsDetected; index++)
                        {
                            double time = layout.AScanStart + index * layout.GetSamplePeriod();
                            if (time >= gate.Start && amplitudes[index] >= gate.Threshold)
                            {
                                crossing = (float)time;
                                break;
                            }
                        }

                        _raw.CscanData.DiscreteMemoryZones[cscanIndex][0] = new RawCScan
                        {
                            Peak = (int)Math.Round(measure.Peak / FullScreenHeight * short.MaxValue),
                            AbsolutePositionPeak = (float)(2.0 * measure.HalfPath / layout.Velocity),
                            AbsolutePositionCrossing = crossing
                        };
                        cscanIndex++;
                    }
                }
            }
        }

        // One echo per gate: its time moves across the gate and its height peaks at the middle context; it breathes a little from cycle to cycle.
        // The echoes of the context instead when they are known (what the probe sits on).
        private double GetEchoAmplitude(GroupLayout layout, int contextIndex, int sampleIndex)
        {
            double time = layout.AScanStart + sampleIndex * layout.GetSamplePeriod();
            if (contextIndex < layout.ContextEchoes.Count)
            {
                double echoWidth = Math.Max(2.0 * layout.GetSamplePeriod(), 5e-8);
                return layout.ContextEchoes[contextIndex].Sum(echo => echo.Amplitude * Math.Exp(-0.5 * Math.Pow((time - echo.Time) / echoWidth, 2)));
            }

            double contextRatio = (contextIndex + 0.5) / layout.ContextCount;
            double height = 80.0 * (1.0 - 0.5 * Math.Abs(2.0 * contextRatio - 1.0)) * (0.9 + 0.1 * Math.Cos(CycleId * 0.1));
            double amplitude = 0.0;
            for (int gateIndex = 0; gateIndex < layout.Gates.Count; gateIndex++)
            {
                GateLayout gate = layout.Gates[gateIndex];
                double echoTime = gate.Start + gate.Range * (0.35 + 0.3 * contextRatio);
                double width = Math.Max(2.0 * layout.GetSamplePeriod(), gate.Range * 0.05);
                double distance = (time - echoTime) / width;
                amplitude += height / (gateIndex + 1) * Math.Exp(-0.5 * distance * distance);
            }

            return amplitude;
        }
    }
}
