/*
 * Groups the MemoryAllocators that back the encoder, A-scan, C-scan, C-scan value and TFM column
 * descriptors. RawCycleDataBuilder resizes four of them to its totals and then takes one zone per
 * descriptor from them.
 */
using BaseUtil.Net.MemoryZone;
using Minoza.DataComponent.RawData;

namespace Minoza.DataLayerToolbox.RAWCycleData.File
{
  public class DescriptorMemoryAllocator
  {
    #region Constants

    /// <summary>
    /// Encoders start at 3 and the other allocators at 1024, before any Resize.
    /// </summary>
    private const int EncoderInitialCapacity = 3;
    private const int InitialCapacity = 1024;

    #endregion

    #region Properties

    public MemoryAllocator<EncodersDescriptor> EncodersDescriptorAllocator { get; }
    /// <summary>
    /// Unlike the encoder allocator, this one and the three below have setters, so they can be
    /// replaced after construction.
    /// </summary>
    public MemoryAllocator<AscanDescriptor> AScan16DescriptorAllocator { get; set; }
    public MemoryAllocator<CscanDescriptor> CScanDescriptorAllocator { get; set; }
    public MemoryAllocator<CscanValueDescriptor> CScanValueDescriptorAllocator { get; set; }
    public MemoryAllocator<TfmColumnDescriptor> TfmColumnDescriptorAllocator { get; set; }

    #endregion Properties

    public DescriptorMemoryAllocator()
    {
      EncodersDescriptorAllocator = new MemoryAllocator<EncodersDescriptor>( EncoderInitialCapacity);
      AScan16DescriptorAllocator = new MemoryAllocator<AscanDescriptor>( InitialCapacity);
      CScanDescriptorAllocator = new MemoryAllocator<CscanDescriptor>( InitialCapacity);
      CScanValueDescriptorAllocator = new MemoryAllocator<CscanValueDescriptor>( InitialCapacity);
      TfmColumnDescriptorAllocator = new MemoryAllocator<TfmColumnDescriptor>( InitialCapacity);
    }
  }
}
