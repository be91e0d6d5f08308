/*
 * Holds one zoom and pan linker per axis type and passes each group's zooms to all of them. Add,
 * Remove and Clear go to every registered linker. A zooms object added before a linker is
 * registered is never handed to that later linker.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.Data;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// The linkers of the zoom and pan of the groups, by axis type.
    /// </summary>
    internal sealed class ZoomAndPanLinkerCollection : IZoomAndPanLinkerCollection
    {
        private readonly Dictionary<AxisType, IAxisTypeZoomAndPanLinker> _linkers = new Dictionary<AxisType, IAxisTypeZoomAndPanLinker>();

        /// <summary>
        /// Adds the linker of an axis type.
        /// </summary>
        public void AddLinker(AxisType axisType, IAxisTypeZoomAndPanLinker linker)
        {
            if (linker == null)
            {
                throw new ArgumentNullException(nameof(linker));
            }

            // A second linker for the same axis type makes Dictionary.Add throw ArgumentException,
            // so each axis type has at most one linker.
            _linkers.Add(axisType, linker);
        }

        /// <inheritdoc />
        public bool TryGet(AxisType axisType, out IAxisTypeZoomAndPanLinker linker)
        {
            return _linkers.TryGetValue(axisType, out linker);
        }

        /// <inheritdoc />
        public void Add(IZooms zooms)
        {
            foreach (IAxisTypeZoomAndPanLinker linker in _linkers.Values)
            {
                linker.Add(zooms);
            }
        }

        /// <inheritdoc />
        public void Remove(IZooms zooms)
        {
            foreach (IAxisTypeZoomAndPanLinker linker in _linkers.Values)
            {
                linker.Remove(zooms);
            }
        }

        /// <inheritdoc />
        public void Clear()
        {
            foreach (IAxisTypeZoomAndPanLinker linker in _linkers.Values)
            {
                linker.Clear();
            }
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Only linkers that implement IDisposable are disposed. The dictionary is then
            // emptied, so later calls reach no linker.
            foreach (IAxisTypeZoomAndPanLinker linker in _linkers.Values)
            {
                (linker as IDisposable)?.Dispose();
            }

            _linkers.Clear();
        }
    }
}
