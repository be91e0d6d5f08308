/*
 * Holds one raw acquisition cycle as a set of memory-zone collections and sizes them from a
 * descriptor. The collections cover encoders, per-context cycle info, A-scan amplitudes and data,
 * C-scan data, points and values, and TFM columns and amplitudes. The descriptor constructor first
 * runs PreAllocateMemory, where each Allocate step resizes one allocator owned by DataAllocator
 * and then carves zones from it into the matching collection; only after that does it store a
 * cloned descriptor. Setting Descriptor copies its ConfigId into Information. RawCscanPerContext
 * lazily regroups the C-scan data zones three at a time into one adjacent zone per context, and
 * keeps that grouping until ConcreteCscanData is replaced.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RAWCycleData.File
{
    /// <summary>
    /// Public Concrete* fields hold the concrete collections that the allocation steps fill, and
    /// the interface properties below hand out those same objects typed as IMemoryZoneCollection or
    /// CycleInfo.
    /// </summary>
    public class RawCycleDataImpl : IRawCycleData
    {
        /// <summary>
        /// Owns the allocators whose zones are added to the Concrete* collections; each Allocate
        /// step resizes one of its allocators before carving zones from it.
        /// </summary>
        public DataMemoryAllocator DataAllocator;
        /// <summary>
        /// Cycle identity for this data: ChangeCycleId writes its CycleId and the Descriptor setter
        /// writes its ConfigId, so it must exist before Descriptor is first assigned.
        /// </summary>
        public Minoza.DataComponent.RawData.CycleInfo ConcreteInformation;
        public Minoza.DataComponent.RawData.CycleInfo ConcreteTfmCycleInfo;
        public Minoza.DataComponent.RawData.DigitalInput ConcreteDigitalInput;
        public MemoryZoneCollection<EncoderValue> ConcreteEncoders;
        public MemoryZoneCollection<Minoza.DataComponent.RawData.CycleInfo> ConcreteContextCycleInfo;
        public MemoryZoneCollection<Minoza.DataComponent.RawData.RawAScan> ConcreteAscanData16;
        public MemoryZoneCollection<short> ConcreteAscanAmplitude16;
        public MemoryZoneCollection<float> ConcreteAscanAmplitudeNormalized;
        public MemoryZoneCollection<CScanPoint> ConcreteCscanPoint;
        public MemoryZoneCollection<CScanValue> ConcreteCscanValue;
        public MemoryZoneCollection<float> ConcreteTfmAmplitudeNormalized;
        public MemoryZoneCollection<TFMColumn> ConcreteTFMColumnData;

        public Minoza.DataComponent.RawData.CycleInfo Information { get { return ConcreteInformation; } }
        private IRawCycleDescriptor _descriptor;
        /// <summary>
        /// Assigning a descriptor only syncs Information.ConfigId; it does not reallocate any
        /// collection, so the collections keep the sizes taken from the descriptor passed to
        /// PreAllocateMemory.
        /// </summary>
        public IRawCycleDescriptor Descriptor { get { return _descriptor; } set { _descriptor = value; AdjustConfigIdToDescriptorInfo(); } }
        public Minoza.DataComponent.RawData.DigitalInput DigitalInput { get { return ConcreteDigitalInput; } }

        public IMemoryZoneCollection<EncoderValue> Encoders { get { return ConcreteEncoders; } }
        public IMemoryZoneCollection<Minoza.DataComponent.RawData.CycleInfo> ContextCycleInfo { get { return ConcreteContextCycleInfo; } }
        public IMemoryZoneCollection<short> AscanAmplitude16 { get { return ConcreteAscanAmplitude16; } }
        public IMemoryZoneCollection<Minoza.DataComponent.RawData.RawAScan> AscanData { get { return ConcreteAscanData16; } }
        public IMemoryZoneCollection<float> AscanAmplitudeNormalized { get { return ConcreteAscanAmplitudeNormalized; } }
        /// <summary>
        /// Exposes the same collection as ConcreteCscanData; RawCscanPerContext regroups this
        /// collection by context.
        /// </summary>
        public IMemoryZoneCollection<RawCScan> CscanData => ConcreteCscanData;

        /// <summary>
        /// Explicit interface member that forwards to the public method, which returns the concrete
        /// collection type.
        /// </summary>
        IMemoryZoneCollection<RawCScan> IRawCycleData.RawCscanPerContext()
        {
            return RawCscanPerContext();
        }

        private MemoryZoneCollection<RawCScan> _rawCscanPerContext;
        /// <summary>
        /// Returns the C-scan data grouped as one adjacent zone per context, building the grouping
        /// on the first call and returning the cached one after that.
        /// </summary>
        public MemoryZoneCollection<RawCScan> RawCscanPerContext()
        {
            UpdateRawCscan();
            return _rawCscanPerContext;
        }

        public IMemoryZoneCollection<CScanPoint> CscanNormalized { get { return ConcreteCscanPoint; } }
        public IMemoryZoneCollection<CScanValue> CscanValue { get { return ConcreteCscanValue; } }

        public Minoza.DataComponent.RawData.CycleInfo TfmCycleInfo { get { return ConcreteTfmCycleInfo; } }

        public IMemoryZoneCollection<float> TfmAmplitudeNormalized { get { return ConcreteTfmAmplitudeNormalized; } }
        public IMemoryZoneCollection<TFMColumn> TFMColumnData { get { return ConcreteTFMColumnData; } }

        /// <summary>
        /// Backing store for ConcreteCscanData; _rawCscanPerContext is derived from it.
        /// </summary>
        private MemoryZoneCollection<RawCScan> _cscanData;
        public MemoryZoneCollection<RawCScan> ConcreteCscanData
        {
            get { return _cscanData; }
            // Replacing the C-scan collection drops the cached per-context grouping, so the next
            // RawCscanPerContext call rebuilds it from the new zones.
            set { _rawCscanPerContext = null; _cscanData = value; }
        }

        public RawCycleDataImpl()
        {
            // Created before Descriptor is assigned on the next line, because the Descriptor
            // setter writes ConfigId into this object.
            ConcreteInformation = new Minoza.DataComponent.RawData.CycleInfo();
            Descriptor = new RawCycleDescriptorImpl();
            ConcreteDigitalInput = new Minoza.DataComponent.RawData.DigitalInput();
            ConcreteEncoders = new MemoryZoneCollection<EncoderValue>();
            ConcreteContextCycleInfo = new MemoryZoneCollection<Minoza.DataComponent.RawData.CycleInfo>();
            ConcreteAscanAmplitude16 = new MemoryZoneCollection<short>();
            ConcreteAscanData16 = new MemoryZoneCollection<Minoza.DataComponent.RawData.RawAScan>();
            ConcreteAscanAmplitudeNormalized = new MemoryZoneCollection<float>();
            ConcreteCscanData = new MemoryZoneCollection<RawCScan>();
            ConcreteCscanPoint = new MemoryZoneCollection<CScanPoint>();
            ConcreteCscanValue = new MemoryZoneCollection<CScanValue>();
            ConcreteTfmCycleInfo = new Minoza.DataComponent.RawData.CycleInfo();
            ConcreteTfmAmplitudeNormalized = new MemoryZoneCollection<float>();
            ConcreteTFMColumnData = new MemoryZoneCollection<TFMColumn>();

            // A fresh allocator with no sizes yet; nothing is reserved until PreAllocateMemory
            // runs.
            DataAllocator = new DataMemoryAllocator();
        }

        public RawCycleDataImpl(RawCycleDescriptorImpl typicalDescriptor) : this()
        {
            // Memory is sized from the caller's descriptor first, while the stored Descriptor is a
            // new RawCycleDescriptorImpl whose descriptor zones are allocated and filled by its
            // Factory.
            PreAllocateMemory(typicalDescriptor);
            Descriptor = typicalDescriptor.Clone();
        }

        /// <summary>
        /// Runs every allocation step against one descriptor; no step clears its collection before
        /// adding zones to it.
        /// </summary>
        public void PreAllocateMemory(IRawCycleDescriptor typicalDescriptor)
        {
            AllocateEncoder(typicalDescriptor);
            AllocateContextCycleInfo(typicalDescriptor);
            AllocateAscanData16(typicalDescriptor);
            AllocateAscanAmplitude16(typicalDescriptor);
            AllocateAscanAmplitudeNormalized(typicalDescriptor);
            AllocateCscanData(typicalDescriptor);
            AllocateCscanValue(typicalDescriptor);
            AllocateCscanPoint(typicalDescriptor);
            AllocateTfmDataNormalized(typicalDescriptor);
            AllocateTfmAmplitudeNormalized(typicalDescriptor);
        }

        /// <summary>
        /// Only the CycleId of Information changes here; ConfigId stays tied to Descriptor.
        /// </summary>
        public void ChangeCycleId(ulong cycleId)
        {
            ConcreteInformation.CycleId = cycleId;
        }

        private void AdjustConfigIdToDescriptorInfo()
        {
            ConcreteInformation.ConfigId = Descriptor.ConfigId;
        }

        #region Allocation

        private void AllocateEncoder(IRawCycleDescriptor typicalDescriptor)
        {
            // One single-element zone per encoder: with a TotalCount of 4, the allocator is sized
            // to 4 and four zones of capacity 1 and count 1 are added.
            int encoderCount = typicalDescriptor.EncodersDescriptor.TotalCount;

            DataAllocator.EncoderAllocator.Resize(encoderCount);
            for (int encoderIndex = 0; encoderIndex < encoderCount; encoderIndex++)
            {
                var encoderZone = DataAllocator.EncoderAllocator.Allocate(1, 1);
                // 1 Encoder per descriptor is giving you 1 encoder per zone (this line)
                ConcreteEncoders.Add(encoderZone);
            }
        }

        private void AllocateContextCycleInfo(IRawCycleDescriptor typicalDescriptor)
        {
            // The context count is the number of A-scan descriptor elements, so each A-scan
            // descriptor gets its own CycleInfo zone.
            int contextCount = typicalDescriptor.AscanDescriptors.TotalCount;

            DataAllocator.ContextCycleInfoAllocator.Resize(contextCount);
            for (uint contextIndex = 0; contextIndex < contextCount; contextIndex++)
            {
                var infoZone = DataAllocator.ContextCycleInfoAllocator.Allocate(1, 1);
                // 1 CycleInfo is given per context
                ConcreteContextCycleInfo.Add(infoZone);
            }
        }

        private void AllocateAscanAmplitude16(IRawCycleDescriptor typicalDescriptor)
        {
            IMemoryZoneCollection<AscanDescriptor> ascanDescritorCollection = typicalDescriptor.AscanDescriptors;

            // Sizes the shared short allocator to the sum of every zone's SampleCapacity, so that
            // all A-scan amplitude zones fit in it.
            int totalCapacity = TotalPointCapacity(ascanDescritorCollection.DiscreteMemoryZones);

            DataAllocator.AscanAmplitudes16Allocator.Resize(totalCapacity);
            for (int zoneIndex = 0; zoneIndex < ascanDescritorCollection.DiscreteMemoryZones.Count; zoneIndex++)
            {
                // HACK : Get [0] in Ascan descriptor, to avoid issue
                // Here we put in real constraint to avoid dirty measurement (mostly used in diagnostic software)
                AscanDescriptor singleDescriptor = ascanDescritorCollection.DiscreteMemoryZones[zoneIndex][0];

                // Each zone is allocated with its SampleCapacity and its SampleQuantity as the
                // initial count. For example, capacities 1024 and 512 with quantities 800 and 512
                // reserve 1536 shorts and yield zones of 1024/800 and 512/512.
                var initialCount = (int)singleDescriptor.SampleQuantity;
                var sampleCapacity = (int)singleDescriptor.SampleCapacity;
                var realtimeAllocZone = DataAllocator.AscanAmplitudes16Allocator.Allocate(sampleCapacity, initialCount);
                ConcreteAscanAmplitude16.Add(realtimeAllocZone);
            }
        }

        /// <summary>
        /// Sums the SampleCapacity of the first descriptor in each discrete zone; capacities 1024
        /// and 512 give 1536, and an empty list gives 0.
        /// </summary>
        private static int TotalPointCapacity(IReadOnlyList<IMemoryZone<AscanDescriptor>> discreteZones)
        {
            var totalPoint = 0;
            for (int i = 0; i < discreteZones.Count; i++)
            {
                // HACK : Get [0] in Descriptor, to avoid issue. Value in each discrete memory zone should be the same
                // Here we put in real constraint to avoid dirty measurement (mostly used in diagnostic software)
                totalPoint += (int)discreteZones[i][0].SampleCapacity;
            }
            return totalPoint;
        }

        /// <summary>
        /// Same sum for TFM column descriptors, using PointCapacity instead of SampleCapacity.
        /// </summary>
        private static int TotalPointCapacity(IReadOnlyList<IMemoryZone<TfmColumnDescriptor>> discreteZones)
        {
            var totalPoint = 0;
            for (int i = 0; i < discreteZones.Count; i++)
            {
                // HACK : Get [0] in Descriptor, to avoid issue. Value in each discrete memory zone should be the same
                // Here we put in real constraint to avoid dirty measurement (mostly used in diagnostic software)
                totalPoint += (int)discreteZones[i][0].PointCapacity;
            }
            return totalPoint;
        }

        private void AllocateAscanAmplitudeNormalized(IRawCycleDescriptor typicalDescriptor)
        {
            IMemoryZoneCollection<AscanDescriptor> ascanDescritorCollection = typicalDescriptor.AscanDescriptors;

            int totalCapacity = TotalPointCapacity(ascanDescritorCollection.DiscreteMemoryZones);

            // Float amplitudes mirror the short ones, with the same total capacity and the same
            // per-zone capacity and initial count, so zone i in both collections comes from
            // descriptor zone i.
            DataAllocator.AscanAmplitudesNormalizedAllocator.Resize(totalCapacity);
            for (int zoneIndex = 0; zoneIndex < ascanDescritorCollection.DiscreteMemoryZones.Count; zoneIndex++)
            {
                // HACK : Get [0] in Descriptor, to avoid issue. Value in each discrete memory zone should be the same
                // Here we put in real constraint to avoid dirty measurement (mostly used in diagnostic software)
                AscanDescriptor singleDescriptor = ascanDescritorCollection.DiscreteMemoryZones[zoneIndex][0];

                var initialCount = (int)singleDescriptor.SampleQuantity;
                var sampleCapacity = (int)singleDescriptor.SampleCapacity;

                var ascanZone = DataAllocator.AscanAmplitudesNormalizedAllocator.Allocate(sampleCapacity, initialCount);
                ConcreteAscanAmplitudeNormalized.Add(ascanZone);

            }
        }

        private void AllocateAscanData16(IRawCycleDescriptor typicalDescriptor)
        {
            IMemoryZoneCollection<AscanDescriptor> ascanDescritorCollection = typicalDescriptor.AscanDescriptors;

            // The allocator is sized to the total number of A-scan descriptor elements, while one
            // RawAScan zone is taken per discrete descriptor zone.
            DataAllocator.AscanData16Allocator.Resize(ascanDescritorCollection.TotalCount);
            for (int zoneIndex = 0; zoneIndex < ascanDescritorCollection.DiscreteMemoryZones.Count; zoneIndex++)
            {
                var ascanDataZone = DataAllocator.AscanData16Allocator.Allocate(1, 1);
                // 1 RawAScanData per AscanDescriptor
                ConcreteAscanData16.Add(ascanDataZone);
            }
        }

        private void AllocateCscanData(IRawCycleDescriptor typicalDescriptor)
        {
            IMemoryZoneCollection<CscanDescriptor> cscanDescriptorCollection = typicalDescriptor.CscanDescriptors;

            // One RawCScan zone is taken per discrete C-scan descriptor zone. UpdateRawCscan later
            // groups these zones in threes, which relies on them being taken back to back from
            // this allocator.
            DataAllocator.CScanDataAllocator.Resize(cscanDescriptorCollection.TotalCount);
            for (int zoneIndex = 0; zoneIndex < cscanDescriptorCollection.DiscreteMemoryZones.Count; zoneIndex++)
            {
                var cscanDataZone = DataAllocator.CScanDataAllocator.Allocate(1, 1);
                // 1 RawCscanData per Cscan Descriptor
                ConcreteCscanData.Add(cscanDataZone);
            }
        }

        private void AllocateCscanValue(IRawCycleDescriptor typicalDescriptor)
        {
            IMemoryZoneCollection<CscanValueDescriptor> cscanValueDescriptor = typicalDescriptor.CscanValueDescriptors;
            // One CScanValue zone per discrete C-scan value descriptor zone.
            DataAllocator.CScanValueAllocator.Resize(cscanValueDescriptor.TotalCount);
            for (int zoneIndex = 0; zoneIndex < cscanValueDescriptor.DiscreteMemoryZones.Count; zoneIndex++)
            {
                var cscanValueZone = DataAllocator.CScanValueAllocator.Allocate(1, 1);
                ConcreteCscanValue.Add(cscanValueZone);
            }
        }


        private void AllocateCscanPoint(IRawCycleDescriptor typicalDescriptor)
        {
            // The allocator is sized for two points per C-scan descriptor element, and the loop
            // takes one single-point zone per discrete descriptor zone.
            DataAllocator.CScanPointAllocator.Resize(typicalDescriptor.CscanDescriptors.TotalCount * 2);  // 2 point per context in our current configuration implemenation
            for (int zoneIndex = 0; zoneIndex < typicalDescriptor.CscanDescriptors.DiscreteMemoryZones.Count; zoneIndex++)
            {
                var cscanPointZone = DataAllocator.CScanPointAllocator.Allocate(1, 1);
                ConcreteCscanPoint.Add(cscanPointZone);

            }
        }

        private void AllocateTfmDataNormalized(IRawCycleDescriptor typicalDescriptor)
        {
            // Fills ConcreteTFMColumnData with one TFMColumn zone per discrete TFM column
            // descriptor zone, with the allocator sized from the descriptors' total count.
            IMemoryZoneCollection<TfmColumnDescriptor> tfmColumnDescriptorCollection = typicalDescriptor.TfmColumnDescriptor;

            DataAllocator.TfmColumnDataAllocator.Resize(tfmColumnDescriptorCollection.TotalCount);
            for (int zoneIndex = 0; zoneIndex < tfmColumnDescriptorCollection.DiscreteMemoryZones.Count; zoneIndex++)
            {
                var tfmColumnDataZone = DataAllocator.TfmColumnDataAllocator.Allocate(1, 1);
                // 1 TFMColumn per zone
                ConcreteTFMColumnData.Add(tfmColumnDataZone);
            }
        }

        private void AllocateTfmAmplitudeNormalized(IRawCycleDescriptor typicalDescriptor)
        {
            IMemoryZoneCollection<TfmColumnDescriptor> tfmColumnDescriptorCollection = typicalDescriptor.TfmColumnDescriptor;

            // Sized to the summed PointCapacity. Each column zone then gets its PointCapacity with
            // PointQuantity as the initial count; for example, two columns of capacity 256 reserve
            // 512 floats.
            int totalCapacity = TotalPointCapacity(tfmColumnDescriptorCollection.DiscreteMemoryZones);

            DataAllocator.TfmAmplitudeAllocator.Resize(totalCapacity);
            for (int zoneIndex = 0; zoneIndex < tfmColumnDescriptorCollection.DiscreteMemoryZones.Count; zoneIndex++)
            {
                // HACK : Get [0] in Descriptor, to avoid issue. Value in each discrete memory zone should be the same
                // Here we put in real constraint to avoid dirty measurement (mostly used in diagnostic software)
                TfmColumnDescriptor singleDescriptor = tfmColumnDescriptorCollection.DiscreteMemoryZones[zoneIndex][0];

                var initialCount = (int)singleDescriptor.PointQuantity;
                var pointCapacity = (int)singleDescriptor.PointCapacity;

                var tfmColumnZone = DataAllocator.TfmAmplitudeAllocator.Allocate(pointCapacity, initialCount);
                ConcreteTfmAmplitudeNormalized.Add(tfmColumnZone);
            }
        }
        #endregion Allocation

        /// <summary>
        /// Builds the per-context view once by merging every three consecutive C-scan data zones,
        /// one per gate, into one adjacent zone. With six discrete zones the loop runs for i = 0
        /// and i = 3 and yields two context zones.
        /// </summary>
        private void UpdateRawCscan()
        {
            // Cached result; the ConcreteCscanData setter clears it.
            if (_rawCscanPerContext != null)
            {
                return;
            }

            // Calling the descriptor's grouping also runs the descriptor's own multiple-of-three
            // check, which throws before this null test is reached if that check fails.
            if (Descriptor.RawCscanDescriptorPerContext() == null)
            {
                throw new Exception("There should always be 3 gates per context");
            }

            // The count check uses TotalCount while the loop steps through discrete zones; the two
            // agree when each zone holds one element, as AllocateCscanData makes them.
            if (_cscanData.TotalCount % 3 != 0)
            {
                throw new Exception("There should always be 3 gates per context");
            }

            _rawCscanPerContext = new MemoryZoneCollection<RawCScan>();

            for (int i = 0; i < _cscanData.DiscreteMemoryZones.Count; i += 3)
            {
                MemoryZoneCollection<Minoza.DataComponent.RawData.RawCScan> tmpCollection = new MemoryZoneCollection<Minoza.DataComponent.RawData.RawCScan>();
                tmpCollection.Add(_cscanData.DiscreteMemoryZones[i]);
                tmpCollection.Add(_cscanData.DiscreteMemoryZones[i + 1]);
                tmpCollection.Add(_cscanData.DiscreteMemoryZones[i + 2]);
                // Merges the three zones into contiguous blocks. Exactly one block means the three
                // gates lie end to end in memory; any other result cannot be exposed as one zone
                // and raises an exception.
                tmpCollection.UpdateAdjacentsMemoryZones();

                if (tmpCollection.AdjacentsMemoryZones.Count != 1)
                {
                    throw new Exception("There should be only one AdjacentsMemoryZones here");
                }

                _rawCscanPerContext.Add(tmpCollection.AdjacentsMemoryZones[0]);
            }
        }
    }
}
