/*
 * Builds sample raw-cycle data for the data layer toolbox from a list of groups. The constructor
 * checks the encoder count and sums the per-group A-scan, C-scan and TFM sizes in CountEverything.
 * It then sizes the descriptor and data allocators from those totals and builds one descriptor
 * from the descriptor allocator. CreateRawCycle wraps that single descriptor in each new cycle and
 * fills it through FillRawCycleData, so every cycle from one builder shares it, while
 * GetDescriptor and GetTotalCount hand out clones. The constructor steps must stay in this order,
 * because sizing reads EncoderCount and the descriptor build reads the sized allocator.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent;
using Minoza.DataComponent.RawData;
using Minoza.DataLayerToolbox.RAWCycleData.File;

namespace Minoza.DataLayerToolbox.RawCycleData
{
  public class RawCycleDataBuilder
  {
    #region Fields

    /// <summary>
    /// Upper bound enforced by the EncoderCount setter, and also the constructor's default encoder
    /// count.
    /// </summary>
    public const int EncoderMaxCount = 3;
    private DescriptorMemoryAllocator _descAlloc = null;
    private DataMemoryAllocator _dataAlloc = null;
    private readonly RawCycleDescriptorImpl _descriptor;
    private TotalCount _counts = null;
    /// <summary>
    /// Backing field for EncoderCount; it is only written through the setter, so it never exceeds
    /// EncoderMaxCount.
    /// </summary>
    private int _encoderCount;

    #endregion Fields

    #region Constructor

    public RawCycleDataBuilder( IReadOnlyList<Group> groups, int encoderCount = EncoderMaxCount)
    {
      // Set through the property so that an encoderCount above 3 throws ArgumentException before
      // any allocation happens.
      EncoderCount = encoderCount;
      // Fills _counts and _descAlloc, which CreateDescriptors needs on the next line.
      InitializeAllocators( groups);
      _descriptor = CreateDescriptors( _descAlloc, groups, EncoderCount);
    }

    #endregion Constructor

    public int EncoderCount
    {
      get
      {
        return _encoderCount;
      }
      set
      {
        // Only the upper bound is checked, so 3 or less is stored as given; 0 makes
        // CreateDescriptors add no encoder descriptors.
        if (value > EncoderMaxCount)
          throw new ArgumentException();
        else
          _encoderCount = value;
      }
    }

    public RawCycleDescriptorImpl GetDescriptor()
    {
      // cloned descriptor so buffers are not shared
      return _descriptor.Clone();
    }

    public RawCycleDataImpl CreateRawCycle( ulong cycleId)
    {
      // cycles have to share descriptors pointing to the same memory buffer so dont clone the descriptor        
      var rawCycleData = new RawCycleDataImpl(_descriptor);
      FillRawCycleData( rawCycleData, cycleId);
      return rawCycleData;
    }

    #region Complicated static tools

    /// <summary>
    /// RawCycleDataBuilder example fill function.
    /// FillRawCycleData is a helper function that fills a cycle with eye candy. Here be dragons. Its
    /// goal is to provide an example of plugging a RawCycleData with some sample data so the datalayer 
    /// toolbox can work on meaningfull data.
    /// </summary>
    public static void FillRawCycleData( RawCycleDataImpl cycle, ulong cycleId)
    {
      // Static Members
      var configId = Builder.Descriptor.ConfigId.Value( 0u, 0u);
      // Information and the context-cycle zones below are built from the same cycleId and
      // configId, so they agree within one cycle.
      cycle.ConcreteInformation = Builder.Information.Value( cycleId, configId);
      cycle.ConcreteDigitalInput = Builder.DigitalInput.Value( cycleId);
      // Each encoder zone is filled by its position, so zone 0 gets Builder.Encoders.Value(0),
      // zone 1 gets Value(1), and so on; the A-scan and C-scan loops follow the same pattern.
      for ( int index = 0; index < cycle.Encoders.DiscreteMemoryZones.Count; index++ )
      {
        cycle.Encoders.DiscreteMemoryZones[index].Fill( Builder.Encoders.Value( index));
      }
      for ( int index = 0; index < cycle.ContextCycleInfo.DiscreteMemoryZones.Count; index++ )
      {
        cycle.ContextCycleInfo.DiscreteMemoryZones[index].Fill( Builder.ContextCycleInfo.Value( cycleId, configId));
      }
      for ( int index = 0; index < cycle.AscanAmplitude16.DiscreteMemoryZones.Count; index++ )
      {
        // The zone index itself, cast to short, is the fill value, so zone 3 is filled with 3.
        cycle.AscanAmplitude16.DiscreteMemoryZones[index].Fill( ( short ) index);
      }
      for ( int index = 0; index < cycle.AscanData.DiscreteMemoryZones.Count; index++ )
      {
        cycle.AscanData.DiscreteMemoryZones[index].Fill( Builder.AScanData.Value( index));
      }
      for ( int index = 0; index < cycle.CscanData.DiscreteMemoryZones.Count; index++ )
      {
        cycle.CscanData.DiscreteMemoryZones[index].Fill( Builder.CscanData.Value( index));
      }
      for ( int index = 0; index < cycle.TfmAmplitudeNormalized.DiscreteMemoryZones.Count; index++ )
      {
        // Reads the TFM column descriptor at the same index, so amplitude zones and column
        // descriptors must line up one to one; for a column of 50 points this requests
        // Value(index, 50).
        var columnIndex = ( int ) cycle.Descriptor.TfmColumnDescriptor.DiscreteMemoryZones[index][0].PointQuantity;
        var values = Builder.TfmAmplitudeNormalized.Value((uint) index, columnIndex);
        var dataZone = cycle.TfmAmplitudeNormalized.DiscreteMemoryZones[index];
        // Every element of the returned array is passed to Fill on the same zone, in array order.
        for ( int sectionIndex = 0; sectionIndex < values.Length; sectionIndex++ )
        {
          dataZone.Fill( values[sectionIndex]);
        }
      }
      for ( int index = 0; index < cycle.TFMColumnData.DiscreteMemoryZones.Count; index++ )
      {
        // Every TFM column zone is filled from the same argument-free Builder.TfmColumn.Value
        // call.
        cycle.TFMColumnData.DiscreteMemoryZones[index].Fill( Builder.TfmColumn.Value());
      }
    }

    #endregion

    /// <summary>
    /// Returns a copy so callers cannot change the totals the allocators were sized from.
    /// </summary>
    internal TotalCount GetTotalCount()
    {
      return _counts.Clone();
    }

    /// <summary>
    /// Builds the single shared descriptor: fixed config and digital-input parts, encoder
    /// descriptors numbered from 1, then A-scan/C-scan descriptors and TFM column descriptors from
    /// the groups.
    /// </summary>
    private static RawCycleDescriptorImpl CreateDescriptors(DescriptorMemoryAllocator allocator, IReadOnlyList<Group> groups, int encoderCount)
    {
      // Mask 7 has the low three bits set, one for each of the 3 declared digital inputs.
      var descriptor = new RawCycleDescriptorImpl()
      {
        ConfigId = new ConfigId()
        {
          NotStoppingAcquisition = 0,
          StoppingAcquisition = 0,
        },
        DigitalInputDescriptor = new DigitalInputDescriptor()
        {
          DigitalInputQuantity = 3,
          AvailableDigitalInputMask = 7,
        }
      };
      // Encoder ids run from 1 to encoderCount, and each one takes a zone from the encoder
      // descriptor allocator.
      for ( uint index = 1; index <= encoderCount; index++ )
      {
        var zone = allocator.EncodersDescriptorAllocator.Allocate( 1, 1);
        zone[0] = new EncodersDescriptor() { EncoderId = index };
        descriptor.EncodersDescriptor.Add( zone);
      }
      AddUtPaDescriptors( allocator, groups, descriptor);
      AddTfmDescriptors( allocator, groups, descriptor);
      return descriptor;
    }

    /// <summary>
    /// Walks every A-scan of every group in order and gives each a running id that continues across
    /// groups; two groups of 2 and 3 A-scans get ids 0 to 4.
    /// </summary>
    private static void AddUtPaDescriptors(DescriptorMemoryAllocator allocator, IReadOnlyList<Group> groups, RawCycleDescriptorImpl descriptor)
    {
      uint gateId = 0;
      foreach (var group in groups)
      {
        for ( int index = 0; index < group.AscanCount; index++ )
        {
          var zone = allocator.AScan16DescriptorAllocator.Allocate( 1, 1);
          // RelativeEnd grows by 1e-6 per A-scan, so A-scan 0 ends at its start of 0 and A-scan 3
          // ends at 3e-6.
          zone[0] = new AscanDescriptor()
          {
            ContextId = gateId,
            SampleQuantity = ( uint ) group.AscanPointCount,
            SampleCapacity = ( uint ) group.AscanPointCount,
            RelativeStart = 0,
            RelativeEnd = gateId * 1e-6f,
            AmplitudeValueMin = -100f,
            AmplitudeValueMax = 100f,
            AmplitudeSampleMin = Int16.MinValue,
            AmplitudeSampleMax = Int16.MaxValue,
            GateReference = UInt16.MaxValue,
            GateEventType = GateEventType.Start
          };
          descriptor.AscanDescriptors.Add( zone);

          // Each A-scan gets CscanCountPerAscan C-scan descriptors with GateId counting from 0 and
          // the A-scan's id as ContextId, which matches the AscanCount times CscanCountPerAscan
          // total in CountEverything.
          for ( uint index2 = 0; index2 < group.CscanCountPerAscan; index2++ )
          {
            var zoneCscan = allocator.CScanDescriptorAllocator.Allocate( 1, 1);
            // RelativeEnd is gateId times index2 times 1e-9, plus 1e-9; A-scan 2 with gate 3 gives
            // 7e-9, and the start stays fixed at 0.5e-9.
            zoneCscan[0] = new CscanDescriptor()
            {
              ContextId = gateId,
              GateId = index2,
              RelativeStart = 0.5e-9f,
              RelativeEnd = gateId * index2 * 1e-9f + 1e-9f,
              AmplitudeValueMin = -100f,
              AmplitudeValueMax = 100f,
              AmplitudeSampleMin = Int16.MinValue,
              AmplitudeSampleMax = Int16.MaxValue,
              GateReference = UInt16.MaxValue,
              SynchroGateEventType = GateEventType.Level
            };
            descriptor.CscanDescriptors.Add( zoneCscan);
          }
          // Incremented after the inner loop so that all C-scans of one A-scan share its id.
          gateId++;
        }
      }
    }

    /// <summary>
    /// Numbers TFM columns with a counter that runs across all groups, and takes point quantity and
    /// capacity from the group's per-column point count.
    /// </summary>
    private static void AddTfmDescriptors(DescriptorMemoryAllocator allocator, IReadOnlyList<Group> groups, RawCycleDescriptorImpl descriptor)
    {
      uint columnId = 0;
      foreach (var group in groups)
      {
        for ( int index = 0; index < group.TfmColumnCount; index++ )
        {
          var zone = allocator.TfmColumnDescriptorAllocator.Allocate( 1, 1);
          zone[0] = new TfmColumnDescriptor()
          {
            ColumnId = columnId,
            PointQuantity = ( uint ) group.TfmPointCountPerColumn,
            PointCapacity = ( uint ) group.TfmPointCountPerColumn,
            AmplitudeValueMin = 0f,
            AmplitudeValueMax = 100f,
          };
          descriptor.TfmColumnDescriptor.Add( zone);
          columnId++;
        }
      }
    }

    private void InitializeAllocators(IReadOnlyList<Group> groups)
    {
      // Counts must exist first, because both allocator initializers size from _counts.
      _counts = CountEverything( groups);
      _descAlloc = new DescriptorMemoryAllocator();
      InitializeDescriptorAllocator();
      InitializeDataAllocator();
    }

    private void InitializeDescriptorAllocator()
    {
      _descAlloc = new DescriptorMemoryAllocator();
      // Each descriptor allocator is resized to the number of zones CreateDescriptors later
      // requests from it: encoders, A-scans, C-scans and TFM columns.
      _descAlloc.EncodersDescriptorAllocator.Resize( EncoderCount);
      _descAlloc.AScan16DescriptorAllocator.Resize( _counts.AscanCount);
      _descAlloc.CScanDescriptorAllocator.Resize( _counts.CscanCount);
      _descAlloc.TfmColumnDescriptorAllocator.Resize( _counts.TfmCount);
    }

    private void InitializeDataAllocator()
    {
      _dataAlloc = new DataMemoryAllocator();
      _dataAlloc.EncoderAllocator.Resize( EncoderCount);
      // Item allocators take item counts, while the two amplitude allocators take summed point
      // totals.
      _dataAlloc.AscanData16Allocator.Resize( _counts.AscanCount);
      _dataAlloc.AscanAmplitudes16Allocator.Resize( _counts.AscanTotalPointsCount);
      _dataAlloc.CScanDataAllocator.Resize( _counts.CscanCount);
      _dataAlloc.TfmAmplitudeAllocator.Resize( _counts.TfmTotalPointsCount);
      _dataAlloc.TfmColumnDataAllocator.Resize( _counts.TfmCount);
    }

    /// <summary>
    /// Sums the per-group sizes; one group with 2 A-scans of 100 points, 3 C-scans per A-scan and 4
    /// TFM columns of 50 points gives 2, 200, 6, 4 and 200.
    /// </summary>
    public static TotalCount CountEverything( IReadOnlyList<Group> groups)
    {
      var result = new TotalCount();
      foreach (var group in groups)
      {
        result.AscanCount += group.AscanCount;
        result.AscanTotalPointsCount += group.AscanCount*group.AscanPointCount;
        result.CscanCount += group.AscanCount*group.CscanCountPerAscan;
        result.TfmCount += group.TfmColumnCount;
        result.TfmTotalPointsCount += group.TfmColumnCount*group.TfmPointCountPerColumn;
      }
      return result;
    }

    /// <summary>
    /// Value object holding the five totals; equality and hashing both use all five fields.
    /// </summary>
    public class TotalCount : IEquatable<TotalCount>, Minoza.DataComponent.ICloneable<TotalCount>
    {
      public int AscanCount;
      public int AscanTotalPointsCount;
      public int CscanCount;
      public int TfmCount;
      public int TfmTotalPointsCount;

      public TotalCount Clone()
      {
        // All fields are ints, so the memberwise copy is fully independent of the source.
        return MemberwiseClone() as TotalCount;
      }

      public bool Equals( TotalCount other)
      {
        if (ReferenceEquals( null, other))
          return false;
        if (ReferenceEquals( this, other))
          return true;
        return AscanCount == other.AscanCount && AscanTotalPointsCount == other.AscanTotalPointsCount && CscanCount == other.CscanCount && TfmCount == other.TfmCount && TfmTotalPointsCount == other.TfmTotalPointsCount;
      }

      public override bool Equals( object obj)
      {
        if (ReferenceEquals( null, obj))
          return false;
        if (ReferenceEquals( this, obj))
          return true;
        // An exact type match is required, so an instance of a derived type never equals a plain
        // TotalCount.
        if (obj.GetType() != GetType())
          return false;
        return Equals( ( TotalCount ) obj);
      }

      public override int GetHashCode()
      {
        // unchecked lets the repeated multiply-by-397 steps wrap instead of throwing in a checked
        // build, with each field XORed in turn.
        unchecked
        {
          int hashCode = AscanCount;
          hashCode = ( hashCode*397 ) ^ AscanTotalPointsCount;
          hashCode = ( hashCode*397 ) ^ CscanCount;
          hashCode = ( hashCode*397 ) ^ TfmCount;
          hashCode = ( hashCode*397 ) ^ TfmTotalPointsCount;
          return hashCode;
        }
      }
    }
  }
}
