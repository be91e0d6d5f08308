/*
 * Lays out the fixed-size records of an .odat file and moves descriptors, cycles and positions
 * between memory and the section readers and writers. The Quantity and SpaceNeeded methods turn a
 * section's byte size into a record count and back, using the custom header size and the size of
 * one record, so every cycle record sits at a fixed stride. Writer and reader must visit the parts
 * of a cycle in the same order; both test the same DataToSave flags in the same sequence, so a
 * change to the flags moves both sides together. Reading a cycle needs a cycle already allocated
 * with the file's zone layout, or DeserializeCollection throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using BaseUtil.Net.MemoryZone;
using Minoza.DataAbstraction.RAWCycleDataFile.Extension;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.Foundation.ExtensibleFile;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Format.V1
{
    /// <summary>
    /// Writes and reads the records of the .odat sections: section headers, descriptors, cycles and positions.
    /// A memory zone collection is written as its zone count, its capacity in items, then, when it holds items,
    /// the reserved items of each zone. A cycle is written as its header, its <see cref="CachedValues.RawCycleSizeInfo"/>,
    /// its information, digital inputs, encoders, context information, A-scans, C-scans and TFM data, in the order
    /// and sizes that <see cref="CachedValues"/> computes.
    /// </summary>
    internal static class BinarySerializer
    {
        /// <summary>Kinds of data a cycle holds.</summary>
        [Flags]
        public enum DataTypeToSave : ulong
        {
            /// <summary>Digital inputs.</summary>
            DigitalInput = 1,

            /// <summary>Encoder values.</summary>
            Encoders = 2,

            /// <summary>Information of each context.</summary>
            ContextCycleInfo = 4,

            /// <summary>A-scan metadata and 16-bit samples.</summary>
            AscanData16 = 8,

            /// <summary>A-scan metadata and normalized amplitudes.</summary>
            AscanDataNormalized = 16,

            /// <summary>Gate measurements.</summary>
            CscanData = 32,

            /// <summary>C-scan values.</summary>
            CscanValue = 64,

            /// <summary>TFM amplitudes and columns.</summary>
            TfmData = 128
        }

        /// <summary>Bytes of a position on file: up to three coordinates and the place of its cycle.</summary>
        private const int PositionSizeOnFile = 4 * sizeof(long);

        /// <summary>The kinds of data written and read: all of them.</summary>
        public static Flags<DataTypeToSave> DataToSave { get; } =
            EnumerationExtensions.GetValues<DataTypeToSave>().Aggregate(new Flags<DataTypeToSave>(0), (flags, type) => flags.Set(type));

        /// <summary>Cycles a data section of <paramref name="sectionCapacity"/> bytes holds.</summary>
        public static long RawCycleQuantity(long sectionCapacity, CachedValues.RawCycleSizeInfo sizeInfo)
        {
            // A missing size info or a zero record size gives no cycles instead of dividing by
            // zero.
            if (sizeInfo == null || sizeInfo.TotalSizeInBytesOnFile == 0)
            {
                return 0;
            }
            // The bytes left after the custom header are floored at zero, so a section smaller
            // than its header holds no cycles, then divided by the record size with integer
            // division: were the header 64 bytes and a record 100, a 1,000-byte section would give
            // (1000 - 64) / 100 = 9 cycles, with the 36 bytes left over unused.
            return Math.Max(0, sectionCapacity - DataSectionCustomHeader.StaticSizeOf) / sizeInfo.TotalSizeInBytesOnFile;
        }

        /// <summary>Bytes a data section needs for <paramref name="rawCycleQuantity"/> cycles.</summary>
        public static long RawCycleSpaceNeeded(long rawCycleQuantity, CachedValues.RawCycleSizeInfo sizeInfo)
        {
            // The inverse of RawCycleQuantity: for 10 cycles of 200 bytes the section needs the
            // header plus 2,000 bytes, and RawCycleQuantity on that size gives 10 back.
            return DataSectionCustomHeader.StaticSizeOf + rawCycleQuantity * sizeInfo.TotalSizeInBytesOnFile;
        }

        /// <summary>Descriptors a descriptor section of <paramref name="sectionCapacity"/> bytes holds.</summary>
        public static long DescriptorQuantity(long sectionCapacity, CachedValues.DataStreamSizeInfo sizeInfo)
        {
            // Same guard as for cycles: no size info or a zero-sized descriptor record gives zero.
            if (sizeInfo == null || sizeInfo.DescriptorTotalSizeInBytesOnFile == 0)
            {
                return 0;
            }
            // The header size here is the in-memory size of the DescriptorSectionCustomHeader
            // struct, taken as its size on file.
            return Math.Max(0, sectionCapacity - Unsafe.SizeOf<DescriptorSectionCustomHeader>()) / sizeInfo.DescriptorTotalSizeInBytesOnFile;
        }

        /// <summary>Positions a position section of <paramref name="sectionCapacity"/> bytes holds.</summary>
        public static long PositionQuantity(long sectionCapacity, CachedValues.DataStreamSizeInfo sizeInfo)
        {
            // The count rests only on the fixed 32-byte position record: with a 1,032-byte section
            // and, say, a 32-byte header, (1032 - 32) / 32 = 31 positions.
            return Math.Max(0, sectionCapacity - Unsafe.SizeOf<PositionSectionCustomHeader>()) / PositionSizeOnFile;
        }

        /// <summary>
        /// The data section's custom header is written as one struct, exactly as it lies in memory.
        /// </summary>
        public static void WriteDataCustomHeader(ISectionWriter writer, ref DataSectionCustomHeader header)
        {
            writer.Write(ref header);
        }

        /// <summary>
        /// Reads the struct back in the layout WriteDataCustomHeader wrote it in.
        /// </summary>
        public static void ReadDataCustomHeader(ISectionReader reader, ref DataSectionCustomHeader header)
        {
            reader.Read(ref header);
        }

        /// <summary>
        /// The position section header is written and read as a whole struct, like the data header
        /// pair above.
        /// </summary>
        public static void WritePositionCustomHeader(ISectionWriter writer, ref PositionSectionCustomHeader header)
        {
            writer.Write(ref header);
        }

        public static void ReadPositionCustomHeader(ISectionReader reader, ref PositionSectionCustomHeader header)
        {
            reader.Read(ref header);
        }

        /// <summary>Writes the descriptor section: its header, then each descriptor.</summary>
        public static void SerializeDescriptors(ISectionWriter writer, ICollection<CachedValues.DataStreamSizeInfo> descriptors)
        {
            // The count goes first, cast to uint, so DeserializeDescriptors knows how many records
            // follow.
            var header = new DescriptorSectionCustomHeader { Count = (uint)descriptors.Count };
            writer.Write(ref header);
            foreach (var descriptor in descriptors)
            {
                // Each descriptor gets a fresh default inter-descriptor header, which its own
                // Serialize fills and writes.
                var interDescriptorHeader = new InterDescriptorCustomHeader();
                descriptor.Serialize(writer, ref interDescriptorHeader);
            }
        }

        /// <summary>Reads the descriptor section into <paramref name="descriptors"/>, keyed by their configuration.</summary>
        public static void DeserializeDescriptors(SectionHeader sectionHeader, ISectionReader reader, DescriptorMemoryAllocator allocator,
                                                  ref DescriptorSectionCustomHeader header,
                                                  OrderedDictionary<uint, CachedValues.DataStreamSizeInfo> descriptors)
        {
            // A section with no data has no header either: nothing is read, the caller gets the
            // default header, and no descriptors are added.
            if (sectionHeader.DataSize == 0)
            {
                header = DescriptorSectionCustomHeader.Default;
                return;
            }
            reader.Read(ref header);
            // Reads exactly header.Count descriptors, each through its own Deserialize with a
            // fresh inter-descriptor header and the shared allocator.
            for (int i = 0; i < header.Count; i++)
            {
                var descriptor = new CachedValues.DataStreamSizeInfo();
                var interDescriptorHeader = new InterDescriptorCustomHeader();
                descriptor.Deserialize(reader, allocator, ref interDescriptorHeader);
                // Descriptors are keyed by the stopping count of their configuration, the same
                // value SerializeRawCycleData stores as StoppingId in each cycle header, so a
                // cycle can be matched to its descriptor.
                descriptors.Add(descriptor.Descriptor.ConfigId.StoppingAcquisition, descriptor);
            }
        }

        /// <summary>
        /// Writes the struct as it lies in memory, with no length before it.
        /// </summary>
        public static void SerializeProperty<T>(ISectionWriter writer, T value) where T : struct
        {
            writer.Write(ref value);
        }

        public static void SerializeCollection<T>(ISectionWriter writer, IMemoryZoneCollection<T> zones) where T : struct
        {
            // Zone count and total capacity come first as two uints, eight bytes, whatever the
            // collection holds.
            writer.Write((uint)zones.DiscreteMemoryZones.Count);
            writer.Write((uint)zones.TotalCapacity);
            // An empty collection stops after those eight bytes; the rest of its space in the
            // record is passed over by the final Seek in SerializeRawCycleData.
            if (zones.TotalCount == 0)
            {
                return;
            }
            // Each zone's memory is written whole, so the bytes taken follow the reserved capacity
            // rather than the item count.
            foreach (var zone in zones.DiscreteMemoryZones)
            {
                writer.Write(zone.Memory);
            }
        }

        /// <summary>Reads a collection written by <see cref="SerializeCollection{T}"/> into new zones of <paramref name="allocator"/>.</summary>
        public static void DeserializeCollectionAllocate<T>(ISectionReader reader, MemoryAllocator<T> allocator,
                                                            MemoryZoneExtension.ConsecutiveCount[] subZoneInfos,
                                                            IMemoryZoneCollection<T> destination) where T : struct
        {
            // The zone count on file is read only to move past it; the zones built here come from
            // subZoneInfos.
            reader.ReadUnsignedInt();
            var capacity = reader.ReadUnsignedInt();
            // Mirrors the writer's empty-collection rule: zone memory follows on file only when
            // some entry describes at least one repeated zone with items.
            var hasItems = subZoneInfos.Any(info => info.Count != 0 && info.Repeat != 0);
            // The allocator is sized to the capacity on file before any zone is taken from it.
            allocator.Resize((int)capacity);
            // Each entry stands for Repeat consecutive zones of the same capacity and count: an
            // entry with capacity 512, count 512 and repeat 3 gives three zones, each filled from
            // the file in turn.
            foreach (var info in subZoneInfos)
            {
                for (int i = 0; i < info.Repeat; i++)
                {
                    var zone = allocator.Allocate((int)info.Capacity, (int)info.Count);
                    if (hasItems)
                    {
                        reader.Read(zone.Memory);
                    }
                    destination.Add(zone);
                }
            }
        }

        /// <summary>Writes a whole cycle at the writer's cursor.</summary>
        public static void SerializeRawCycleData(ISectionWriter writer, IRawCycleData cycle, CachedValues.RawCycleSizeInfo sizeInfo,
                                                 ref InterDataCustomHeader header)
        {
            // The record start is kept so the cursor can be set to start plus the fixed record
            // size at the end.
            var start = writer.Position;
            // The stopping count goes in the header so a reader can find the descriptor this cycle
            // follows.
            header.StoppingId = cycle.Descriptor.ConfigId.StoppingAcquisition;
            writer.Write(ref header);
            // The size info follows the header; DeserializeRawCycleData reads it back into a
            // throwaway instance.
            sizeInfo.Serialize(writer);
            SerializeProperty(writer, cycle.Information);
            // DataToSave has every flag set, so each part is written; these guards are the ones
            // the reader tests, in the same order, which keeps writer and reader aligned.
            if (DataToSave.IsSet(DataTypeToSave.DigitalInput))
                SerializeProperty(writer, cycle.DigitalInput);
            if (DataToSave.IsSet(DataTypeToSave.Encoders))
                SerializeCollection(writer, cycle.Encoders);
            if (DataToSave.IsSet(DataTypeToSave.ContextCycleInfo))
                SerializeCollection(writer, cycle.ContextCycleInfo);
            // A-scan metadata is written once when either amplitude kind is kept.
            if (DataToSave.IsSet(DataTypeToSave.AscanData16) || DataToSave.IsSet(DataTypeToSave.AscanDataNormalized))
                SerializeCollection(writer, cycle.AscanData);
            if (DataToSave.IsSet(DataTypeToSave.AscanData16))
                SerializeCollection(writer, cycle.AscanAmplitude16);
            if (DataToSave.IsSet(DataTypeToSave.AscanDataNormalized))
                SerializeCollection(writer, cycle.AscanAmplitudeNormalized);
            if (DataToSave.IsSet(DataTypeToSave.CscanData))
                SerializeCollection(writer, cycle.CscanData);
            if (DataToSave.IsSet(DataTypeToSave.CscanValue))
                SerializeCollection(writer, cycle.CscanValue);
            if (DataToSave.IsSet(DataTypeToSave.TfmData))
            {
                // TFM amplitudes, columns and cycle information stay together under one flag.
                SerializeCollection(writer, cycle.TfmAmplitudeNormalized);
                SerializeCollection(writer, cycle.TFMColumnData);
                SerializeProperty(writer, cycle.TfmCycleInfo);
            }
            // Parts can take fewer bytes than the record, as empty collections do; seeking to
            // start plus TotalSizeInBytesOnFile puts the cursor at the next record, keeping the
            // fixed stride RawCycleQuantity counts with.
            writer.Seek(start + sizeInfo.TotalSizeInBytesOnFile, SeekOrigin.Begin);
        }

        /// <summary>Writes the header and the gate measurements of a cycle in the record at the writer's cursor.</summary>
        public static void SerializeOnlyRawCscan(ISectionWriter writer, IRawCycleData cycle, CachedValues.RawCycleSizeInfo sizeInfo,
                                                 ref InterDataCustomHeader header)
        {
            // Rewrites only a cycle's header and gate measurements inside its record, seeking over
            // the bytes between them.
            var start = writer.Position;
            header.StoppingId = cycle.Descriptor.ConfigId.StoppingAcquisition;
            writer.Write(ref header);
            // The C-scan collection is found from the record start: past the header, the size
            // info, the CycleInfo struct and then RawCscanOffsetFromCycleInfo bytes, all taken
            // from sizeInfo and struct sizes rather than from the cycle.
            writer.Seek(start + InterDataCustomHeader.StaticSizeOf + sizeInfo.ThisStructSizeOnFile + Unsafe.SizeOf<CycleInfo>()
                        + sizeInfo.RawCscanOffsetFromCycleInfo, SeekOrigin.Begin);
            SerializeCollection(writer, cycle.CscanData);
            // The cursor ends at the next record, as after a whole-cycle write.
            writer.Seek(start + sizeInfo.TotalSizeInBytesOnFile, SeekOrigin.Begin);
        }

        /// <summary>Reads the cycle at the reader's cursor into <paramref name="cycle"/>, allocated for its layout.</summary>
        public static void DeserializeRawCycleData(SectionHeader sectionHeader, ISectionReader reader, RawCycleDataImpl cycle,
                                                   ref InterDataCustomHeader header)
        {
            // The header is read into the caller's ref, so its stopping id reaches the caller.
            reader.Read(ref header);
            // The size info is read only to move the cursor past it.
            new CachedValues.RawCycleSizeInfo().Deserialize(reader);
            // Parts are read straight into the cycle's fields and zones, in the order
            // SerializeRawCycleData wrote them.
            reader.Read(ref cycle.ConcreteInformation);
            if (DataToSave.IsSet(DataTypeToSave.DigitalInput))
                reader.Read(ref cycle.ConcreteDigitalInput);
            if (DataToSave.IsSet(DataTypeToSave.Encoders))
                DeserializeCollection(reader, cycle.Encoders);
            if (DataToSave.IsSet(DataTypeToSave.ContextCycleInfo))
                DeserializeCollection(reader, cycle.ContextCycleInfo);
            if (DataToSave.IsSet(DataTypeToSave.AscanData16) || DataToSave.IsSet(DataTypeToSave.AscanDataNormalized))
                DeserializeCollection(reader, cycle.AscanData);
            if (DataToSave.IsSet(DataTypeToSave.AscanData16))
                DeserializeCollection(reader, cycle.AscanAmplitude16);
            if (DataToSave.IsSet(DataTypeToSave.AscanDataNormalized))
                DeserializeCollection(reader, cycle.AscanAmplitudeNormalized);
            if (DataToSave.IsSet(DataTypeToSave.CscanData))
                DeserializeCollection(reader, cycle.CscanData);
            if (DataToSave.IsSet(DataTypeToSave.CscanValue))
                DeserializeCollection(reader, cycle.CscanValue);
            if (DataToSave.IsSet(DataTypeToSave.TfmData))
            {
                DeserializeCollection(reader, cycle.TfmAmplitudeNormalized);
                DeserializeCollection(reader, cycle.TFMColumnData);
                reader.Read(ref cycle.ConcreteTfmCycleInfo);
            }
        }

        /// <summary>Writes the positions and the place of their cycles.</summary>
        public static void SerializePositions(ISectionWriter writer, OrderedDictionary<Position, long> positions)
        {
            // Each record is the coordinates of a position followed by the place of its cycle,
            // written in the dictionary's key order.
            foreach (var position in positions.Keys)
            {
                foreach (var coordinate in position.Index)
                {
                    writer.Write(coordinate);
                }
                writer.Write(positions[position]);
            }
        }

        /// <summary>Reads the positions that <paramref name="header"/> announces.</summary>
        public static void DeserializePositions(SectionHeader sectionHeader, ISectionReader reader, PositionSectionCustomHeader header,
                                                OrderedDictionary<Position, long> positions)
        {
            // One buffer of header.Dimenstions coordinates is refilled for each record.
            var coordinates = new long[header.Dimenstions];
            // Reads header.Count records, each made of the coordinates and then one long place.
            for (int i = 0; i < header.Count; i++)
            {
                reader.Read(coordinates, 0, coordinates.Length);
                long positionInBytes = 0;
                reader.Read(ref positionInBytes);
                positions.Add(new Position(coordinates), positionInBytes);
            }
        }

        /// <summary>
        /// Reads a collection into zones already allocated; the file's zone count and capacity must
        /// both equal the destination's.
        /// </summary>
        private static void DeserializeCollection<T>(ISectionReader reader, IMemoryZoneCollection<T> zones) where T : struct
        {
            var zoneCount = reader.ReadUnsignedInt();
            var capacity = reader.ReadUnsignedInt();
            if (zoneCount != zones.DiscreteMemoryZones.Count || capacity != zones.TotalCapacity)
            {
                // Both shapes go into the message, for example 3 zones of 1,536 items on file
                // against 2 zones of 1,024 items in the cycle.
                throw new InvalidDataException($"The cycle on file has {zoneCount} zones of {typeof(T).Name} ({capacity} items), " +
                                               $"the cycle read into has {zones.DiscreteMemoryZones.Count} ({zones.TotalCapacity} items)");
            }
            // As in the writer, no zone memory is read when the collection holds no items.
            if (zones.TotalCount == 0)
            {
                return;
            }
            // Each zone's memory is filled in turn, in the order the writer walked the zones.
            foreach (var zone in zones.DiscreteMemoryZones)
            {
                reader.Read(zone.Memory);
            }
        }
    }
}
