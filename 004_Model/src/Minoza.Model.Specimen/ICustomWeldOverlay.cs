using System;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Workflow;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A weld overlay read from a DXF file and placed on the part.
    /// </summary>
    public interface ICustomWeldOverlay
    {
        /// <summary>
        /// Occurs when the overlay or its placement changed.
        /// </summary>
        event EventHandler ValueChanged;

        /// <summary>
        /// Gets the segments of the overlay.
        /// </summary>
        IObservableReadOnlyList<ISegment> Segments { get; }

        /// <summary>
        /// Gets the transformation placing the overlay.
        /// </summary>
        IValueProperty<TransformationMatrix> TransformationMatrix { get; }

        /// <summary>
        /// Gets the thickness of the part.
        /// </summary>
        double SpecimenThickness { get; }

        /// <summary>
        /// Gets the width of the overlay.
        /// </summary>
        INumericProperty<double> Width { get; }

        /// <summary>
        /// Gets the thickness of the overlay.
        /// </summary>
        INumericProperty<double> Thickness { get; }

        /// <summary>
        /// Gets the translation along X.
        /// </summary>
        INumericProperty<double> TranslateX { get; }

        /// <summary>
        /// Gets the translation along Y.
        /// </summary>
        INumericProperty<double> TranslateY { get; }

        /// <summary>
        /// Gets the translation along Z.
        /// </summary>
        INumericProperty<double> TranslateZ { get; }

        /// <summary>
        /// Gets the rotation angle.
        /// </summary>
        INumericProperty<double> RotationAngle { get; }

        /// <summary>
        /// Gets the scale.
        /// </summary>
        INumericProperty<double> Scale { get; }

        /// <summary>
        /// Gets whether a valid overlay is loaded.
        /// </summary>
        IValueProperty<bool> HaveValidOverlay { get; }

        /// <summary>
        /// Gets whether the views zoom on the overlay.
        /// </summary>
        IValueProperty<bool> UseCustomOverlayAutoZoom { get; }

        /// <summary>
        /// Reads the overlay from a DXF file.
        /// </summary>
        /// <param name="dxfFilename">The file.</param>
        /// <returns>The result of the reading.</returns>
        DxfResult TryBuildFromDxfFile(string dxfFilename);

        /// <summary>
        /// Flips the overlay horizontally.
        /// </summary>
        void FlipHorizontal();

        /// <summary>
        /// Flips the overlay vertically.
        /// </summary>
        void FlipVertical();

        /// <summary>
        /// Resets the placement of the overlay.
        /// </summary>
        void ResetTransform();

        /// <summary>
        /// Removes the overlay.
        /// </summary>
        void ResetOverlay();
    }
}
