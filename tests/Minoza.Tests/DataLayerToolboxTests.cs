/*
 * Exercises the data-layer toolbox on its own, without the model: a raw cycle built from a parsed
 * layout and a clone of its descriptor, the GPU buffer pool and its owners, conversion of samples
 * to amplitudes, rectangle intersection, and the HAL text dump. Each test builds its own objects
 * from the shared Layout array, so no test depends on another's state. The expected counts are
 * worked out from the two layout strings, so they must be worked out again whenever Layout
 * changes.
 */
using System;
using System.IO;
using System.Linq;
using Minoza.DataComponent;
using Minoza.DataLayerToolbox.Data;
using Minoza.DataLayerToolbox.GpuBufferAllocator;
using Minoza.DataLayerToolbox.HsgUtils;
using Minoza.DataLayerToolbox.RAWCycleData.File;
using Minoza.DataLayerToolbox.RawCycleData;
using Minoza.Example;
using Xunit;

namespace Minoza.Tests
{
    public class DataLayerToolboxTests
    {
        /// <summary>
        /// Parsed once and only read by the tests. The assertions treat the first string as two
        /// A-scans of 64 samples with three C-scan entries each. They treat the second as one
        /// A-scan of 32 samples with three C-scan entries and a 4 by 16 TFM grid. That gives 2 + 1
        /// = 3 A-scans, 2×3 + 3 = 9 C-scan descriptors and 4×16 = 64 TFM points.
        /// </summary>
        private static readonly Group[] Layout = Program.ParseLayout(new[] { "2,64,3", "1,32,3,4,16" }).ToArray();

        [Fact]
        public void T1_BuildsARawCycleForTheLayoutAndClonesItsDescriptor()
        {
            // The cycle id passed here is read back from the cycle's Information.
            var cycle = new RawCycleDataBuilder(Layout).CreateRawCycle(7);

            Assert.Equal(7ul, cycle.Information.CycleId);
            Assert.Equal(3, cycle.Descriptor.AscanDescriptors.TotalCount);
            Assert.Equal(9, cycle.Descriptor.CscanDescriptors.TotalCount);
            Assert.Equal(new[] { 64, 64, 32 }, cycle.AscanAmplitude16.DiscreteMemoryZones.Select(z => z.Count));
            // Sample 5 of each zone is expected to equal that zone's position, 0, 1 and 2, which
            // also checks that the zones keep layout order.
            Assert.Equal(new short[] { 0, 1, 2 }, cycle.AscanAmplitude16.DiscreteMemoryZones.Select(z => z[5]));
            Assert.Equal(4 * 16, cycle.TfmAmplitudeNormalized.TotalCount);
            // More TFM points than a 16-bit index can count.
            Assert.Equal(40000, new RawCycleDataBuilder(Program.ParseLayout(new[] { "1,32,3,1,40000" })).CreateRawCycle(1).TfmAmplitudeNormalized.TotalCount);
            // Grouping per context is expected to give one zone per A-scan, three here, because
            // every context of this layout has three gates.
            Assert.Equal(3, cycle.RawCscanPerContext().DiscreteMemoryZones.Count);

            // The clone must first carry the same first descriptor in every zone.
            var clone = RawCycleDescriptorImpl.Factory.CloneFrom(cycle.Descriptor);
            Assert.Equal(cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones.Select(z => z[0]),
                         clone.AscanDescriptors.DiscreteMemoryZones.Select(z => z[0]));
            // Overwriting an entry of the clone must leave the source's first descriptor at its
            // 64-sample capacity, so the clone cannot share the source's zone storage.
            clone.AscanDescriptors.DiscreteMemoryZones[0][0] = default;
            Assert.Equal(64u, cycle.Descriptor.AscanDescriptors.DiscreteMemoryZones[0][0].SampleCapacity);
        }

        [Fact]
        public void T1_ContextsWithoutThreeGatesCannotBeGroupedPerContext()
        {
            var cycle = new RawCycleDataBuilder(Program.ParseLayout(new[] { "2,16,2" })).CreateRawCycle(1);

            // Assert.Throws matches the exact type, so the grouping must throw a plain Exception,
            // not a subclass, for this layout, whose contexts have two gates.
            Assert.Throws<Exception>(() => cycle.RawCscanPerContext());
        }

