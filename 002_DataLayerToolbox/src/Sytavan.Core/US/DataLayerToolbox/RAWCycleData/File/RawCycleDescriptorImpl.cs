/*
 * Describes the layout of a raw cycle: a config id, a digital input descriptor, and memory-zone
 * collections of encoder, A-scan, C-scan, C-scan value and TFM column descriptors, which
 * RawCycleDataImpl reads to size its data. RawCscanDescriptorPerContext groups the C-scan
 * descriptors three at a time into one adjacent zone per context, and caches the result until
 * CscanDescriptors is replaced. Factory.CloneFrom builds a new instance whose descriptor
 * collections get fresh zones from a new DescriptorMemoryAllocator and receive the source
 * contents.
 */
using System;
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RAWCycleData.File
{
    public class RawCycleDescriptorImpl : IRawCycleDescriptor
    {
        public Minoza.DataComponent.RawData.ConfigId ConcreteConfigId;

        public Minoza.DataComponent.RawData.ConfigId ConfigId
        {
            get => ConcreteConfigId;
            set => ConcreteConfigId = value;
        }

        public IMemoryZoneCollection<EncodersDescriptor> EncodersDescriptor { get; set; }

        public IMemoryZoneCollection<AscanDescriptor> AscanDescriptors { get; set; }

        public IMemoryZoneCollection<CscanDescriptor> CscanDescriptors
        {
            get { return _cscanDescriptors; }
            // Replacing the C-scan descriptors drops the cached per-context grouping, so it is
            // rebuilt from the new collection.
            set { _rawCscanPerContext = null; _cscanDescriptors = value; }
        }

        /// <summary>
        /// Explicit interface member forwarding to the public method, which returns the concrete
        /// type.
        /// </summary>
        IMemoryZoneCollection<CscanDescriptor> IRawCycleDescriptor.RawCscanDescriptorPerContext()
        {
            return RawCscanDescriptorPerContext();
        }
        
        public IMemoryZoneCollection<CscanValueDescriptor> CscanValueDescriptors { get; set; }
        
        public IMemoryZoneCollection<TfmColumnDescriptor> TfmColumnDescriptor { get; set; }
        
        public Minoza.DataComponent.RawData.DigitalInputDescriptor ConcreteDigitalInputDescriptor;
        public Minoza.DataComponent.RawData.DigitalInputDescriptor DigitalInputDescriptor
        {
            get => ConcreteDigitalInputDescriptor;
            set => ConcreteDigitalInputDescriptor = value;
        }

        /// <summary>
        /// Lazily built grouping of _cscanDescriptors; null means it has not been built yet.
        /// </summary>
        private MemoryZoneCollection<CscanDescriptor> _rawCscanPerContext;

        private IMemoryZoneCollection<CscanDescriptor> _cscanDescriptors;

        public RawCycleDescriptorImpl()
        {
            ConcreteConfigId = new Minoza.DataComponent.RawData.ConfigId();
            ConcreteDigitalInputDescriptor = new Minoza.DataComponent.RawData.DigitalInputDescriptor();
            EncodersDescriptor = new MemoryZoneCollection<EncodersDescriptor>();
            AscanDescriptors = new MemoryZoneCollection<Minoza.DataComponent.RawData.AscanDescriptor>();
            // Goes through the setter, which also clears the per-context cache.
            CscanDescriptors = new MemoryZoneCollection<Minoza.DataComponent.RawData.CscanDescriptor>();
            CscanValueDescriptors= new MemoryZoneCollection<Minoza.DataComponent.RawData.CscanValueDescriptor>();
            TfmColumnDescriptor = new MemoryZoneCollection<TfmColumnDescriptor>();
        }

        /// <summary>
        /// Builds the grouping on the first call and returns the cached one after that. It throws
        /// when the C-scan descriptor count is not a multiple of three or when a triple is not
        /// contiguous.
        /// </summary>
        public MemoryZoneCollection<CscanDescriptor> RawCscanDescriptorPerContext()
        {
            UpdateRawCscanDescriptor();
            return _rawCscanPerContext;
        }

        internal RawCycleDescriptorImpl Clone()
        {
            return Factory.CloneFrom(this);
        }

        /// <summary>
        /// Helper to clone RawCycleDescriptorImpl
        /// </summary>
        public static class Factory
        {
            public static RawCycleDescriptorImpl CloneFrom(IRawCycleDescriptor source)
            {
                DescriptorMemoryAllocator descriptorMemoryAllocator = new DescriptorMemoryAllocator();
                
                // The new instance's constructor supplies empty collections, which CopyTo then
                // fills.
                var newInstance = new RawCycleDescriptorImpl();

                // ConfigId and DigitalInputDescriptor are assigned as they are, rather than being
                // placed through an allocator.
                newInstance.ConcreteConfigId = source.ConfigId;
                newInstance.ConcreteDigitalInputDescriptor = source.DigitalInputDescriptor;

                CopyTo(source.EncodersDescriptor, newInstance.EncodersDescriptor, descriptorMemoryAllocator.EncodersDescriptorAllocator);
                CopyTo(source.AscanDescriptors, newInstance.AscanDescriptors, descriptorMemoryAllocator.AScan16DescriptorAllocator);
                CopyTo(source.CscanDescriptors, newInstance.CscanDescriptors, descriptorMemoryAllocator.CScanDescriptorAllocator);
                CopyTo(source.CscanValueDescriptors, newInstance.CscanValueDescriptors, descriptorMemoryAllocator.CScanValueDescriptorAllocator);
                CopyTo(source.TfmColumnDescriptor, newInstance.TfmColumnDescriptor, descriptorMemoryAllocator.TfmColumnDescriptorAllocator);

                return newInstance;
            }

            private static void CopyTo<T>(IMemoryZoneCollection<T> source, IMemoryZoneCollection<T> destination, MemoryAllocator<T> allocator) where T : struct
            {
                // An empty source leaves the destination's empty collection untouched.
                if (source.TotalCapacity == 0)
                {
                    return;
                }

                // For example, source zones of 3 and 2 elements with a total capacity of 5 resize
                // the allocator to 5 and allocate destination zones of 3 and 2, each with a count
                // equal to its capacity.
                allocator.Resize(source.TotalCapacity);

                foreach (var discreteSourceZone in source.DiscreteMemoryZones)
                {
                    var allocatedDestinationZone = allocator.Allocate(discreteSourceZone.Count, discreteSourceZone.Count);
                    destination.Add(allocatedDestinationZone);
                }

                // One CopyFrom between the first adjacent blocks moves the data; the destination
                // zones come back to back from one allocator and so form that block.
                destination.AdjacentsMemoryZones[0].CopyFrom(source.AdjacentsMemoryZones[0]);
            }
        }

        private void UpdateRawCscanDescriptor()
        {
            if (_rawCscanPerContext != null)
            {
                return;
            }

            // Three C-scan descriptors, one per gate, make one context, so 9 descriptors give 3
            // context zones.
            if (_cscanDescriptors.TotalCount % 3 != 0)
            {
                throw new Exception("There should always be 3 gates per context");
            }

            _rawCscanPerContext = new MemoryZoneCollection<CscanDescriptor>();

            for (int i = 0; i < _cscanDescriptors.DiscreteMemoryZones.Count; i += 3)
            {
                MemoryZoneCollection<Minoza.DataComponent.RawData.CscanDescriptor> tmpCollection = new MemoryZoneCollection<Minoza.DataComponent.RawData.CscanDescriptor>();
                tmpCollection.Add(_cscanDescriptors.DiscreteMemoryZones[i]);
                tmpCollection.Add(_cscanDescriptors.DiscreteMemoryZones[i + 1]);
                tmpCollection.Add(_cscanDescriptors.DiscreteMemoryZones[i + 2]);
                // Exactly one adjacent block means the three descriptors are contiguous and can be
                // exposed as one zone.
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
