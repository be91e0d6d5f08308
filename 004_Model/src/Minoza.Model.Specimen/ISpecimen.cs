using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The inspected specimen: its part (plate, pipe or bar), its material and its weld.
    /// </summary>
    public interface ISpecimen : IDisposable
    {
        /// <summary>
        /// Occurs when the part or its configuration changed.
        /// </summary>
        event EventHandler ConfigurationChanged;

        /// <summary>
        /// Gets the kind of part.
        /// </summary>
        IChoiceProperty<PartType> PartType { get; }

        /// <summary>
        /// Gets the material chosen.
        /// </summary>
        IChoiceProperty<IMaterial> Material { get; }

        /// <summary>
        /// Gets the material of the part.
        /// </summary>
        IMaterial CurrentMaterial { get; }

        /// <summary>
        /// Gets the plate.
        /// </summary>
        IPlate Plate { get; }

        /// <summary>
        /// Gets the pipe.
        /// </summary>
        IPipe Pipe { get; }

        /// <summary>
        /// Gets the bar.
        /// </summary>
        IBar Bar { get; }

        /// <summary>
        /// Gets the solid of the part.
        /// </summary>
        ITransformableSpecimenSolid Geometry2 { get; }

        /// <summary>
        /// Gets the solid of the weld.
        /// </summary>
        ITransformableWeldSolid WeldGeometry { get; }

        /// <summary>
        /// Gets the custom weld overlay.
        /// </summary>
        ICustomWeldOverlay CustomWeldOverlay { get; }

        /// <summary>
        /// Gets whether the plate stands for a pipe.
        /// </summary>
        bool IsPlateForPipe { get; }

        /// <summary>
        /// Gets whether the part has a weld.
        /// </summary>
        bool HasWeld { get; }

        /// <summary>
        /// Gets the weld of the part, or null.
        /// </summary>
        IWeld Weld { get; }

        /// <summary>
        /// Gets whether the part is scanned along its axis.
        /// </summary>
        /// <returns>True for an axial scan.</returns>
        bool IsAxial();

        /// <summary>
        /// Gets whether the part is of a kind and, for a pipe or a bar, scanned in a direction.
        /// </summary>
        /// <param name="partType">The kind of part.</param>
        /// <param name="scanOrientation">The scan direction, null for a plate.</param>
        /// <returns>True when both match.</returns>
        bool ArePartTypeAndScanOrientationEquals(PartType partType, ScanOrientation? scanOrientation);

        /// <summary>
        /// Gets the scan direction of a pipe or a bar.
        /// </summary>
        /// <returns>The direction, null for a plate.</returns>
        ScanOrientation? GetScanOrientation();
    }
}