        [Fact]
        public void T2_BuffersAreAcquiredRecycledAndReleasedWithTheirOwners()
        {
            // A pool of two buffers. The 10 scales each buffer's C-scan storage, so one buffer's
            // amplitudes total (2×3 + 3) × 10 = 90 for this layout.
            var allocator = new GpuBufferAllocator(Layout, 2, 10);
            var first = allocator.Acquire("bscan");
            var second = allocator.Acquire("cscan");

            // With both buffers out, Acquire returns null instead of throwing or growing the pool.
            Assert.Null(allocator.Acquire("late"));
            // Owners are listed in the order the buffers were acquired.
            Assert.Equal(new[] { "bscan", "cscan" }, allocator.CurrentBuffersOwners());
            Assert.Equal((2 * 3 + 3) * 10, first.CscanBuffer.Sum(b => b.Amplitudes.Length));
            // Acquiring a buffer that is already held returns the current owner's name and keeps
            // that owner.
            Assert.Equal("bscan", first.Acquire("export"));

            // Recycling hands the buffer back to its pool and updates both the available count and
            // the owner list. From then on the buffer refuses Acquire until the pool hands it out
            // again.
            first.Recycle();
            Assert.Equal(1, allocator.AvailableCount);
            Assert.Equal(new[] { "cscan" }, allocator.CurrentBuffersOwners());
            Assert.Throws<InvalidOperationException>(() => first.Acquire("again"));

            // The pool hands back the recycled instance itself, so whoever held it before must
            // stop using it after Recycle.
            Assert.Same(first, allocator.Acquire("reused"));
            Assert.Equal(2, allocator.UsedCount);
        }

        [Fact]
        public void T2_ReleasingABufferNotInUseOrOfAnotherPoolIsRefused()
        {
            var allocator = new GpuBufferAllocator(Layout, 2, 4);
            // Taken from a separate one-buffer pool, so it never belonged to allocator.
            var other = new GpuBufferAllocator(Layout, 1, 4).Acquire("stranger");
            var buffer = allocator.Acquire("view");
            allocator.Release(buffer);

            // The second release of the same buffer is refused because the first release already
            // returned it. Releasing a foreign buffer gives a different message.
            Assert.Contains("not actually in use", Assert.Throws<InvalidOperationException>(() => allocator.Release(buffer)).Message);
            Assert.Contains("belong", Assert.Throws<InvalidOperationException>(() => allocator.Release(other)).Message);
        }

        [Fact]
        public void T3_SignedAndUnsignedSamplesConvertToAmplitudes()
        {
            // A signed range of -128..127 is mapped onto ±100. After rounding to three places,
            // -129 (just below the range) is expected to give the low end -100, -1 to give 0, and
            // 127 to give 100.
            var signed = SampleConverter.CreateNewFromIntervals(new IntInterval(-128, 127), new FloatInterval(-100, 100));
            var unsigned = SampleConverter.CreateNewFromIntervals(new IntInterval(0, 200), new FloatInterval(0, 100));

            Assert.Equal(new[] { -100f, 0f, 100f }, signed.ToFloat(new short[] { -129, -1, 127 }).Select(v => (float)Math.Round(v, 3)));
            // The range 0..200 is mapped onto 0..100, so the midpoint 100 gives 50.
            Assert.Equal(50f, unsigned.ToFloat(100));
        }

        [Fact]
        public void T3_ZoneRectanglesIntersect()
        {
            // Each rectangle is given as two pairs of bounds. The expected results keep the larger
            // lower bound and the smaller upper bound of each pair, so intersecting with (5, 20,
            // 2, 30) gives (5, 10, 2, 10).
            var zone = new ZoneRect(0, 10, 0, 10);

            Assert.Equal(new ZoneRect(5, 10, 2, 10), zone.Intersection(new ZoneRect(5, 20, 2, 30)));
            // Disjoint rectangles give ZoneRect.Empty, not an inverted rectangle.
            Assert.Equal(ZoneRect.Empty, zone.Intersection(new ZoneRect(11, 20, 0, 10)));
            // A rectangle of zero width, with both bounds at 3, does not count as intersecting.
            Assert.False(zone.IntersectsWith(new ZoneRect(3, 3, 0, 10)));
            // Bounds are exclusive: a rectangle that only shares an edge does not intersect.
            Assert.False(zone.IntersectsWith(new ZoneRect(10, 20, 0, 10)));
        }

        [Fact]
        public void T4_DumpsTheHalStateIntoTheGivenFile()
        {
            // The GUID folder is never created here, so the dump must create the missing directory
            // before the file can be read back.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "hal.txt");

            new HALDumper().Dump(path);

            // Only the header at the start of the dump text is checked.
            Assert.StartsWith("HAL diagnostic dump", File.ReadAllText(path));
        }
    }
}
