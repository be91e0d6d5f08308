using BaseUtil.Net.MemoryZone;

namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// One acquisition cycle: its identification, digital inputs, encoders, A-scans, C-scans and TFM columns, laid
    /// out as its <see cref="Descriptor"/> says.
    /// </summary>
    public interface IRawCycleData
    {
        /// <summary>Identification of the cycle.</summary>
        CycleInfo Information { get; }

        /// <summary>Layout of the cycle.</summary>
        IRawCycleDescriptor Descriptor { get; }

        /// <summary>State of the digital inputs.</summary>
        DigitalInput DigitalInput { get; }

        /// <summary>Encoder values.</summary>
        IMemoryZoneCollection<EncoderValue> Encoders { get; }

        /// <summary>Identification of each context.</summary>
        IMemoryZoneCollection<CycleInfo> ContextCycleInfo { get; }

        /// <summary>A-scan samples, one zone per context.</summary>
        IMemoryZoneCollection<short> AscanAmplitude16 { get; }

        /// <summary>A-scan metadata, one zone per context.</summary>
        IMemoryZoneCollection<RawAScan> AscanData { get; }

        /// <summary>Normalized A-scan amplitudes, one zone per context.</summary>
        IMemoryZoneCollection<float> AscanAmplitudeNormalized { get; }

        /// <summary>Gate measurements, one zone per gate of each context.</summary>
        IMemoryZoneCollection<RawCScan> CscanData { get; }

        /// <summary>C-scan values.</summary>
        IMemoryZoneCollection<CScanValue> CscanValue { get; }

        /// <summary>Identification of the TFM part of the cycle.</summary>
        CycleInfo TfmCycleInfo { get; }

        /// <summary>TFM amplitudes, one zone per column.</summary>
        IMemoryZoneCollection<float> TfmAmplitudeNormalized { get; }

        /// <summary>TFM column metadata, one zone per column.</summary>
        IMemoryZoneCollection<TFMColumn> TFMColumnData { get; }

        /// <summary>The gate measurements grouped per context, one zone holding the gates of a context.</summary>
        IMemoryZoneCollection<RawCScan> RawCscanPerContext();
    }
}
