/*
 * Manages a fixed pool of GPU buffer sets that are all built in the constructor for the given
 * groups. Every set stays in the master list, and free sets wait in a concurrent queue. Acquire
 * dequeues a set and stamps its owner. A set's Recycle calls Release, which checks membership,
 * hands ownership back to the allocator name and re-queues the set. When the queue is empty,
 * Acquire returns null rather than allocating.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Minoza.DataComponent;
using Minoza.DataLayerToolbox.RawCycleData;

namespace Minoza.DataLayerToolbox.GpuBufferAllocator
{
// ReSharper disable once InconsistentNaming
    public class GpuBufferAllocator : IGpuBufferAllocator
    {
        //-------------------- Fields and Properties ---------------------------
        private List<GpuBufferData> _everything;
        /// <summary>
        /// Holds the same instances as the master list, but only those that are currently free.
        /// </summary>
        private ConcurrentQueue<GpuBufferData> _available;

        public int MaxCount => _everything.Count;
        public int AvailableCount => _available.Count;
        public int UsedCount => MaxCount - AvailableCount;
        public int CycleMaxCountInBunch { get; private set; }

        //--------------------------- Methods ----------------------------------
        public GpuBufferAllocator(IReadOnlyList<Group> groups,
                                  int                 bufferCount,
                                  int                 cycleCountInBunch)
        {
            CycleMaxCountInBunch = cycleCountInBunch;

            _everything = new List<GpuBufferData>();
            // A bufferCount of zero leaves the pool empty, so every Acquire returns null.
            for (int i = 0;
                 i < bufferCount;
                 i++)
            {
                _everything.Add(AllocateOneBuffer(groups: groups,
                                                  cycleCountInBunch: cycleCountInBunch));
            }

            _available = new ConcurrentQueue<GpuBufferData>(_everything);
        }

        /// <summary>
        /// Lists owners of sets in use only; free sets carry the creator name and are skipped by
        /// IsValid.
        /// </summary>
        public List<string> CurrentBuffersOwners()
        {
            var owners = new List<string>();

            foreach (var buffer in _everything)
            {
                if (buffer.IsValid())
                {
                    owners.Add(buffer.Owner);
                }
            }

            return owners;
        }

        public IGpuBufferData Acquire(string owner)
        {
            GpuBufferData acquired = null;
            _available.TryDequeue(out acquired);
            acquired?.PutIntoUse(owner);
            return acquired;
        }

        public void Release(IGpuBufferData tfmBuffer)
        {
            // Matching is by reference, so only sets created by this allocator pass.
            var data = _everything.Find(item => (tfmBuffer == item));
            if (data == null)
            {
                throw new InvalidOperationException("This buffer does't belong to this allocator");
            }
            // A set already in the free queue means it is being released a second time, so the
            // call throws instead of queuing it twice.
            foreach (var buffer in _available)
            {
                if (tfmBuffer == buffer)
                {
                    throw new InvalidOperationException("This buffer is not actually in use");
                }
            }

            // The owner string must equal the allocator's type name, which each set stored as its
            // creator. That makes IsValid false again, so PutIntoUse accepts the set on the next
            // Acquire.
            data?.Acquire("GpuBufferAllocator");
            _available.Enqueue(data);
        }

        private static TfmBuffer AllocateOneTfmBuffer(int size)
        {
            var buffer = new TfmBuffer();
            buffer.Amplitudes = new ushort[size];
            return buffer;
        }

        private static AscanBuffer AllocateOneAscanBuffer(int size)
        {
            var buffer = new AscanBuffer();
            buffer.Amplitudes = new short[size];
            return buffer;
        }

        private static CscanBuffer AllocateOneCscanBuffer(int size)
        {
            var buffer = new CscanBuffer();
            buffer.Amplitudes = new byte[size];
            return buffer;
        }

        /// <summary>
        /// Adds one entry per group to each list, in group order, so a list index equals the group
        /// index. For 64 columns of 67 points and 10 cycles per bunch, the end buffer holds 4288
        /// values, the top buffer 640 and the side buffer 670.
        /// </summary>
        private GpuBufferData AllocateOneBuffer(IReadOnlyList<Group> groups,
                                                int cycleCountInBunch)
        {
            var data = new GpuBufferData(alloc: this,
                                         scanAxisMaxCount: cycleCountInBunch);
            foreach (var group in groups)
            {
                data.TfmEndBuffer.Add(item: AllocateOneTfmBuffer(group.TfmPointCountPerColumn *
                                                                 group.TfmColumnCount));

                data.TfmTopBuffer.Add(item: AllocateOneTfmBuffer(group.TfmColumnCount *
                                                                 cycleCountInBunch));

                data.TfmSideBuffer.Add(item: AllocateOneTfmBuffer(group.TfmPointCountPerColumn *
                                                                  cycleCountInBunch));

                data.BscanBuffer.Add(item: AllocateOneAscanBuffer(group.AscanPointCount *
                                                                  cycleCountInBunch));

                data.SscanBuffer.Add(item: AllocateOneAscanBuffer(group.AscanPointCount *
                                                                  group.AscanCount));

                data.CscanBuffer.Add(item: AllocateOneCscanBuffer(group.CscanCountPerAscan *
                                                                  group.AscanCount *
                                                                  cycleCountInBunch));
            }
            
            return data;
        }
    }
}
