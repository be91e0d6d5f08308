/*
 * Re-applies the zoom availability rules to every group's zooms. Each group yields one entry for
 * each axis type except Scan and one for each palette type. An entry pairs the rule's answer with
 * the group's zoom and its identifier. The entries are collected once. A first pass resets,
 * through the no-playback command, the zooms that are zoomable but are about to be disabled. A
 * second pass writes the new zoomable flag wherever it differs. The passes must run in that order,
 * because once its flag is off a ZoomPan refuses Reset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal sealed class ZoomAvailabilityUpdater : IZoomAvailabilityUpdater
    {
        /// <summary>
        /// Enumerated afresh on every update, so the groups it yields at call time are the ones
        /// processed.
        /// </summary>
        private readonly IEnumerable<IInternalGroup> _groups;
        private readonly IZoomCommand _noPlaybackZoomCommand;
        private readonly IZoomAvailabilityRules _zoomAvailabilityRules;

        public ZoomAvailabilityUpdater(
            IEnumerable<IInternalGroup> groups,
            IZoomCommand noPlaybackZoomCommand,
            IZoomAvailabilityRules zoomAvailabilityRules)
        {
            if (groups == null)
            {
                throw new ArgumentNullException(nameof(groups));
            }

            if (noPlaybackZoomCommand == null)
            {
                throw new ArgumentNullException(nameof(noPlaybackZoomCommand));
            }

            if (zoomAvailabilityRules == null)
            {
                throw new ArgumentNullException(nameof(zoomAvailabilityRules));
            }

            _groups = groups;
            _noPlaybackZoomCommand = noPlaybackZoomCommand;
            _zoomAvailabilityRules = zoomAvailabilityRules;
        }

        public void UpdateAllZoomsAvailability()
        {
            // The lazy query calls the rules. Materializing it once makes both passes work on the
            // same rule answers and the same zoom objects.
            List<ZoomPanAvailabilityInfo> availabilityInfos = EnumerateZoomPanAvailabilityInfos().ToList();

            // Resetting must come first. After UpdateZoomsAvailability clears a flag,
            // ZoomPan.Reset throws, and ZoomCommand.ResetZoomAndPan skips non-zoomable zooms, so
            // the old factors would stay.
            ResetZooms(availabilityInfos);
            UpdateZoomsAvailability(availabilityInfos);
        }

        private IEnumerable<ZoomPanAvailabilityInfo> EnumerateZoomPanAvailabilityInfos()
        {
            IEnumerable<ZoomPanAvailabilityInfo> axisZoomPanAvailabilityInfos =
                _groups.SelectMany(EnumerateAxisZoomPanAvailabilityInfos);

            IEnumerable<ZoomPanAvailabilityInfo> palettezoomPanAvailabilityInfos =
                _groups.SelectMany(EnumeratePaletteZoomPanAvailabilityInfo);

            // Union compares entries by the struct's default value equality, so an entry is
            // dropped only if all three of its fields match one already yielded.
            return axisZoomPanAvailabilityInfos.Union(palettezoomPanAvailabilityInfos);
        }

        private IEnumerable<ZoomPanAvailabilityInfo> EnumerateAxisZoomPanAvailabilityInfos(IInternalGroup group)
        {
            IZooms zooms = group.Zooms;

            // Scan is skipped, so each group's scan-axis zoom keeps the zoomable flag that Zooms
            // gave it at construction.
            foreach (AxisType axisType in EnumUtils.GetAllValuesBut(new[] { AxisType.Scan }))
            {
                bool isAvailable = _zoomAvailabilityRules.IsAvailable(axisType);
                IZoomPan zoomPan = zooms.GetZoomPan(axisType);
                var identifier = ZoomPanIdentifier.Create(group.ID, axisType);
                yield return new ZoomPanAvailabilityInfo(isAvailable, zoomPan, identifier);
            }
        }

        private IEnumerable<ZoomPanAvailabilityInfo> EnumeratePaletteZoomPanAvailabilityInfo(IInternalGroup group)
        {
            IZooms zooms = group.Zooms;

            foreach (PaletteType paletteType in Enum.GetValues(typeof(PaletteType)))
            {
                bool isAvailable = _zoomAvailabilityRules.IsAvailable(paletteType);
                IZoomPan zoomPan = zooms.GetZoomPan(paletteType);
                var identifier = ZoomPanIdentifier.Create(group.ID, paletteType);
                yield return new ZoomPanAvailabilityInfo(isAvailable, zoomPan, identifier);
            }
        }

        private void ResetZooms(IEnumerable<ZoomPanAvailabilityInfo> availabilityInfos)
        {
            var identifiers = new List<ZoomPanIdentifier>();

            foreach (ZoomPanAvailabilityInfo info in availabilityInfos)
            {
                bool avalaible = info.IsAvailable;
                IZoomPan zoomPan = info.ZoomPan;

                // Example: the rule now says false while the zoom is still zoomable, so it is
                // queued for reset. Zooms already non-zoomable are not queued, since they cannot
                // be reset.
                bool nowUnavailable = !avalaible && zoomPan.IsZoomable.Value;
                if (nowUnavailable)
                {
                    identifiers.Add(info.Identifier);
                }
            }

            // Called even with an empty list, in which case nothing is reset.
            _noPlaybackZoomCommand.ResetMultipleZoomAndPan(identifiers);
        }

        private static void UpdateZoomsAvailability(IEnumerable<ZoomPanAvailabilityInfo> availabilityInfos)
        {
            foreach (ZoomPanAvailabilityInfo info in availabilityInfos)
            {
                IZoomPan zoomPan = info.ZoomPan;
                var newZoomableValue = info.IsAvailable;
                // A zoom being switched off was already reset by the first pass. Switching a zoom
                // on leaves its factors as they are.
                if (zoomPan.IsZoomable.Value != newZoomableValue)
                {
                    zoomPan.SetZoomable(newZoomableValue);
                }
            }
        }

        /// <summary>
        /// Snapshot for one group and one axis or palette type: the rule's answer, that group's
        /// zoom, and the identifier used to reset it by command.
        /// </summary>
        private struct ZoomPanAvailabilityInfo
        {
            public readonly bool IsAvailable;
            public readonly IZoomPan ZoomPan;
            public readonly ZoomPanIdentifier Identifier;

            public ZoomPanAvailabilityInfo(bool isAvailable, IZoomPan zoomPan, ZoomPanIdentifier identifier)
            {
                IsAvailable = isAvailable;
                ZoomPan = zoomPan;
                Identifier = identifier;
            }
        }
    }
}
