/*
 * Round-trips raw cycle files. FileJobs and the builders write cycles into .odat files, with
 * historical or encoder placement, and into .ovd files, which are then read back position by
 * position and compared with what was written. Other tests check the size arithmetic of OdatFile
 * and of X3FileDiskSpace against a stubbed free-space reporter. They also replay positions through
 * RawCycleFileDataSource and its position collections, and feed RawCycleDataConsistencyValidator
 * cycles whose descriptor comes from a different layout. Every test that builds cycles uses the
 * shared Layout, and every written file gets its own temporary folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Minoza.DataAbstraction.RAWCycleDataFile;
using Minoza.DataAbstraction.RawCycleFile;
using Minoza.DataComponent;
using Minoza.DataComponent.RawCycleStream;
using Minoza.DataLayerToolbox.RawCycleData;
using Minoza.Example;
using Xunit;

namespace Minoza.Tests
{
    public class RawCycleFileTests
    {
        /// <summary>
        /// Parsed once and only read, so each cycle and size in these tests is measured against the
        /// same layout.
        /// </summary>
        private static readonly List<Group> Layout = Program.ParseLayout(new[] { "2,32,3", "0,0,0,2,8" });

        private static string NewPath()
        {
            var folder = Path.Combine(Path.GetTempPath(), "minoza-tests", Guid.NewGuid().ToString("N"));
            // Each call makes a new folder, so tests never share or overwrite a data file; the
            // .ovd tests swap the extension on this path.
            Directory.CreateDirectory(folder);
            return Path.Combine(folder, "data.odat");
        }

        [Fact]
        public void F1_F2_HistoricalFileWrapsAroundAndReadsBackOldestFirst()
        {
            var path = NewPath();
            var written = FileJobs.Write(path, false, new long[] { 4 }, 6, Layout);

            using (var file = FileJobs.OpenForReading(path))
            {
                Assert.Equal(RawCycleStreamMode.ReadOnly, file.StreamMode);
                Assert.Equal(new[] { 0L, 1, 2, 3 }, file.GetAllPositions().Select(p => p.Index[0]));
                foreach (var position in file.GetAllPositions())
                {
                    Assert.Equal(PositionStatus.Existing, file.ReadAt(position, out var cycle));
                    Assert.True(FileJobs.AreEqual(written[position], cycle));
                }
                // Cycle ids 0 and 1 were overwritten when the 4-position patch wrapped, so
                // position 0 now holds the oldest cycle kept, id 2.
                Assert.Equal(2ul, written[new Position(0)].Information.CycleId);
                // A position past the patch reads as New here, whereas the encoder file in the
                // next test reports OutOfRange.
                Assert.Equal(PositionStatus.New, file.ReadAt(new Position(9), out _));
                // The version is passed by reference to each section read, starting from the
                // helper's setup version.
                var version = FileJobs.SetupVersion;
                // The business setup section comes back as UTF-8 XML bytes.
                Assert.StartsWith("<BusinessSetup", System.Text.Encoding.UTF8.GetString(file.ReadBusinessSetup(ref version)));
                Assert.Equal(4, file.ReadPreview(ref version).Length);
            }
        }

        [Fact]
        public void F1_F2_EncoderFileReadsEveryPositionBackAndRefusesOutsideThePatch()
        {
            var path = NewPath();
            // Encoder placement over a 3 × 2 patch: 6 positions from (0, 0) to (2, 1).
            var written = FileJobs.Write(path, true, new long[] { 3, 2 }, 0, Layout);

            using (var file = FileJobs.OpenForReading(path))
            {
                Assert.Equal(new Position(0, 0), file.GetPositionMin());
                Assert.Equal(RawCycleDataPlacementType.Encoder, file.DataPlacement);
                Assert.Equal(new Position(2, 1), file.GetPositionMax());
                Assert.Equal(6, file.GetAllPositions().Count);
                foreach (var position in written.Keys)
                {
                    Assert.Equal(PositionStatus.Existing, file.ReadAt(position, out var cycle));
                    Assert.True(FileJobs.AreEqual(written[position], cycle));
                }
                // Scan index 3 lies outside the 0 to 2 range, so the read fails and leaves the
                // cycle null.
                Assert.Equal(PositionStatus.OutOfRange, file.ReadAt(new Position(3, 0), out var none));
                Assert.Null(none);
                Assert.Equal(2, file.GetDescriptors().Single().AscanDescriptors.TotalCount);
                // The file is open read-only, so appending fails; Assert.Throws passes only for an
                // exception of exactly type Exception, not a subclass.
                Assert.Throws<Exception>(() => file.WriteNext(written.Values.First()));
            }
        }

        [Fact]
        public void F1_RewritingAPositionReplacesItsCycleAndChangesTheChecksum()
        {
            var path = NewPath();
            var builder = new RawCycleDataBuilder(Layout);
            var file = new OdatFile();
            // This file is not in a using block; SaveAndClose finishes it before it is reopened.
            file.Create(path, FileMode.Create, RawCycleDataPlacementType.Encoder);
            file.SetPatchSize(new Size(2, 2));
            Assert.Equal(PositionStatus.New, file.WriteAt(new Position(1, 1), FileJobs.CreateCycle(builder, 1)));
            // A second write to the same position reports Existing and replaces the first cycle,
            // so reading finds one position holding id 2.
            Assert.Equal(PositionStatus.Existing, file.WriteAt(new Position(1, 1), FileJobs.CreateCycle(builder, 2)));
            // Scan index 2 is outside the 2 × 2 patch, so nothing is written.
            Assert.Equal(PositionStatus.Invalid, file.WriteAt(new Position(2, 0), FileJobs.CreateCycle(builder, 3)));
            file.SaveAndClose();

            using (var read = FileJobs.OpenForReading(path))
            {
                Assert.Single(read.GetAllPositions());
                read.ReadAt(new Position(1, 1), out var cycle);
                Assert.Equal(2ul, cycle.Information.CycleId);
                Assert.NotEqual(0u, read.ComputeChecksumOnData());
            }
        }

        [Fact]
        public void F3_DataSectionSizeGrowsWithTheCyclesAndTheFileSizeBoundsThem()
        {
            var one = OdatFile.DataSectionSizeInBytesFor(1, Layout);
            var hundred = OdatFile.DataSectionSizeInBytesFor(101, Layout);
            // The section size grows linearly, so 100 extra cycles divided by 100 give the cost of
            // one cycle.
            var perCycle = (hundred - one) / 100;

            // A section with no cycles therefore costs one - perCycle, the fixed part every
            // section carries.
            Assert.Equal(one - perCycle, OdatFile.DataSectionSizeInBytesFor(0, Layout));
            // 1024 bytes beyond the other sections hold no whole cycle once the fixed part is
            // taken.
            Assert.Equal(0, OdatFile.RawCycleCountForTotalFileSizeInBytes(OdatFile.SizeInBytesForOtherSections + 1024, Layout));
            // With 10 MiB the fixed part is taken off and the rest is divided by the cycle size,
            // rounding down by integer division.
            Assert.Equal((10 * 1024 * 1024 - (one - perCycle)) / perCycle,
                         OdatFile.RawCycleCountForTotalFileSizeInBytes(OdatFile.SizeInBytesForOtherSections + 10 * 1024 * 1024, Layout));
        }

        /// <summary>
        /// Stub reporter that returns Free for any path, so each step below sets the free space it
        /// needs.
        /// </summary>
        private sealed class Disk : X3FileDiskSpace.IHardDiskSpaceReporter
        {
            public long Free;

            public long GetAvailableSpaceOnDisk(string filePathName) => Free;
        }

        [Fact]
        public void F3_DiskSpaceAdjustsThePatchToTheFreeSpaceOrRefusesIt()
        {
            var request = new Size(100000, 4);
            var disk = new Disk { Free = 10L * 1024 * 1024 * 1024 };
            var space = new X3FileDiskSpace(disk);

            // With 10 GiB free the request fits unchanged, so no adjusted patch is given, and
            // 100000 × 4 is sized as 100000 cycles.
            space.Compute("/data/file.odat", Layout, request);
            Assert.Null(space.AdjustedPatchSize);
            Assert.Equal(OdatFile.DataSectionSizeInBytesFor(100000, Layout), space.DataSectionSizeInBytes);
            // An index count that is not a whole number of cycles is rounded up, as the recommended patch is.
            space.Compute("/data/file.odat", Layout, new Size(1000, 5));
            // 1000 × 5 is sized as 2000 cycles, twice the 1000 that 1000 × 4 would give.
            Assert.Equal(OdatFile.DataSectionSizeInBytesFor(2000, Layout), space.DataSectionSizeInBytes);

            // With 80 MiB above the space kept free, the file is held to at most 40 MiB: the index
            // size 4 is kept and the scan size shrinks below the requested 100000.
            disk.Free = X3FileDiskSpace.FreeDiskSpaceToKeep + 2 * 40L * 1024 * 1024;
            space.Compute("/data/file.odat", Layout, request);
            Assert.Equal(4, space.AdjustedPatchSize[1]);
            Assert.InRange(space.AdjustedPatchSize[0], 1, 99999);
            Assert.True(space.TotalFileSizeInBytes <= 40L * 1024 * 1024);

            // With only the kept space free no file fits, so both the total size and the adjusted
            // scan size are 0.
            disk.Free = X3FileDiskSpace.FreeDiskSpaceToKeep;
            space.Compute("/data/file.odat", Layout, request);
            Assert.Equal(0, space.TotalFileSizeInBytes);
            Assert.Equal(0, space.AdjustedPatchSize[0]);
        }

        [Fact]
        public void F4_OvdFileReadsBackTheCyclesWrittenAtEachPosition()
        {
            var path = NewPath().Replace(".odat", ".ovd");
            // Writes an .ovd file over a 3 × 2 patch; the same size is given again when opening
            // it.
            var written = FileJobs.WriteOvd(path, new long[] { 3, 2 }, Layout);

            using (var file = FileJobs.OpenOvd(path, new long[] { 3, 2 }))
            {
                Assert.Equal(written.Keys, file.GetAllPositions());
                foreach (var position in written.Keys)
                {
                    // OVD reads report Success rather than Existing as for .odat files, and they
                    // are compared with the OVD equality helper.
                    Assert.Equal(PositionStatus.Success, file.ReadAt(position, out var cycle));
                    Assert.True(FileJobs.AreEqualInOvd(written[position], cycle));
                }
                var descriptor = file.GetDescriptors().Single();
                // The single descriptor keeps the C-scan count of the written cycles.
                Assert.Equal(written.Values.First().Descriptor.CscanDescriptors.TotalCount, descriptor.CscanDescriptors.TotalCount);
                Assert.Equal(new Position(2, 1), file.GetPositionMax());
            }
        }

        [Fact]
        public void F4_AnOvdCellNeverWrittenIsEmpty()
        {
            var path = NewPath().Replace(".odat", ".ovd");
            var builder = new RawCycleDataBuilder(Layout);
            var file = new OvdFile();
            // Continuous placement with 4 cells, of which only cell 1 is written.
            file.Create(path, FileMode.Create, RawCycleDataPlacementType.Continuous);
            file.SetPatchSize(new Size(4));
            file.WriteAt(new Position(1), FileJobs.CreateCycle(builder, 1));
            file.SaveAndClose();

            using (var read = FileJobs.OpenOvd(path, new long[] { 4 }))
            {
                Assert.Equal(PositionStatus.Success, read.ReadAt(new Position(1), out _));
                // A cell never written reads as EmptyCell rather than failing.
                Assert.Equal(PositionStatus.EmptyCell, read.ReadAt(new Position(2), out _));
            }
        }

        [Fact]
        public void F5_PlaysABoxASparseSetAndTheBoxInReverse()
        {
            var path = NewPath();
            FileJobs.Write(path, true, new long[] { 3, 2 }, 0, Layout);
            using (var file = FileJobs.OpenForReading(path))
            using (var source = new RawCycleFileDataSource(file))
            {
                file.GetPatchSize();
                var box = source.CreateBoxPositionCollection(new Position(1, 0), new Position(2, 1));
                // The expected values show ids following 2 × scan + index, so the box from (1, 0)
                // to (2, 1) runs along the scan first: (1, 0), (2, 0), (1, 1), (2, 1) give 2, 4,
                // 3, 5.
                Assert.Equal(new ulong[] { 2, 4, 3, 5 }, FileJobs.Play(source, box).Select(r => r.Item2));

                var sparse = source.CreatePositionCollection(new[] { new Position(2, 1), new Position(0, 0) });
                // A sparse set plays in the order given rather than sorted: (2, 1) first, then (0,
                // 0).
                Assert.Equal(new ulong[] { 5, 0 }, FileJobs.Play(source, sparse).Select(r => r.Item2));

                ((IBidirectionalPositionCollection)box).DefaultEnumeratorIsReversed = true;
                // Reversing the box plays the same four positions backwards, last first.
                Assert.Equal(new[] { new Position(2, 1), new Position(1, 1), new Position(2, 0), new Position(1, 0) },
                             FileJobs.Play(source, box).Select(r => r.Item1));
            }
        }

        [Fact]
        public void F5_APositionSetEnumeratesForOneClientAtATime()
        {
            // Both ends are included, so 0 to 3 gives four positions.
            var positions = new SimplePositionCollection(new Position(0), new Position(3));
            using (var first = positions.GetEnumerator())
            {
                // A second enumerator while the first is still alive throws; once the first is
                // disposed, Count can enumerate again.
                Assert.Throws<NotSupportedException>(() => positions.GetEnumerator());
            }
            Assert.Equal(4, positions.Count());
        }

        [Fact]
        public void F6_ValidatorAcceptsABuiltCycleAndRejectsOneThatDisagreesWithItsDescriptor()
        {
            var validator = new RawCycleDataConsistencyValidator();
            var builder = new RawCycleDataBuilder(Layout);
            // A cycle built from the layout whose descriptor it carries passes without exception.
            validator.Validate(builder.CreateRawCycle(1));

            var cycle = builder.CreateRawCycle(2);
            // The descriptor now comes from a layout that differs in one number, so the data and
            // the descriptor no longer agree.
            cycle.Descriptor = new RawCycleDataBuilder(Program.ParseLayout(new[] { "2,33,3", "0,0,0,2,8" })).GetDescriptor();
            Assert.Throws<InvalidDataException>(() => validator.Validate(cycle));

            var fewer = builder.CreateRawCycle(3);
            fewer.Descriptor = new RawCycleDataBuilder(Program.ParseLayout(new[] { "1,32,3", "0,0,0,2,8" })).GetDescriptor();
            // A descriptor from a layout that differs in its first number makes the validator name
            // AscanData in its message.
            Assert.Contains("AscanData", Assert.Throws<InvalidDataException>(() => validator.Validate(fewer)).Message);
        }
    }
}
