/*
 * Computes the byte sizes and sub-zone layout records that come before a raw cycle and its
 * descriptor in the V1 file, and reads and writes those records. DataStreamSizeInfo is the entry
 * point. Built from a cycle, it clones the descriptor, builds a RawCycleSizeInfo and then a
 * DescriptorSizeInfo, and derives the totals from them. Built empty, it is filled by Deserialize.
 * Every include-or-skip decision reads the shared static BinarySerializer.DataToSave flags, so the
 * same flags must be in effect when a stream is sized, written and read back, because a skipped
 * list leaves no marker in the stream.
 */
using System;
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
	/// Holds only static helpers and nested size-info types; it keeps no state of its own.
	/// </summary>
	internal static class CachedValues
	{
		#region Serialize

		/// <summary>
		/// Returns the bytes a collection of T takes once serialized, rebuilt from its sub-zone
		/// records alone: two counters, then Capacity × size of T × Repeat for each record with a
		/// nonzero Count. Example: for short and one record with Count 1, Capacity 100 and Repeat
		/// 2, the data part is 100 × 2 × 2 = 400 bytes. The array must not be null. That holds
		/// because callers test the same flag that made CreateSubZoneInfos or Deserialize fill it.
		/// </summary>
		private static uint SerializeDataOffset<T>(MemoryZoneExtension.ConsecutiveCount[] subZoneInfo) where T : struct
		{
			uint size = SizeOf.Counter;

			// This structure contains the count of the MemoryZone<T> structures in the sub zone
			size += SizeOf.Counter;
			foreach (var consecutiveCount in subZoneInfo)
			{
				// A record with a Count of zero adds no bytes, whatever its Capacity or Repeat.
				if (consecutiveCount.Count == 0)
					continue;
				long totalBlockSizeInByte = consecutiveCount.Capacity * Unsafe.SizeOf<T>() * consecutiveCount.Repeat;
				// The product is added as uint, so the running total must fit in 32 bits.
				size += (uint)totalBlockSizeInByte;

			}
			return size;
		}

		/// <summary>
		/// Size of a sub-zone array as SerializeSubZoneInfos writes it: one counter for the length
		/// plus StaticSizeOf per record. A null array means its flag was off and nothing is
		/// written, so it counts as 0, while an empty array still costs the counter. Example: 3
		/// records give Counter + 3 × StaticSizeOf.
		/// </summary>
		private static uint CollectionSize(MemoryZoneExtension.ConsecutiveCount[] subZoneInfo)
		{
			if (subZoneInfo == null)
				return 0;
			uint size = (uint)SizeOf.Counter;
			size += (uint)(MemoryZoneExtension.ConsecutiveCount.StaticSizeOf * subZoneInfo.Length);
			return size;
		}

		/// <summary>
		/// Size of a zone collection on file: two counters always, plus TotalCapacityInBytes only
		/// when the collection holds at least one zone, so an empty collection costs just the two
		/// counters. Unlike the array overload it has no null check, so zones must be non-null.
		/// </summary>
		private static uint CollectionSize<T>(IReadOnlyMemoryZoneCollection<T> zones) where T : struct
		{
			// This structure contains the count of the following MemoryZone<T> structures
			uint size = (uint)(SizeOf.Counter + SizeOf.Counter);
			if (zones.TotalCount != 0)
			{
				size += (uint)zones.TotalCapacityInBytes;
			}
			return size;
		}

		/// <summary>
		/// Writes the length as a counter followed by the records. A null array writes nothing,
		/// matching its zero size in CollectionSize, so the reader must know from the flags whether
		/// to expect it.
		/// </summary>
		private static void SerializeSubZoneInfos(ISectionWriter section, MemoryZoneExtension.ConsecutiveCount[] subZoneInfos)
		{
			if (subZoneInfos == null)
				return;

			section.Write(subZoneInfos.Length);
			section.Write(subZoneInfos, 0, subZoneInfos.Length);
		}
		/// <summary>
		/// Reads the counter and then that many records; with a zero count it returns an empty
		/// array without reading further. It undoes SerializeSubZoneInfos only for arrays that were
		/// actually written, so callers gate it with the flags.
		/// </summary>
		private static MemoryZoneExtension.ConsecutiveCount[] DeserializeSubZoneInfos(ISectionReader section)
		{
			var subZoneInfos = new MemoryZoneExtension.ConsecutiveCount[section.ReadInt()];
			if (subZoneInfos.Length != 0)
				section.Read(subZoneInfos, 0, subZoneInfos.Length);
			return subZoneInfos;
		}

		#endregion
		#region RequireNotNull

		/// <summary>
		/// Throws ArgumentNullException named after the type argument, not the parameter, when the
		/// reference is null.
		/// </summary>
		internal static void RequireNotNull<T>(T patente) where T : class
		{
			if (patente == null)
				throw new ArgumentNullException(typeof(T).Name);
		}

		#endregion

		/// <summary>
		/// Pairs a cloned descriptor with the size records of the descriptor and of the raw cycle,
		/// and the total on-file sizes derived from them. It writes and reads the descriptor record
		/// as one unit.
		/// </summary>
		internal class DataStreamSizeInfo
		{
			/// <summary>
			/// Written and read as one counter right after the header; nothing in this class
			/// changes it.
			/// </summary>
			public uint UseCount;

			public RawCycleDescriptorImpl Descriptor { get; private set; }

			public DescriptorSizeInfo DescriptorSizeInfo { get; private set; }

			public RawCycleSizeInfo RawCycleSizeInfo { get; private set; }

			public PositionSizeInfo PositionSizeInfo { get; private set; }


			internal uint PositionsTotalSizeInBytesOnFile;
			internal uint DescriptorTotalSizeInBytesOnFile;
			internal uint RawCycleTotalSizeInBytesOnFile;



			/// <summary>
			/// Leaves Descriptor null and creates empty size-info objects for Deserialize to fill.
			/// </summary>
			public DataStreamSizeInfo()
			{
				DescriptorSizeInfo = new DescriptorSizeInfo();
				RawCycleSizeInfo = new RawCycleSizeInfo();
			}

			/// <summary>
			/// Order matters: the raw cycle sizes and then the descriptor sizes must exist before
			/// the totals, since ComputeDescriptorSizeOnFile reads both ThisStructSizeOnFile values
			/// and the cloned Descriptor. Sizing and writing then use this clone rather than
			/// cycle.Descriptor.
			/// </summary>
			public DataStreamSizeInfo(IRawCycleData cycle)
			{
				Descriptor = RawCycleDescriptorImpl.Factory.CloneFrom(cycle.Descriptor);
				RawCycleSizeInfo = new RawCycleSizeInfo(cycle);
				DescriptorSizeInfo = new DescriptorSizeInfo(Descriptor, RawCycleSizeInfo);

				DescriptorTotalSizeInBytesOnFile = ComputeDescriptorSizeOnFile();
				RawCycleTotalSizeInBytesOnFile = ComputeRawCycleSizeInBytesOnFile();
			}

			/// <summary>
			/// Writes the descriptor record in the order ComputeDescriptorSizeOnFile counts it and
			/// Deserialize reads it: header, UseCount, descriptor size info, raw cycle size info,
			/// then the descriptor body. SerializedSize is stamped before the header is written, so
			/// the caller's struct also carries the record's total size.
			/// </summary>
			internal void Serialize(ISectionWriter section, ref InterDescriptorCustomHeader interDescriptorCustomHeader)
			{
				interDescriptorCustomHeader.SerializedSize = DescriptorTotalSizeInBytesOnFile;
				section.Write(ref interDescriptorCustomHeader);
				section.Write(UseCount);
				DescriptorSizeInfo.Serialize(section);
				RawCycleSizeInfo.Serialize(section);
				SerializeDescriptor(section, Descriptor);
			}

			/// <summary>
			/// Reads the fields back in Serialize's order. The descriptor size info must come
			/// before the descriptor body, because DeserializeDescriptor shapes its allocations
			/// from those sub-zone records. The totals are recomputed afterward; the raw cycle
			/// total is the TotalSizeInBytesOnFile value just read.
			/// </summary>
			internal void Deserialize(ISectionReader section, DescriptorMemoryAllocator allocator, ref InterDescriptorCustomHeader interDescriptorCustomHeader)
			{
				section.Read(ref interDescriptorCustomHeader);
				UseCount = section.ReadUnsignedInt();
				DescriptorSizeInfo.Deserialize(section);
				RawCycleSizeInfo.Deserialize(section);
				DeserializeDescriptor(section, allocator);
				DescriptorTotalSizeInBytesOnFile = ComputeDescriptorSizeOnFile();
				RawCycleTotalSizeInBytesOnFile = ComputeRawCycleSizeInBytesOnFile();
			}
			/// <summary>
			/// Writes ConfigId unconditionally and each optional part only when its flag is set;
			/// the A-scan descriptors go out when either A-scan flag is on. The flag tests and
			/// their order must match DeserializeDescriptor and ComputeDescriptorSizeOnFile.
			/// </summary>
			private static void SerializeDescriptor(ISectionWriter section, IRawCycleDescriptor descriptor)
			{
				BinarySerializer.SerializeProperty(section, descriptor.ConfigId);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.DigitalInput))
					BinarySerializer.SerializeProperty(section, descriptor.DigitalInputDescriptor);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					BinarySerializer.SerializeCollection(section, descriptor.EncodersDescriptor);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					BinarySerializer.SerializeCollection(section, descriptor.AscanDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					BinarySerializer.SerializeCollection(section, descriptor.CscanDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					BinarySerializer.SerializeCollection(section, descriptor.CscanValueDescriptors);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
					BinarySerializer.SerializeCollection(section, descriptor.TfmColumnDescriptor);
			}
			/// <summary>
			/// Builds a fresh descriptor. Fixed-size parts are read straight into its fields, and
			/// each collection is filled through the matching allocator, shaped by the sub-zone
			/// records already read into DescriptorSizeInfo. Descriptor is replaced only at the
			/// end, so if a read throws, the previous value stays.
			/// </summary>
			private void DeserializeDescriptor(ISectionReader section, DescriptorMemoryAllocator allocator)
			{
				var descriptor = new RawCycleDescriptorImpl();
				section.Read(ref descriptor.ConcreteConfigId);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.DigitalInput))
					section.Read(ref descriptor.ConcreteDigitalInputDescriptor);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					BinarySerializer.DeserializeCollectionAllocate(section, allocator.EncodersDescriptorAllocator, DescriptorSizeInfo.EncodersSubZoneInfos, descriptor.EncodersDescriptor);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					BinarySerializer.DeserializeCollectionAllocate(section, allocator.AScan16DescriptorAllocator, DescriptorSizeInfo.AScan16SubZoneInfos, descriptor.AscanDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					BinarySerializer.DeserializeCollectionAllocate(section, allocator.CScanDescriptorAllocator, DescriptorSizeInfo.CScanSubZoneInfos, descriptor.CscanDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					BinarySerializer.DeserializeCollectionAllocate(section, allocator.CScanValueDescriptorAllocator, DescriptorSizeInfo.CScanValueSubZoneInfos, descriptor.CscanValueDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
					BinarySerializer.DeserializeCollectionAllocate(section, allocator.TfmColumnDescriptorAllocator, DescriptorSizeInfo.TfmColumnSubZoneInfos, descriptor.TfmColumnDescriptor);

				Descriptor = descriptor;
			}
			/// <summary>
			/// Sums the record written by Serialize: header, one counter for UseCount, both
			/// size-info structs, ConfigId, then each flagged part. Example: with only Encoders
			/// set, the result is header + Counter + the two struct sizes + size of ConfigId +
			/// CollectionSize of the encoder descriptors.
			/// </summary>
			private uint ComputeDescriptorSizeOnFile()
			{
				uint size = (uint)InterDescriptorCustomHeader.StaticSizeOf;
				size += SizeOf.Counter;
				size += DescriptorSizeInfo.ThisStructSizeOnFile;
				size += RawCycleSizeInfo.ThisStructSizeOnFile;
				size += (uint)Unsafe.SizeOf<ConfigId>();

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.DigitalInput))
					size += (uint)Unsafe.SizeOf<DigitalInputDescriptor>();

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					size += CollectionSize(Descriptor.EncodersDescriptor);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					size += CollectionSize(Descriptor.AscanDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					size += CollectionSize(Descriptor.CscanDescriptors);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					size += CollectionSize(Descriptor.CscanValueDescriptors);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
					size += CollectionSize(Descriptor.TfmColumnDescriptor);

				return size;
			}

			/// <summary>
			/// The raw cycle total was fixed when RawCycleSizeInfo was built or read; it is only
			/// passed through here.
			/// </summary>
			private uint ComputeRawCycleSizeInBytesOnFile()
			{
				return RawCycleSizeInfo.TotalSizeInBytesOnFile;
			}
		}


		internal class PositionSizeInfo
		{
			internal uint ThisStructSizeOnFile;

			public PositionSizeInfo()
			{

			}

		}

		/// <summary>
		/// Holds the sub-zone records of each descriptor collection, one array per kind, left null
		/// when that kind's flag is off, plus the size of its own serialized form.
		/// </summary>
		internal class DescriptorSizeInfo
		{
			/// <summary>
			/// Bytes this struct takes on file, including the counter that holds this value;
			/// Serialize writes it first.
			/// </summary>
			internal uint ThisStructSizeOnFile;

			public MemoryZoneExtension.ConsecutiveCount[] EncodersSubZoneInfos { get; private set; }
			public MemoryZoneExtension.ConsecutiveCount[] AScan16SubZoneInfos { get; private set; }
			public MemoryZoneExtension.ConsecutiveCount[] CScanSubZoneInfos { get; private set; }
			public MemoryZoneExtension.ConsecutiveCount[] CScanValueSubZoneInfos { get; private set; }
			public MemoryZoneExtension.ConsecutiveCount[] TfmColumnSubZoneInfos { get; private set; }


			/// <summary>
			/// Empty instance for Deserialize to fill.
			/// </summary>
			public DescriptorSizeInfo()
			{
			}

			/// <summary>
			/// The sub-zone records must be created before the size is computed, since each null
			/// array counts as zero.
			/// </summary>
			public DescriptorSizeInfo(IRawCycleDescriptor descriptor, RawCycleSizeInfo rawCycleSizeInfo)
			{
				CreateSubZoneInfos(descriptor);
				ThisStructSizeOnFile = ComputeThisStructSizeOnFile();
			}

			/// <summary>
			/// Each array is set only when its flag is on; the A-scan descriptor records are built
			/// under either A-scan flag.
			/// </summary>
			private void CreateSubZoneInfos(IRawCycleDescriptor descriptor)
			{
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					EncodersSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(descriptor.EncodersDescriptor).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					AScan16SubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(descriptor.AscanDescriptors).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					CScanSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(descriptor.CscanDescriptors).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					CScanValueSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(descriptor.CscanValueDescriptors).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
					TfmColumnSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(descriptor.TfmColumnDescriptor).ToArray();
			}

			/// <summary>
			/// One counter for ThisStructSizeOnFile itself plus each array's CollectionSize, with
			/// null arrays adding zero. Example: with only an encoder array of two records, the
			/// size is Counter + (Counter + 2 × StaticSizeOf).
			/// </summary>
			private uint ComputeThisStructSizeOnFile()
			{
				uint size = (uint)SizeOf.Counter;
				size += CollectionSize(EncodersSubZoneInfos);
				size += CollectionSize(AScan16SubZoneInfos);
				size += CollectionSize(CScanSubZoneInfos);
				size += CollectionSize(CScanValueSubZoneInfos);
				size += CollectionSize(TfmColumnSubZoneInfos);
				return size;
			}

			/// <summary>
			/// Writes the size and then each non-null array in a fixed order; Deserialize reads
			/// them back in the same order, choosing which to read by flag.
			/// </summary>
			internal void Serialize(ISectionWriter section)
			{
				section.Write(ThisStructSizeOnFile);
				SerializeSubZoneInfos(section, EncodersSubZoneInfos);
				SerializeSubZoneInfos(section, AScan16SubZoneInfos);
				SerializeSubZoneInfos(section, CScanSubZoneInfos);
				SerializeSubZoneInfos(section, CScanValueSubZoneInfos);
				SerializeSubZoneInfos(section, TfmColumnSubZoneInfos);
			}

			/// <summary>
			/// Reads back in Serialize's order. Each array is read only when its flag is set, so a
			/// stream written under other flags would be misread.
			/// </summary>
			internal void Deserialize(ISectionReader section)
			{
				ThisStructSizeOnFile = section.ReadUnsignedInt();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					EncodersSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					AScan16SubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					CScanSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					CScanValueSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
					TfmColumnSubZoneInfos = DeserializeSubZoneInfos(section);
			}
		}

		/// <summary>
		/// Sub-zone records and sizes for the cycle's data collections: the size of this struct,
		/// the total size of the cycle's record, and a byte count locating the C-scan data.
		/// </summary>
		internal class RawCycleSizeInfo
		{
			/// <summary>
			/// Total bytes of the cycle's data record on file, either computed from the cycle or
			/// read back from the stream.
			/// </summary>
			public uint TotalSizeInBytesOnFile;
			internal uint ThisStructSizeOnFile;
			/// <summary>
			/// Bytes of the flagged parts that come before the C-scan data, not counting CycleInfo.
			/// It is not stored; it is rebuilt from the sub-zone records.
			/// </summary>
			internal uint RawCscanOffsetFromCycleInfo;

			internal MemoryZoneExtension.ConsecutiveCount[] EncodersSubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] ContextCycleInfoSubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] AscanData16SubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] AscanAmplitude16SubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] AscanAmplitudeNormalizedSubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] CscanDataSubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] CscanValueSubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] TfmAmplitudeSubZoneInfos { get; private set; }
			internal MemoryZoneExtension.ConsecutiveCount[] TFMColumnDataSubZoneInfos { get; private set; }


			public RawCycleSizeInfo()
			{
			}

			/// <summary>
			/// Order matters: sub-zone records first, then this struct's size, which
			/// ComputeTotalSizeOnFile adds in, then the offset.
			/// </summary>
			public RawCycleSizeInfo(IRawCycleData cycle)
			{
				CreateSubZoneInfos(cycle);
				ThisStructSizeOnFile = ComputeThisStructSizeOnFile();
				TotalSizeInBytesOnFile = ComputeTotalSizeOnFile(cycle);
				RawCscanOffsetFromCycleInfo = ComputeRawCscanOffsetFromCycleInfo();
			}

			/// <summary>
			/// As in DescriptorSizeInfo, arrays stay null when their flag is off. AscanData16
			/// records exist under either A-scan flag, while each amplitude array needs its own
			/// flag; TfmData fills both TFM arrays.
			/// </summary>
			private void CreateSubZoneInfos(IRawCycleData cycle)
			{
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					EncodersSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.Encoders).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.ContextCycleInfo))
					ContextCycleInfoSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.ContextCycleInfo).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					AscanData16SubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.AscanData).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16))
					AscanAmplitude16SubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.AscanAmplitude16).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					AscanAmplitudeNormalizedSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.AscanAmplitudeNormalized).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					CscanDataSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.CscanData).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					CscanValueSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.CscanValue).ToArray();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
				{
					TfmAmplitudeSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.TfmAmplitudeNormalized).ToArray();
					TFMColumnDataSubZoneInfos = MemoryZoneExtension.ComputeConsecutivesCounts(cycle.TFMColumnData).ToArray();
				}
			}

			/// <summary>
			/// Two counters for TotalSizeInBytesOnFile and ThisStructSizeOnFile, then each array's
			/// CollectionSize. The sum does not depend on listing order, which here differs from
			/// the write order.
			/// </summary>
			private uint ComputeThisStructSizeOnFile()
			{
				uint size = (uint)(SizeOf.Counter + SizeOf.Counter);
				size += CollectionSize(EncodersSubZoneInfos);
				size += CollectionSize(ContextCycleInfoSubZoneInfos);
				size += CollectionSize(AscanAmplitude16SubZoneInfos);
				size += CollectionSize(AscanAmplitudeNormalizedSubZoneInfos);
				size += CollectionSize(AscanData16SubZoneInfos);
				size += CollectionSize(CscanDataSubZoneInfos);
				size += CollectionSize(CscanValueSubZoneInfos);
				size += CollectionSize(TfmAmplitudeSubZoneInfos);
				size += CollectionSize(TFMColumnDataSubZoneInfos);
				return size;
			}

			/// <summary>
			/// Header, this struct, one CycleInfo, then each flagged collection sized from the
			/// cycle's zones. TfmData adds both TFM collections and a second CycleInfo.
			/// </summary>
			private uint ComputeTotalSizeOnFile(IRawCycleData cycle)
			{
				// Cleared here; the constructor sets it again right after this call.
				RawCscanOffsetFromCycleInfo = 0;
				uint size = (uint)InterDataCustomHeader.StaticSizeOf;
				size += ThisStructSizeOnFile;
				size += (uint)Unsafe.SizeOf<CycleInfo>();

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.DigitalInput))
					size += (uint)Unsafe.SizeOf<DigitalInput>();

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					size += CollectionSize(cycle.Encoders);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.ContextCycleInfo))
					size += CollectionSize(cycle.ContextCycleInfo);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					size += CollectionSize(cycle.AscanData);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16))
					size += CollectionSize(cycle.AscanAmplitude16);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					size += CollectionSize(cycle.AscanAmplitudeNormalized);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					size += CollectionSize(cycle.CscanData);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					size += CollectionSize(cycle.CscanValue);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
				{
					size += CollectionSize(cycle.TfmAmplitudeNormalized);
					size += CollectionSize(cycle.TFMColumnData);
					size += (uint)Unsafe.SizeOf<CycleInfo>();
				}

				return size;
			}

			/// <summary>
			/// Adds the DigitalInput size and, for each flagged collection listed, its serialized
			/// size from SerializeDataOffset on the sub-zone records. Because only the records are
			/// needed, the value can be rebuilt after Deserialize without the cycle. Example: with
			/// only AscanData16 set and one amplitude record of Count 1, Capacity 100, Repeat 2,
			/// the amplitude part adds two counters plus 400 bytes, alongside the RawAScan part.
			/// </summary>
			private uint ComputeRawCscanOffsetFromCycleInfo()
			{
				uint result = 0;
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.DigitalInput))
					result += (uint)Unsafe.SizeOf<DigitalInput>();

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					result += SerializeDataOffset<EncoderValue>(EncodersSubZoneInfos);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.ContextCycleInfo))
					result += SerializeDataOffset<CycleInfo>(ContextCycleInfoSubZoneInfos);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					result += SerializeDataOffset<RawAScan>(AscanData16SubZoneInfos);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16))
					result += SerializeDataOffset<short>(AscanAmplitude16SubZoneInfos);

				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					result += SerializeDataOffset<float>(AscanAmplitudeNormalizedSubZoneInfos);

				return result;
			}

			/// <summary>
			/// Writes the two sizes and then each non-null array; this order must stay aligned with
			/// the flag-gated reads in Deserialize.
			/// </summary>
			internal void Serialize(ISectionWriter section)
			{
				section.Write(TotalSizeInBytesOnFile);
				section.Write(ThisStructSizeOnFile);
				SerializeSubZoneInfos(section, EncodersSubZoneInfos);
				SerializeSubZoneInfos(section, ContextCycleInfoSubZoneInfos);
				SerializeSubZoneInfos(section, AscanData16SubZoneInfos);
				SerializeSubZoneInfos(section, AscanAmplitude16SubZoneInfos);
				SerializeSubZoneInfos(section, AscanAmplitudeNormalizedSubZoneInfos);
				SerializeSubZoneInfos(section, CscanDataSubZoneInfos);
				SerializeSubZoneInfos(section, CscanValueSubZoneInfos);
				SerializeSubZoneInfos(section, TfmAmplitudeSubZoneInfos);
				SerializeSubZoneInfos(section, TFMColumnDataSubZoneInfos);
			}

			/// <summary>
			/// Reads in Serialize's order, then rebuilds the offset from the records just read,
			/// since the offset itself is not stored.
			/// </summary>
			internal void Deserialize(ISectionReader section)
			{
				TotalSizeInBytesOnFile = section.ReadUnsignedInt();
				ThisStructSizeOnFile = section.ReadUnsignedInt();
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.Encoders))
					EncodersSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.ContextCycleInfo))
					ContextCycleInfoSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16) || BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					AscanData16SubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanData16))
					AscanAmplitude16SubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.AscanDataNormalized))
					AscanAmplitudeNormalizedSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanData))
					CscanDataSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.CscanValue))
					CscanValueSubZoneInfos = DeserializeSubZoneInfos(section);
				if (BinarySerializer.DataToSave.IsSet(BinarySerializer.DataTypeToSave.TfmData))
				{
					TfmAmplitudeSubZoneInfos = DeserializeSubZoneInfos(section);
					TFMColumnDataSubZoneInfos = DeserializeSubZoneInfos(section);
				}
				RawCscanOffsetFromCycleInfo = ComputeRawCscanOffsetFromCycleInfo();
			}
		}
	}
}
