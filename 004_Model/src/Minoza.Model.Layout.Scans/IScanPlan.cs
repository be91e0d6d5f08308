using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Probe;
using Minoza.Model.Specimen;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// The scan plan: the specimen, the weld, the probes and the formations seen from a perspective.
    /// </summary>
    public interface IScanPlan
    {
        /// <summary>
        /// Gets the display axes of the plan.
        /// </summary>
        IDisplayAxisCollection DisplayAxes { get; }

        /// <summary>
        /// Gets the point of view on the specimen.
        /// </summary>
        IValueProperty<Perspective> Perspective { get; }

        /// <summary>
        /// Gets whether the perspective follows the inspection.
        /// </summary>
        bool AdjustPerspectiveAutomatically { get; }

        /// <summary>
        /// Gets the palette of the amplitude of the total focusing method zone of influence.
        /// </summary>
        IValueProperty<IPalette> TFMZoneOfInfluenceAmplitudePalette { get; }

        /// <summary>
        /// Gets the kind of part inspected.
        /// </summary>
        PartType PartType { get; }

        /// <summary>
        /// Gets the solid of the specimen.
        /// </summary>
        ITransformableSpecimenSolid SpecimenSolid { get; }

        /// <summary>
        /// Gets the solid of the weld.
        /// </summary>
        ITransformableWeldSolid WeldSolid { get; }

        /// <summary>
        /// Gets the custom weld overlay.
        /// </summary>
        ICustomWeldOverlay CustomWeldOverlay { get; }

        /// <summary>
        /// Gets the specimen.
        /// </summary>
        ISpecimen Specimen { get; }

        /// <summary>
        /// Gets the scan offset of the probe of the current group.
        /// </summary>
        INumericProperty<double> ScanOffset { get; }

        /// <summary>
        /// Gets the probe solids shown.
        /// </summary>
        IChoiceProperty<IProbeSolids> ProbeSolidsSelector { get; }

        /// <summary>
        /// Gets the visualization of the formation of each group.
        /// </summary>
        IObservableReadOnlyDictionary<uint, IFormationVisualization> FormationVisualization { get; }

        /// <summary>
        /// Gets the scan orientation on a pipe.
        /// </summary>
        ScanOrientation ScanOrientation { get; }

        /// <summary>
        /// Gets whether the plan follows the current group.
        /// </summary>
        bool UseCurrentGroup { get; }

        /// <summary>
        /// Gets the zoom of the plan.
        /// </summary>
        IMultiAxisZoom Zoom { get; }

        /// <summary>
        /// Gets whether the plan zooms on its content by itself.
        /// </summary>
        bool IsZoomedAutomatically { get; }
    }
}
