/*
 * Computes how large an X3 file may be, given the drive holding it and the groups each cycle
 * carries. Compute estimates usable space as half of the free space left after a reserve, capped
 * at a maximum file size. If the requested patch fits, it is kept; otherwise the cycle count that
 * fits is obtained from OdatFile and the patch is shrunk to match. Results land in three
 * properties; any failure sets both sizes to zero and the adjusted patch to an empty size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Minoza.DataComponent;
using Minoza.DataComponent.RawCycleStream;
using Minoza.DataLayerToolbox.RawCycleData;

namespace Minoza.DataAbstraction.RawCycleFile
{
    public class X3FileDiskSpace
    {
        /// <summary>
        /// Space available to ScanCtrl to perform operations
        /// </summary>
        public const long FreeDiskSpaceToKeep = 200L * 1024 * 1024; //200MB

        /// <summary>
        /// Apparent maximum file size for NTFS
        /// </summary>
        public const long MaximumFileSizeAllowed = 3L * 1024 * 1024 * 1024; // 3Gb

        /// <summary>
        /// Testers need at least 10 cycles in their file
        /// </summary>
        public const long MinimumCycleInFile = 10; //10 Samples

        /// <summary>
        /// When set, this replaces the DriveInfo lookup in GetAvailableSpaceOnDisk.
        /// </summary>
        private IHardDiskSpaceReporter _forTestOnly = null;

        private Size _requestedSize;
        /// <summary>
        /// Sum of A-scan count plus TFM column count over all groups; the index-axis size is
        /// handled in multiples of it.
        /// </summary>
        private long _contextCountForOneCycle;

        private List<Group> _groups;

        public long DataSectionSizeInBytes { get; private set; }

        public long TotalFileSizeInBytes { get; private set; }

        /// <summary>
        /// Null when the request fits, an empty size of matching dimension on error, otherwise the
        /// reduced patch.
        /// </summary>
        public Size AdjustedPatchSize { get; private set; }

        public X3FileDiskSpace(IHardDiskSpaceReporter forTestOnly = null)
        {
            _forTestOnly = forTestOnly;
        }

        public void Compute(string currentFilename, List<Group> groups, Size requestPatchSize)
        {
            // An empty request or no groups is treated as an error with zero sizes.
            if (requestPatchSize.IsEmpty() || groups.Count == 0)
            {
                SetError(requestPatchSize.Dimension);
                return;
            }

            long usableSpaceOnDisk = GetUsableSpaceOnDisk(currentFilename);
            // The cap applies after the halving, e.g. 10 GB free gives about 4.9 GB usable, which
            // is then limited to 3 GB.
            usableSpaceOnDisk = System.Math.Min(MaximumFileSizeAllowed, usableSpaceOnDisk);

            if (usableSpaceOnDisk <= 0)
            {
                // no hard disk space, cannot continue...
                SetError(requestPatchSize.Dimension);
                return;
            }

            _groups = groups;
            _requestedSize = requestPatchSize;
            _contextCountForOneCycle = GetContextCountForOneCycle(groups);
            // Zero contexts would make the cycle-count division in GetCycleCountForSize divide by
            // zero, so it is reported as an error here.
            if (_contextCountForOneCycle <= 0)
            {
                // no context 
                SetError(requestPatchSize.Dimension);
                return;
            }

            long dataSectionSize = OdatFile.DataSectionSizeInBytesFor(GetCycleCountForSize(_requestedSize), groups);
            // The same fixed amount is added to the data section at the end of Compute, so both
            // totals are built the same way.
            long totalFileSize = dataSectionSize + 24117248;

            if (totalFileSize <= usableSpaceOnDisk)
            {
                // everything is fine, no need to work on request
                DataSectionSizeInBytes = dataSectionSize;
                TotalFileSizeInBytes = totalFileSize;
                AdjustedPatchSize = null;
                return;
            }

            // compute number of cycle that can be stored
            long totalCycleCount = OdatFile.RawCycleCountForTotalFileSizeInBytes(usableSpaceOnDisk, groups);

            // Ten cycles or fewer counts as an error even though some data would fit.
            if (totalCycleCount <= MinimumCycleInFile)
            {
                // not enough cycle for a useful file
                SetError(requestPatchSize.Dimension);
                return;
            }

            // readapt desired size accprding to dimension
            // throws an exception of PatchSIze is invalid (0,0);
            AdjustedPatchSize = GetRecommendedPatchSizeFor(totalCycleCount);

            // compute required space for the cycle
            long totalCycleInPatchSize = GetCycleCountForSize(AdjustedPatchSize);
            // The data section is recomputed from the rounded patch, which can hold fewer cycles
            // than totalCycleCount.
            DataSectionSizeInBytes = OdatFile.DataSectionSizeInBytesFor(totalCycleInPatchSize, groups);
            TotalFileSizeInBytes = DataSectionSizeInBytes + 24117248;
        }

        private void SetError(PositionDimension dim)
        {
            DataSectionSizeInBytes = 0;
            TotalFileSizeInBytes = 0;
            AdjustedPatchSize = dim == PositionDimension.OneD ? new Size(0) : new Size(0, 0);
        }


        private long GetUsableSpaceOnDisk(string filePathName)
        {
            // Example: 1000 MB free gives (1000 - 200) / 2 = 400 MB; less than 200 MB free gives
            // 0, which Compute treats as an error.
            return System.Math.Max((GetAvailableSpaceOnDisk(filePathName) 
                                    - FreeDiskSpaceToKeep) / 2, 0);
        }

        private long GetAvailableSpaceOnDisk(string filePathName)
        {
            if (_forTestOnly != null)
            {
                return _forTestOnly.GetAvailableSpaceOnDisk(filePathName);
            }

            var driver = new DriveInfo(Path.GetPathRoot(filePathName));
            if (driver.IsReady)
            {
                return driver.AvailableFreeSpace;
            }

            // A drive that is not ready reports no space, so Compute ends in the error state.
            return 0;
        }

        private Size GetRecommendedPatchSizeFor(long totalCycleCount)
        {
            if (_requestedSize.Dimension == PositionDimension.OneD)
            {
                // throws if Size is (0)
                return new Size(totalCycleCount);
            }

            var scanCount = _requestedSize[1];
            if (scanCount <= 0)
            {
                throw new Exception("There should be enough space here for at least one cycle");
            }

            // we have to adjust to a multiple of _scanCount
            long quotient;
            // The requested index-axis size is rounded up to whole cycles: 10 with 4 contexts per
            // cycle gives 3 cycles, i.e. 12 cells.
            long rem = System.Math.DivRem(scanCount, _contextCountForOneCycle, out quotient);
            if (rem > 0)
            {
                quotient++;
            }

            quotient = System.Math.Max(quotient, 1);
            // Remaining cycles are spread over the scan axis: 300 cycles over 3 cycles per row
            // give 100 scan cells, so the result is (100, 12).
            long cycleCount = totalCycleCount / quotient;
            if (cycleCount <= 0)
            {
                throw new Exception("There should be enough space here for at least one cycle");
            }
            return new Size(cycleCount, quotient * _contextCountForOneCycle);
        }

        private static long GetContextCountForOneCycle(List<Group> groups)
        {
            long ret = 0;
            foreach (var group in groups)
            {
                ret += group.AscanCount;
                ret += group.TfmColumnCount;
            }

            return ret;
        }

        private long GetCycleCountForSize(Size size)
        {
            if (size.Dimension == PositionDimension.OneD)
            {
                return size[0];
            }

            var scanCount = size[1];
            if (scanCount <= 0)
            {
                return 0;
            }

            var cycleCount = size[0];
            if (cycleCount <= 0)
            {
                return 0;
            }

            // Ceiling division of the second dimension by the context count, at least 1, times the
            // first dimension: (50, 10) with 4 contexts gives 3 × 50 = 150 cycles.
            return System.Math.Max((scanCount + _contextCountForOneCycle - 1) / _contextCountForOneCycle, 1) * cycleCount;
        }

        /// <summary>
        /// Lets tests supply free-space values in place of a real drive.
        /// </summary>
        public interface IHardDiskSpaceReporter
        {
            long GetAvailableSpaceOnDisk(string filePathName);
        }
    }
}
