using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.DataComponent;

namespace Minoza.Example
{
    /// <summary>
    /// The host's display GPU, where the data pipeline sends the C-scans and B-scans: it keeps the lines of each buffer pushed, by
    /// slot of group (the groups in the order of their identifiers), and recycles the buffer.
    /// </summary>
    public sealed class GpuDisplay : IGpuDestination
    {
        private readonly Dictionary<int, List<byte[]>> _cScanLines = new Dictionary<int, List<byte[]>>();
        private readonly Dictionary<int, List<short[]>> _bScanLines = new Dictionary<int, List<short[]>>();

        /// <summary>Gets the number of buffers pushed.</summary>
        public int PushCount { get; private set; }

        /// <summary>Gets the scan positions of the last buffer pushed.</summary>
        public long[] LastPositions { get; private set; } = new long[0];

        /// <summary>Gets what was cleared, in order.</summary>
        public List<string> Clears { get; } = new List<string>();

        /// <summary>Gets a value indicating whether the model released the display.</summary>
        public bool IsDisposed { get; private set; }

        /// <summary>Gets the C-scan lines received for the group of a slot.</summary>
        public IReadOnlyList<byte[]> CScanLines(int slot)
        {
            return _cScanLines.TryGetValue(slot, out var lines) ? lines : new List<byte[]>();
        }

        /// <summary>Gets the B-scan lines received for the group of a slot.</summary>
        public IReadOnlyList<short[]> BScanLines(int slot)
        {
            return _bScanLines.TryGetValue(slot, out var lines) ? lines : new List<short[]>();
        }

        /// <summary>Forgets what was received.</summary>
        public void Reset()
        {
            _cScanLines.Clear();
            _bScanLines.Clear();
            PushCount = 0;
        }

        /// <inheritdoc />
        public void Push(IGpuBufferData buffer)
        {
            PushCount++;
            LastPositions = buffer.Positions_ScanAxis.Take(buffer.Positions_ScanAxis_Count).ToArray();
            for (int slot = 0; slot < buffer.CscanBuffer.Count; slot++)
            {
                Keep(_cScanLines, slot, buffer.CscanBuffer[slot].Amplitudes, buffer.CscanBuffer[slot].Height, buffer.Positions_ScanAxis.Length);
            }
            for (int slot = 0; slot < buffer.BscanBuffer.Count; slot++)
            {
                Keep(_bScanLines, slot, buffer.BscanBuffer[slot].Amplitudes, buffer.BscanBuffer[slot].Height, buffer.Positions_ScanAxis.Length);
            }
            buffer.Recycle();
        }

        /// <inheritdoc />
        public void Clear(uint[] groupIds, GpuDataType type)
        {
            Clears.Add($"{type} of group(s) {string.Join(", ", groupIds)}");
        }

        /// <inheritdoc />
        public void Dispose()
        {
            IsDisposed = true;
        }

        // A buffer holds room for as many lines as scan positions.
        private static void Keep<T>(Dictionary<int, List<T[]>> kept, int slot, T[] values, int height, int capacity)
        {
            if (height == 0)
            {
                return;
            }
            if (!kept.TryGetValue(slot, out var lines))
            {
                kept[slot] = lines = new List<T[]>();
            }
            int width = values.Length / Math.Max(1, capacity);
            for (int line = 0; line < height; line++)
            {
                lines.Add(values.Skip(line * width).Take(width).ToArray());
            }
        }
    }
}
