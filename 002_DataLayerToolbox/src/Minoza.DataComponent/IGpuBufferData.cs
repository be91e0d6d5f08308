using System.Collections.Generic;

namespace Minoza.DataComponent
{
    /// <summary>
    /// A display buffer of the pool: the TFM, B-scan, S-scan and C-scan buffers of each group, and the scan axis
    /// positions they hold.
    /// </summary>
    public interface IGpuBufferData
    {
        /// <summary>TFM end view buffer of each group.</summary>
        IReadOnlyList<TfmBuffer> TfmEndBuffer { get; }

        /// <summary>TFM top view buffer of each group.</summary>
        IReadOnlyList<TfmBuffer> TfmTopBuffer { get; }

        /// <summary>TFM side view buffer of each group.</summary>
        IReadOnlyList<TfmBuffer> TfmSideBuffer { get; }

        /// <summary>B-scan buffer of each group.</summary>
        IReadOnlyList<AscanBuffer> BscanBuffer { get; }

        /// <summary>S-scan buffer of each group.</summary>
        IReadOnlyList<AscanBuffer> SscanBuffer { get; }

        /// <summary>C-scan buffer of each group.</summary>
        IReadOnlyList<CscanBuffer> CscanBuffer { get; }

        /// <summary>Scan axis positions of the buffered cycles.</summary>
        long[] Positions_ScanAxis { get; }

        /// <summary>Scan axis positions filled.</summary>
        int Positions_ScanAxis_Count { get; set; }

        /// <summary>Current owner of the buffer.</summary>
        string Owner { get; }

        /// <summary>Header attached by the display.</summary>
        IGpuBufferHeader BufferHeader { get; set; }

        /// <summary>TFM data held.</summary>
        IReadOnlyList<TfmDescriptor> TfmDescriptors { get; set; }

        /// <summary>Phased array data held.</summary>
        IReadOnlyList<PaDescriptor> PaDescriptors { get; set; }

        /// <summary>True while the buffer is in use.</summary>
        bool IsValid();

        /// <summary>Hands the buffer in use to <paramref name="newOwner"/>; returns the previous owner.</summary>
        string Acquire(string newOwner);

        /// <summary>Empties the buffer and gives it back to its pool.</summary>
        void Recycle();
    }
}
