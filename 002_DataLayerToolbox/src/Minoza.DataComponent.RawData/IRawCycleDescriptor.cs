using BaseUtil.Net.MemoryZone;

namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// Describes the layout of a raw cycle: its configuration, digital inputs, encoders, A-scans, C-scans and TFM
    /// columns, one memory zone per item.
    /// </summary>
    public interface IRawCycleDescriptor
    {
        /// <summary>Configuration the cycles are acquired with.</summary>
        ConfigId ConfigId { get; }

        /// <summary>Digital inputs of the cycles.</summary>
        DigitalInputDescriptor DigitalInputDescriptor { get; }

        /// <summary>Encoders of the cycles.</summary>
        IMemoryZoneCollection<EncodersDescriptor> EncodersDescriptor { get; }

        /// <summary>A-scans of the cycles, one per context.</summary>
        IMemoryZoneCollection<AscanDescriptor> AscanDescriptors { get; }

        /// <summary>C-scans of the cycles, one per gate of each context.</summary>
        IMemoryZoneCollection<CscanDescriptor> CscanDescriptors { get; }

        /// <summary>C-scan values of the cycles.</summary>
        IMemoryZoneCollection<CscanValueDescriptor> CscanValueDescriptors { get; }

        /// <summary>TFM columns of the cycles.</summary>
        IMemoryZoneCollection<TfmColumnDescriptor> TfmColumnDescriptor { get; }

        /// <summary>The C-scan descriptors grouped per context, one zone holding the gates of a context.</summary>
        IMemoryZoneCollection<CscanDescriptor> RawCscanDescriptorPerContext();
    }
}
