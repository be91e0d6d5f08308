/*
 * Holds one pooled set of amplitude buffers per group plus scan-axis positions, and tracks who
 * holds it through an owner string. When the owner equals the creator's type name, the set is
 * free. The allocator's PutIntoUse claims a free set, Acquire passes it between holders, and
 * Recycle resets lengths and descriptors before calling the allocator's Release. Release restores
 * the creator name and re-queues the set.
 */
using System.Collections.Generic;
using System.Threading;
using Minoza.DataComponent;

namespace Minoza.DataLayerToolbox.GpuBufferAllocator
{
    // ReSharper disable once InconsistentNaming
    public class GpuBufferData : IGpuBufferData
    {
        //------------------------- Fields and Properties ----------------------
        private IGpuBufferAllocator _allocator;
        private            string             _owner;
        private            string             _creator;
        internal readonly  List<TfmBuffer>   TfmEndBuffer;
        internal readonly  List<TfmBuffer>   TfmTopBuffer;
        internal readonly  List<TfmBuffer>   TfmSideBuffer;
        internal readonly  List<AscanBuffer> BscanBuffer;
        internal readonly  List<AscanBuffer> SscanBuffer;
        internal readonly  List<CscanBuffer> CscanBuffer;
        /// <summary>
        /// Sized to the bunch's cycle count; Positions_ScanAxis_Count tells how many entries are
        /// filled.
        /// </summary>
        internal readonly  long[]         Positions_ScanAxis;

        /// <summary>
        /// Explicit interface members expose the lists read-only, while the allocator fills them
        /// through the internal fields.
        /// </summary>
        IReadOnlyList<TfmBuffer> IGpuBufferData.TfmEndBuffer   => TfmEndBuffer;
        IReadOnlyList<TfmBuffer> IGpuBufferData.TfmTopBuffer   => TfmTopBuffer;
        IReadOnlyList<TfmBuffer> IGpuBufferData.TfmSideBuffer  => TfmSideBuffer;
        IReadOnlyList<AscanBuffer> IGpuBufferData.BscanBuffer  => BscanBuffer;
        IReadOnlyList<AscanBuffer> IGpuBufferData.SscanBuffer  => SscanBuffer;
        IReadOnlyList<CscanBuffer> IGpuBufferData.CscanBuffer  => CscanBuffer;
        long[] IGpuBufferData.Positions_ScanAxis => Positions_ScanAxis;

        /// <summary>
        /// Comparing with null and storing null is an atomic read: the stored value never changes,
        /// and the current owner is returned.
        /// </summary>
        public  string   Owner => Interlocked.CompareExchange(ref _owner, null, null);
        public  int   Positions_ScanAxis_Count { get; set; }
        public  IGpuBufferHeader BufferHeader { get; set; }

        internal GpuBufferData(IGpuBufferAllocator alloc, int scanAxisMaxCount)
        {
            _creator = alloc.GetType().Name;
            _owner = _creator;
            _allocator = alloc;

            TfmEndBuffer = new List<TfmBuffer>();
            TfmTopBuffer = new List<TfmBuffer>();
            TfmSideBuffer = new List<TfmBuffer>();

            BscanBuffer = new List<AscanBuffer>();
            SscanBuffer = new List<AscanBuffer>();

            CscanBuffer = new List<CscanBuffer>();

            Positions_ScanAxis = new long[scanAxisMaxCount];

        }

        //-------------------------- IGpuBufferData ----------------------------
        public  IReadOnlyList<TfmDescriptor> TfmDescriptors { get; set; }
        public  IReadOnlyList<PaDescriptor>  PaDescriptors  { get; set; }

        //----------------------------- Methods --------------------------------
        public bool IsValid()
        {
            return Owner != _creator;
        }

        /// <summary>
        /// Only Height and the counters are reset, not the array contents or BufferHeader. Release
        /// runs last so the set is already cleared before another caller can dequeue it. A second
        /// Recycle before the set is reused throws, because Release finds the set already queued.
        /// </summary>
        public void Recycle()
        {
            foreach (var buffer in TfmEndBuffer)
            {
                buffer.Height = 0;
            }
            foreach (var buffer in TfmTopBuffer)
            {
                buffer.Height = 0;
            }
            foreach (var buffer in TfmSideBuffer)
            {
                buffer.Height = 0;
            }

            foreach (var buffer in BscanBuffer)
            {
                buffer.Height = 0;
            }
            foreach (var buffer in SscanBuffer)
            {
                buffer.Height = 0;
            }

            foreach (var buffer in CscanBuffer)
            {
                buffer.Height = 0;
            }

            Positions_ScanAxis_Count = 0;
            TfmDescriptors = null;
            PaDescriptors = null;

            _allocator.Release(this);
        }

        //------------------------- IGpuBufferData ----------------------------
        public string Acquire(string newOwner)
        {
            if (!IsValid())
            {
                throw new System.InvalidOperationException("This buffer has been recycled.  You can not acquired a recycled buffer");
            }

            return Interlocked.Exchange(ref _owner, newOwner);
        }

        /// <summary>
        /// Mirror of Acquire: only a free set may be claimed, and the previous owner, which is the
        /// creator name, is returned.
        /// </summary>
        internal string PutIntoUse(string newOwner)
        {
            if (IsValid())
            {
                throw new System.InvalidOperationException("This buffer has not been recycled.  It is not available for reuse yet");
            }
            return Interlocked.Exchange(ref _owner, newOwner);
        }

    }
}
