using System.Linq;
using BaseUtil.Net.MemoryZone;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Setup;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Rdtiff;

namespace LegacyFileAdapter
{
    /// <summary>
    /// The cycle part of <see cref="X3FileWriter"/>: the cycle a legacy data file is read into (one A-scan, the C-scans
    /// of gates A, B and I, an encoder per positioned axis) and its reading from the legacy file library.
    /// </summary>
    public partial class X3FileWriter
    {
        private static readonly tagEGate[] CycleGates = { tagEGate.GATE_A, tagEGate.GATE_B, tagEGate.GATE_I };

        private static short[] _samples;

        // The count of positioned axes the cycles are written on: none when the scan follows time (the cycles are
        // written one after the other), else one per encoder of the inspection axes.
        internal static int Technology2CycleCount(BusinessSetup setup)
        {
            var axes = setup.EncodingSetup.InspectionEncoderSetups;
            return axes.Any(axis => axis.EncoderIdentifier == EncoderIdentifier.TimeEncoderIdentifier) ? 0 : axes.Count;
        }

        // The A-scan of the legacy cycles: its samples over the amplitude range the input file was opened with.
        private static AscanDescriptor GetDataDescriptor(int cycleSize)
        {
            return new AscanDescriptor
            {
                ContextId = 0,
                SampleQuantity = (uint)cycleSize,
                SampleCapacity = (uint)cycleSize,
                RelativeStart = (float)LegacyFileReader.GetAscanStart(),
                RelativeEnd = (float)LegacyFileReader.GetAscanEnd(),
                AmplitudeValueMin = 0f,
                AmplitudeValueMax = (float)LegacyFileReader.GetAmplitudeRange(),
                AmplitudeSampleMin = 0,
                AmplitudeSampleMax = short.MaxValue,
                GateReference = ushort.MaxValue,
                GateEventType = GateEventType.Start
            };
        }

        // The descriptor of the cycle: the A-scan, and an encoder per positioned axis (named by InitializeCycle).
        private static void CopyDescriptor(AscanDescriptor source, IRawCycleDescriptor destination, int cycleSize, int cycleCount)
        {
            IMemoryZone<AscanDescriptor> ascan = new MemoryAllocator<AscanDescriptor>(1).Allocate(1, 1);
            ascan[0] = source;
            destination.AscanDescriptors.Add(ascan);

            var encoders = new MemoryAllocator<EncodersDescriptor>(cycleCount);
            for (int axis = 0; axis < cycleCount; axis++)
            {
                destination.EncodersDescriptor.Add(encoders.Allocate(1, 1));
            }
        }

        // The samples read from the legacy file, and the cycle's configuration.
        private static void InitializeCycleData(RawCycleDataImpl data, int cycleSize)
        {
            _samples = new short[cycleSize];
            data.ConcreteInformation = new CycleInfo { ConfigId = data.Descriptor.ConfigId };
        }

        // The C-scans of the A-scan, one per gate, over the A-scan's amplitude range.
        private static void InitializeGates(RawCycleDataImpl data)
        {
            AscanDescriptor ascan = data.Descriptor.AscanDescriptors.DiscreteMemoryZones[0][0];
            var cscans = new MemoryAllocator<CscanDescriptor>(CycleGates.Length);
            foreach (tagEGate gate in CycleGates)
            {
                IMemoryZone<CscanDescriptor> zone = cscans.Allocate(1, 1);
                zone[0] = new CscanDescriptor
                {
                    ContextId = ascan.ContextId,
                    GateId = LegacyConversionHelpers.ConvertGateIdentifier(gate).Value,
                    RelativeStart = ascan.RelativeStart,
                    RelativeEnd = ascan.RelativeEnd,
                    AmplitudeValueMin = ascan.AmplitudeValueMin,
                    AmplitudeValueMax = ascan.AmplitudeValueMax,
                    AmplitudeSampleMin = ascan.AmplitudeSampleMin,
                    AmplitudeSampleMax = ascan.AmplitudeSampleMax,
                    GateReference = ushort.MaxValue,
                    SynchroGateEventType = GateEventType.PEAK
                };
                data.Descriptor.CscanDescriptors.Add(zone);
            }
        }

        // Names the encoder of a positioned axis: 0 for the scan axis, 1 for the index axis.
        private static void InitializeCycle(RawCycleDataImpl data, int cycleIndex)
        {
            data.Descriptor.EncodersDescriptor.DiscreteMemoryZones[cycleIndex][0] = new EncodersDescriptor { EncoderId = (uint)cycleIndex };
        }

        // Reads the next cycle: its number and its position on each positioned axis.
        private static void ReadCycleHeader(RawCycleDataImpl data)
        {
            tagCycleHeader header = LegacyFileReader.ReadCycleHeader();
            data.ChangeCycleId((ulong)header.CycleNumber);
            int[] positions = { header.ScanPosition, header.IndexPosition };
            for (int axis = 0; axis < data.Encoders.DiscreteMemoryZones.Count; axis++)
            {
                data.Encoders.DiscreteMemoryZones[axis][0] = new EncoderValue { Position = positions[axis] };
            }

            foreach (IMemoryZone<CycleInfo> zone in data.ContextCycleInfo.DiscreteMemoryZones)
            {
                zone[0] = data.Information;
            }
        }

        // Reads the A-scan of the cycle.
        private static void ReadCycleData(RawCycleDataImpl data)
        {
            LegacyFileReader.ReadCycleData(_samples);
            IMemoryZone<short> ascan = data.AscanAmplitude16.DiscreteMemoryZones[0];
            for (int index = 0; index < _samples.Length; index++)
            {
                ascan[index] = _samples[index];
            }

            AscanDescriptor descriptor = data.Descriptor.AscanDescriptors.DiscreteMemoryZones[0][0];
            data.AscanData.DiscreteMemoryZones[0][0] = new RawAScan { AbsoluteStart = descriptor.RelativeStart, AbsoluteEnd = descriptor.RelativeEnd };
        }

        // Reads what each gate measured: the peak and its time, not a number when nothing crossed the gate.
        private static void ReadCycleGates(RawCycleDataImpl data)
        {
            for (int index = 0; index < CycleGates.Length; index++)
            {
                tagGateResult result = LegacyFileReader.ReadCycleGate(CycleGates[index]);
                float time = result.Detected ? (float)result.Time : float.NaN;
                data.CscanData.DiscreteMemoryZones[index][0] = new RawCScan
                {
                    Peak = result.Amplitude,
                    AbsolutePositionPeak = time,
                    AbsolutePositionCrossing = time
                };
            }
        }

        // The position of the cycle on a positioned axis, in cells from the start of the axis: axis 0 is the scan axis,
        // the first dimension of the patch (WriteData sizes it from the scan limits), axis 1 the index axis.
        private static int GetCyclePosition(RawCycleDataImpl data, int axis)
        {
            return data.Encoders.DiscreteMemoryZones[axis][0].Position;
        }
    }
}
