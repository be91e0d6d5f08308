/*
 * Resolves a zoom identifier to the zoom object that drives it. Three sources are checked in
 * order: the Scan and Index zooms taken from the patch axis container, the shared zooms of the
 * optional linker collection, then the group's own Zooms. The Index axis skips the external zoom
 * when the inspection type is Index. The listing methods merge the same sources: each linked and
 * external zoom once, then every group's zoom for the remaining axis types, plus palette zooms
 * where asked. Until SetLinkers is given a collection, no zoom is linked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal class ZoomPanProvider : IZoomPanProvider
    {
        private readonly IGroupCollectionQueries _groupsQueries;
        private readonly IReadOnlyChoiceProperty<InspectionType> _inspectionType;
        /// <summary>
        /// Filled once at construction. The same Scan and Index zoom objects serve every group.
        /// </summary>
        private readonly IReadOnlyDictionary<AxisType, IZoomPan> _externalInstances;
        /// <summary>
        /// Null until SetLinkers is called; null is treated as having no linkers.
        /// </summary>
        private IZoomAndPanLinkerCollection _linkerCollection;

        public ZoomPanProvider(IGroupCollectionQueries groupsQueries, IPatchAxisContainer patchAxisContainer, IReadOnlyChoiceProperty<InspectionType> inspectionType)
        {
            groupsQueries.ThrowIfNull(nameof(groupsQueries));
            patchAxisContainer.ThrowIfNull(nameof(patchAxisContainer));
            inspectionType.ThrowIfNull(nameof(inspectionType));
            _groupsQueries = groupsQueries;
            _inspectionType = inspectionType;

            _externalInstances = new Dictionary<AxisType, IZoomPan>
            {
                {AxisType.Scan, patchAxisContainer.Scan.Zoom},
                {AxisType.Index, patchAxisContainer.Index.Zoom}
            };
        }

        public void SetLinkers(IZoomAndPanLinkerCollection linkerCollection)
        {
            _linkerCollection = linkerCollection;
        }

        public IEnumerable<IZoomPan> GetAll()
        {
            // Example with only Time linked: the list gets the linked Time zoom, the external Scan
            // and Index zooms, then every group's zooms for the other axis types and every
            // palette. Unlike Get, this listing always uses the external Index zoom, whatever the
            // inspection type.
            IReadOnlyDictionary<AxisType, IZoomPan> linkedInstances = GetLinkedInstances();
            List<IZoomPan> zoomPans = linkedInstances.Values.ToList();
            zoomPans.AddRange(_externalInstances.Values);

            // The union of both key sets, so an axis that is both linked and external is excluded
            // from the group pass only once.
            AxisType[] axisTypeToIgnore = linkedInstances.Keys.Union(_externalInstances.Keys).ToArray();
            IEnumerable<IZoomPan> groupZoomPans = GetAllGroupInstancesBut( axisTypeToIgnore);
            zoomPans.AddRange(groupZoomPans);

            return zoomPans;
        }

        /// <summary>
        /// Same sources as GetAll, but palette zooms are left out.
        /// </summary>
        public IEnumerable<IZoomPan> GetAllDataZoomPan()
        {
            IReadOnlyDictionary<AxisType, IZoomPan> linkedInstances = GetLinkedInstances();
            List<IZoomPan> zoomPans = linkedInstances.Values.ToList();
            zoomPans.AddRange(_externalInstances.Values);

            AxisType[] axisTypeToIgnore = linkedInstances.Keys.Union(_externalInstances.Keys).ToArray();
            IEnumerable<IZoomPan> groupZoomPans = GetAllAxisTypeGroupInstancesBut(axisTypeToIgnore);
            zoomPans.AddRange(groupZoomPans);

            return zoomPans;
        }

        public IEnumerable<IZoomPan> GetAllPaletteZoomPan()
        {
            return GetAllPaletteTypeGroupInstances();
        }

        public IZoomPan Get(ZoomPanIdentifier identifier)
        {
            identifier.EnsureValid();

            IZoomPan zoomPan;
            // The external zoom wins over a linked one. A linker for Scan or Index would take
            // effect only for Index while the inspection type is Index.
            if (GetCheckForExternalZoomPan(identifier) && TryGetExternalZoomPan(identifier, out zoomPan))
            {
                return zoomPan;
            }

            if (TryGetLinkedZoomPan(identifier, out zoomPan))
            {
                return zoomPan;
            }
            IInternalGroup group;
            bool groupFound = _groupsQueries.TryGetById(identifier.GroupIdentifier, out group);
            // An unknown group yields null rather than throwing. SetZoomAndPan and ResetZoomAndPan
            // in ZoomCommand treat that as a no-op.
            if (!groupFound)
            {
                return null;
            }
            zoomPan = GetZoomPan(group.Zooms, identifier);

            return zoomPan;
        }

        private bool GetCheckForExternalZoomPan(ZoomPanIdentifier identifier)
        {
            // Only the Index axis during an Index inspection bypasses the patch's zoom. It then
            // resolves to a linked zoom or the group's zoom.
            if (identifier.AxisType.HasValue && identifier.AxisType.Value == AxisType.Index &&
                _inspectionType.Value == InspectionType.Index)
            {
                return false;
            }
            return true;
        }

        private bool TryGetExternalZoomPan(ZoomPanIdentifier identifier, out IZoomPan zoomPan)
        {
            if (identifier.AxisType.HasValue)
            {
                // Only Scan and Index have entries, so every other axis type returns false.
                return _externalInstances.TryGetValue(identifier.AxisType.Value, out zoomPan);
            }
            zoomPan = null;
            return false;
        }

        private bool TryGetLinkedZoomPan(ZoomPanIdentifier identifier, out IZoomPan zoomPan)
        {
            // Palette identifiers have no axis type and are never linked.
            if (!identifier.AxisType.HasValue || _linkerCollection == null)
            {
                zoomPan = null;
                return false;
            }

            IAxisTypeZoomAndPanLinker axisTypeLinker;
            if (!_linkerCollection.TryGet(identifier.AxisType.Value, out axisTypeLinker))
            {
                zoomPan = null;
                return false;
            }

            zoomPan = axisTypeLinker.LinkedZoomPan;
            return true;
        }

        private IZoomPan GetZoomPan(IZooms zooms, ZoomPanIdentifier identifier)
        {
            // An identifier without an axis type is taken as a palette identifier.
            // PaletteType.Value throws InvalidOperationException if neither is set.
            if (identifier.AxisType.HasValue)
            {
                return zooms.GetZoomPan(identifier.AxisType.Value);
            }
            else
            {
                return zooms.GetZoomPan(identifier.PaletteType.Value);
            }
        }

        private IReadOnlyDictionary<AxisType, IZoomPan> GetLinkedInstances()
        {
            var linkedInstances = new Dictionary<AxisType, IZoomPan>();
            if (_linkerCollection == null)
            {
                return linkedInstances;
            }

            // Every AxisType value is offered. The linker collection decides which ones are
            // linked.
            foreach (AxisType axisType in Enum.GetValues(typeof(AxisType)))
            {
                IAxisTypeZoomAndPanLinker axisTypeLinker;
                if (_linkerCollection.TryGet(axisType, out axisTypeLinker))
                {
                    linkedInstances.Add(axisType, axisTypeLinker.LinkedZoomPan);
                }
            }
            return linkedInstances;
        }

        private IEnumerable<IZoomPan> GetAllGroupInstancesBut(AxisType[] axisTypesToIgnore)
        {
            var zoomPans = new List<IZoomPan>();

            IEnumerable<IZoomPan> axisTypeZoomPans = GetAllAxisTypeGroupInstancesBut(axisTypesToIgnore);
            zoomPans.AddRange(axisTypeZoomPans);

            IEnumerable<IZoomPan> paletteZoomPans = GetAllPaletteTypeGroupInstances();
            zoomPans.AddRange(paletteZoomPans);

            return zoomPans;
        }

        private IEnumerable<IZoomPan> GetAllAxisTypeGroupInstancesBut(AxisType[] axisTypesToIgnore)
        {
            var zoomPans = new List<IZoomPan>();

            // EnumUtils.GetAllValuesBut yields every axis type not in the given array.
            foreach (AxisType axisType in EnumUtils.GetAllValuesBut(axisTypesToIgnore))
            {
                IEnumerable<IZoomPan> axisTypeZoomPans = GetAllGroupsZoomPan(axisType);
                zoomPans.AddRange(axisTypeZoomPans);
            }

            return zoomPans;
        }

        private IEnumerable<IZoomPan> GetAllPaletteTypeGroupInstances()
        {
            var zoomPans = new List<IZoomPan>();

            foreach (PaletteType paletteType in EnumUtils.GetAllValues<PaletteType>())
            {
                IEnumerable<IZoomPan> paletteZoomPans = GetAllGroupsZoomPan(paletteType);
                zoomPans.AddRange(paletteZoomPans);
            }

            return zoomPans;
        }

        private IEnumerable<IZoomPan> GetAllGroupsZoomPan(AxisType type)
        {
            // Lazy, but the callers' AddRange enumerates it right away, so the groups are read at
            // call time.
            foreach (IInternalGroup group in _groupsQueries.GetAll())
            {
                yield return group.Zooms.GetZoomPan(type);
            }
        }

        private IEnumerable<IZoomPan> GetAllGroupsZoomPan(PaletteType type)
        {
            foreach (IInternalGroup group in _groupsQueries.GetAll())
            {
                yield return group.Zooms.GetZoomPan(type);
            }
        }
    }
}
