using System;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// A zoom and pan state that keeps other zoom and pan states the same as itself.
    /// </summary>
    internal interface IZoomPanLinker : IZoomPan, IDisposable
    {
        /// <summary>
        /// Gets whether no zoom and pan state is linked.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Links a zoom and pan state.
        /// </summary>
        void Add(IZoomPan zoomPan);

        /// <summary>
        /// Unlinks a zoom and pan state.
        /// </summary>
        void Remove(IZoomPan zoomPan);

        /// <summary>
        /// Unlinks all the zoom and pan states.
        /// </summary>
        void Clear();
    }
}
