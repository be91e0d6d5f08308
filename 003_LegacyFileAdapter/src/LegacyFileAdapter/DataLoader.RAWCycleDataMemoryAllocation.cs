/*
 * Prepares descriptor memory for a raw cycle. One allocator gets pools sized from a descriptor
 * count. For every context, AllocateDescriptorMemory then draws one A-scan slot, three C-scan
 * slots and one C-scan value slot from those pools, plus one encoder slot for each encoder.
 * Per-encoder internal areas are set up by a separate call for each encoder index. A
 * synchronization code is derived from the setup's first encoder and its inspection type.
 */
using System;
using Minoza.BusinessCore.Setup;
using Minoza.BusinessCore.Setup.Enums;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;

// ReSharper disable once CheckNamespace
// ReSharper disable once UnusedMember.Global
// ReSharper disable once UnusedType.Global

namespace LegacyFileAdapter
{
    partial class DataLoader
    {
        private static DescriptorMemoryAllocator CreateRawCycleMemoryAllocator(int descriptorsQty)
        {
            var allocator = new DescriptorMemoryAllocator();

            allocator.AScan16DescriptorAllocator.Resize(descriptorsQty);
            // Three C-scan slots per descriptor, matching the three drawn for each context in
            // AllocateDescriptorMemory; for example, 4 descriptors give 12 slots.
            allocator.CScanDescriptorAllocator.Resize(descriptorsQty * 3);
            allocator.CScanValueDescriptorAllocator.Resize(descriptorsQty);

            return allocator;
        }

        private static void AllocateDescriptorMemory
            (DescriptorMemoryAllocator allocator, IRawCycleDescriptor descriptor,
             int contextCount, int encoderQuantity)
        {
            for (var contextIndex = 0; contextIndex < contextCount; ++contextIndex)
            {
                var ascanDescriptor = allocator.AScan16DescriptorAllocator.Allocate(1, 1);
                ascanDescriptor[0] = new AscanDescriptor();
                descriptor.AscanDescriptors.Add(ascanDescriptor);

                for (uint cscanIndex = 0; cscanIndex < 3; ++cscanIndex)
                {
                    var cscanDescriptor = allocator.CScanDescriptorAllocator.Allocate(1, 1);
                    cscanDescriptor[0] = new CscanDescriptor();
                    descriptor.CscanDescriptors.Add(cscanDescriptor);
                }

                var cscanArrayDescriptor = allocator.CScanValueDescriptorAllocator.Allocate(1, 1);
                cscanArrayDescriptor[0] = new CscanValueDescriptor();
                descriptor.CscanValueDescriptors.Add(cscanArrayDescriptor);
            }

            for (var encoderIndex = 0; encoderIndex < encoderQuantity; ++encoderIndex)
            {
                var encodersDescriptor = allocator.EncodersDescriptorAllocator.Allocate(1, 1);
                descriptor.EncodersDescriptor.Add(encodersDescriptor);
            }
        }

        private static void AllocateRawCycleInternalMemoryAreas(RawCycleDataImpl rawCycle, int encoderQuantity)
        {
            for (var encoderIndex = 0; encoderIndex < encoderQuantity; ++encoderIndex)
            {
                AllocateRawCycleInternalMemoryAreasPerEncoder(rawCycle, encoderIndex);
            }
        }

        private static int GetSynchronization(BusinessSetup setup)
        {
            var inspection = setup.EncodingSetup;
            var inspectionType = inspection.InspectionType;
            // Only the first encoder setup is read, so the setup needs at least one entry here.
            var encoderSetup = inspection.InspectionEncoderSetups[0];
            var encoderIdentifier = encoderSetup.EncoderIdentifier;
            var isTimeEncoder =
                Minoza.BusinessCore.Mechanical.EncoderIdentifier.TimeEncoderIdentifier.Equals(
                    encoderIdentifier);

            // A time encoder gives 0 whatever the inspection type. Otherwise pulse-echo gives 2
            // and any other inspection type gives 1.
            return isTimeEncoder ? 0 :
                inspectionType != InspectionType.InspectionTypePulseEcho ? 1 : 2;
        }
    }
}
