using System;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// A solid placed by a transformation, with its contours seen from the top, the side and the end.
    /// </summary>
    public interface ITransformableSolid : IDisposable
    {
        /// <summary>
        /// Gets the solid.
        /// </summary>
        IValueProperty<ISolid> Solid { get; }

        /// <summary>
        /// Gets the contour seen from the top.
        /// </summary>
        IValueProperty<IContour> Top { get; }

        /// <summary>
        /// Gets the contour seen from the side.
        /// </summary>
        IValueProperty<IContour> Side { get; }

        /// <summary>
        /// Gets the contour seen from the end.
        /// </summary>
        IValueProperty<IContour> End { get; }

        /// <summary>
        /// Gets the transformation placing the solid.
        /// </summary>
        IValueProperty<TransformationMatrix> TransformationMatrix { get; }
    }
}
