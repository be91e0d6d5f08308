using System;
using Minoza.Model.Data;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// The linkers of the zoom and pan of the groups, by axis type.
    /// </summary>
    internal interface IZoomAndPanLinkerCollection : IDisposable
    {
        /// <summary>
        /// Gets the linker of an axis type.
        /// </summary>
        bool TryGet(AxisType axisType, out IAxisTypeZoomAndPanLinker linker);

        /// <summary>
        /// Links the zoom and pan of a group in every linker.
        /// </summary>
        void Add(IZooms zooms);

        /// <summary>
        /// Unlinks the zoom and pan of a group from every linker.
        /// </summary>
        void Remove(IZooms zooms);

        /// <summary>
        /// Unlinks all the groups from every linker.
        /// </summary>
        void Clear();
    }
}
