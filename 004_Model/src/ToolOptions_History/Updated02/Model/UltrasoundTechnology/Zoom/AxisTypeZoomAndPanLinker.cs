/*
 * Links the zoom and pan of one axis type across several zoom sets through a shared linker. Adding
 * a set first checks that the set has a zoom and pan for that axis. It then copies the linker's
 * current state into it, unless the linker is empty, and only after that joins it to the linker,
 * so a new member takes on the group's view.
 */
using System;
using BaseUtil.Net.Extensions;
using Minoza.Model.Data;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal sealed class AxisTypeZoomAndPanLinker : IAxisTypeZoomAndPanLinker, IDisposable
    {
        private readonly AxisType _axisTypeToLink;
        private readonly IZoomPanLinker _linker;

        public AxisTypeZoomAndPanLinker(AxisType axisTypeToLink, IZoomPanLinker linker)
        {
            linker.ThrowIfNull(nameof(linker));

            _axisTypeToLink = axisTypeToLink;
            _linker = linker;
        }

        public void Add(IZooms zooms)
        {
            EnsureCanLink(zooms);

            var zoomPan = zooms.GetZoomPan(_axisTypeToLink);
            SynchronizeIfNeeded(zoomPan);
            _linker.Add(zoomPan);
        }

        public void Remove(IZooms zooms)
        {
            var zoomPan = zooms.GetZoomPan(_axisTypeToLink);
            _linker.Remove(zoomPan);
        }

        public void Clear()
        {
            _linker.Clear();
        }

        /// <summary>
        /// The linker passed to the constructor is owned here and is disposed together with this
        /// object.
        /// </summary>
        public void Dispose()
        {
            _linker.Dispose();
        }

        public IZoomPan LinkedZoomPan => _linker;

        private void EnsureCanLink(IZooms zooms)
        {
            zooms.ThrowIfNull(nameof(zooms));

            if (zooms.GetZoomPan(_axisTypeToLink) == null)
                throw new ArgumentException($"Received {nameof(IZooms)} does not contains {nameof(IZoomPan)} definition for {_axisTypeToLink} type.");
        }

        private void SynchronizeIfNeeded(IZoomPan zoomPan)
        {
            // An empty linker has no state to copy, and a zoom pan equal to the linker already
            // matches it.
            if (_linker.IsEmpty) return;
            if (zoomPan.Equals(_linker)) return;

            zoomPan.CopyFrom(_linker);
        }
    }
}
