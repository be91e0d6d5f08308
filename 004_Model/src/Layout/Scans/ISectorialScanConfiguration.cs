/*
 * Defines what a sectorial scan view reads from the model. It gives the view a target group and a
 * choice of current group, A-scan start and range in both programmed and displayed forms, and a
 * percentage mode. It also carries display toggles, the specimen part type and plate thickness,
 * two beam-formation positioning providers, palettes and a GPU destination. Cursor objects are
 * built on request through Try methods, so a caller must check the returned bool before using the
 * out value.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.DataComponent;
using Minoza.Model.Data;
using Minoza.Model.Display.Palette;
using Minoza.Model.Inspection;
using Minoza.Model.Layout.Data;
using Minoza.Model.Position;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Scans
{
    internal interface ISectorialScanConfiguration : IScanConfiguration
    {
        IInternalGroup TargetGroup { get; }

        IChoiceProperty<IGroup> CurrentGroup { get; }

        /// <summary>
        /// The programmed start and range sit next to the plain AScanStart and AScanRange below as
        /// separate numeric properties, so a view can read either pair.
        /// </summary>
        INumericProperty<double> ProgrammedAScanStart { get; }

        INumericProperty<double> ProgrammedAScanRange { get; }

        INumericProperty<double> AScanStart { get; }

        INumericProperty<double> AScanRange { get; }

        IValueProperty<double> PercentageMode { get; }

        IValueProperty<IContext> CurrentContext { get; }

        ITransformableWeldSolid WeldSolid { get; }

        ICustomWeldOverlay CustomWeldOverlay { get; }

        IValueProperty<bool> ShowCenterLine { get; }

        IValueProperty<bool> ShowWeld { get; }

        IValueProperty<bool> ShowLegs { get; }

        IValueProperty<bool> ShowMultipleLegs { get; }

        IValueProperty<bool> ShowCursors { get; }

        IValueProperty<bool> ShowCursorValues { get; }

        IValueProperty<bool> ShowGates { get; }

        IValueProperty<PartType> PartType { get; }

        IValueProperty<double> PlateThickness { get; }

        IValueProperty<bool> ZoomingModeStatus { get; }

        /// <summary>
        /// Model-level provider. The next member has the same role but is typed against the
        /// Minoza.BusinessCore interface.
        /// </summary>
        IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider { get; }

        /// <summary>
        /// The full namespace qualifier picks the BusinessCore type, not a model-namespace type of
        /// the same name.
        /// </summary>
        Minoza.BusinessCore.IAngleCorrectedBeamFormationPositioningProvider BusinessAngleCorrectedBeamFormationPositioningProvider { get; }

        IPalettesState PalettesState { get; }

        ISpecimen Specimen { get; }

        IInternalInspection Inspection { get; }

        EmptyCyclePublisher EmptyCyclePublisher { get; }

        bool IsTCG { get; }

        /// <summary>
        /// Try pattern: false means no pair was made for this axis, and positionPair should then be
        /// ignored.
        /// </summary>
        bool TryCreateCursorPositionPair(AxisType axisType, out IPositionPairWithDelta positionPair);

        bool TryCreateDataCursorPosition(AxisType axisType, out IPositionAccessor positionAccessor);

        IGpuDestination GpuDestination { get; }
    }
}
