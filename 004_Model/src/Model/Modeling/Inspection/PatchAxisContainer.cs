/*
 * Builds one merged scan axis and one merged index axis from the patch axes of several groups, and
 * exposes each through a model axis that handles zoom and pan. SetGroupIds swaps new source axes
 * into both merged axes and then calls UpdateZoomPan(true); Update only calls
 * UpdateZoomPan(false). The source axes come from lazy iterators, so group lookups by id run only
 * when Swap enumerates them.
 */
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.Model.Generic;
using Minoza.Model.Data;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;
using System;
using System.Collections.Generic;
using Minoza.BusinessCore;

namespace Minoza.Model.Inspection
{
    internal sealed class PatchAxisContainer : IDisposable, IPatchAxisContainer, IMergedAxisUpdater
    {
        /// <summary>
        /// Both merged axes are created with UnitType.IndexLinear and live as long as this
        /// container; SetGroupIds replaces their contents instead of creating new ones.
        /// </summary>
        private readonly MergedAxis _mergedScanAxis = new MergedAxis(UnitType.IndexLinear);
        private readonly MergedAxis _mergedIndexAxis = new MergedAxis(UnitType.IndexLinear);
        private readonly ModelAxis _modelScanAxis;
        private readonly ModelAxis _modelIndexAxis;
        private readonly IGroupCollectionQueries _groupCollectionQueries;
        private readonly IChoiceValue<IGroup> _currentGroupAccessor;

        public IModelAxis Scan
        {
            get 
            { 
                return _modelScanAxis;
            }
        }

        public IModelAxis Index
        {
            get 
            { 
                return _modelIndexAxis;
            }
        }

        public PatchAxisContainer(
            IGroupCollectionQueries groupCollectionQueries, 
            IChoiceValue<IGroup> currentGroupAccessor, 
            IZoomAvailabilityRules zoomAvailabilityRules)
        {
            if (groupCollectionQueries == null)
            {
                throw new ArgumentNullException("groupCollectionQueries");
            }
            if (currentGroupAccessor == null)
            {
                throw new ArgumentNullException("currentGroupAccessor");
            }

            _groupCollectionQueries = groupCollectionQueries;
            _currentGroupAccessor = currentGroupAccessor;

            // Each model axis keeps a reference to its merged axis, so contents swapped in later
            // are seen through Scan and Index without rebuilding the wrappers.
            _modelScanAxis = new ModelAxis(_mergedScanAxis, zoomAvailabilityRules, AxisType.Scan);
            _modelIndexAxis = new ModelAxis(_mergedIndexAxis, zoomAvailabilityRules, AxisType.Index);
        }

        /// <summary>
        /// Each model axis is disposed before its merged axis is cleared.
        /// </summary>
        public void Dispose()
        {
            _modelScanAxis.Dispose();
            _mergedScanAxis.Clear();
            _modelIndexAxis.Dispose();
            _mergedIndexAxis.Clear();
        }

        public void SetGroupIds(IEnumerable<uint> ids, bool includeCurrentGroup)
        {
            // The ids sequence is enumerated once for the scan axes and again for the index axes,
            // so it must give the same ids both times; the current group is also read separately
            // in each pass.
            IEnumerable<IReadOnlyAxis> scanAxes = GetScanAxes(ids, includeCurrentGroup);
            _mergedScanAxis.Swap(scanAxes);
            // Zoom and pan are updated only after Swap, so they are computed from the new set of
            // axes.
            _modelScanAxis.UpdateZoomPan(true);

            IEnumerable<IReadOnlyAxis> indexAxes = GetIndexAxes(ids, includeCurrentGroup);
            _mergedIndexAxis.Swap(indexAxes);
            _modelIndexAxis.UpdateZoomPan(true);
        }

        public void Update()
        {
            _modelScanAxis.UpdateZoomPan(false);
            _modelIndexAxis.UpdateZoomPan(false);
        }

        /// <summary>
        /// Yields the scan axis of each listed group in order, then the current group's axis last
        /// when requested. Duplicates are kept: with ids {3} and current group 3, group 3's axis is
        /// yielded twice.
        /// </summary>
        private IEnumerable<IReadOnlyAxis> GetScanAxes(IEnumerable<uint> groupIds, bool includeCurrentGroup)
        {
            foreach (uint id in groupIds)
            {
                IInternalGroup group = _groupCollectionQueries.GetById(id);
                yield return group.InternalPatch.ScanAxis;
            }

            if (includeCurrentGroup)
            {
                uint id = _currentGroupAccessor.Value.ID;
                IInternalGroup group = _groupCollectionQueries.GetById(id);
                yield return group.InternalPatch.ScanAxis;
            }
        }

        /// <summary>
        /// Mirrors GetScanAxes in the same order but yields each patch's IndexAxis, so entries in
        /// the two merged axes line up by group.
        /// </summary>
        private IEnumerable<IReadOnlyAxis> GetIndexAxes(IEnumerable<uint> groupIds, bool includeCurrentGroup)
        {
            foreach (uint id in groupIds)
            {
                IInternalGroup group = _groupCollectionQueries.GetById(id);
                yield return group.InternalPatch.IndexAxis;
            }

            if (includeCurrentGroup)
            {
                uint id = _currentGroupAccessor.Value.ID;
                IInternalGroup group = _groupCollectionQueries.GetById(id);
                yield return group.InternalPatch.IndexAxis;
            }
        }
    }
}
