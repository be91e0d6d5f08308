/*
 * A configuration bound to one target group. On top of the usual group, context, palette, cursor
 * and specimen settings, it adds a sound-path positioning provider, the inspection, the state
 * machine, a patch axis container, a GPU destination and a scan position. Cursor position objects
 * are returned directly, not through a success flag.
 */
using Minoza.Model.Display;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout.Cursors;
using Minoza.Model.Layout.Data;
using BtColor = BaseUtil.Net.Value.Presentation.Color;
using BtPresentation = BaseUtil.Net.Value.Presentation;
using Minoza.Model.Position;
using Minoza.Model.Inspection;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.Layout.Scans
{
    internal interface IBScanConfiguration : IScanConfiguration
    {

        UltrasoundTechnology.IInternalGroup TargetGroup { get; }
        BtPresentation.IChoiceProperty<UltrasoundTechnology.IGroup> CurrentGroup { get; }

        BtPresentation.IValueProperty<UltrasoundTechnology.IContext> CurrentContext { get; }
        BtPresentation.IChoiceProperty<UltrasoundTechnology.UltrasoundCorrectionType> GroupUltrasoundCorrectionType { get; }

        UltrasoundTechnology.IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider { get; }
        /// <summary>
        /// Two positioning providers are exposed: an angle-corrected beam formation provider, and a
        /// sound-path provider of the context gate positioning type.
        /// </summary>
        UltrasoundTechnology.IContextGatePositioningProvider SoundPathBeamFormationPositioningProvider { get; }

        BtPresentation.INumericProperty<double> ProgrammedAScanStart { get; }
        BtPresentation.INumericProperty<double> ProgrammedAScanRange { get; }
        BtPresentation.IValueProperty<double> PercentageMode { get; }

        BtPresentation.IValueProperty<bool> ShowCursors { get; }
        BtPresentation.IValueProperty<bool> ShowCursorValues { get; }
        BtPresentation.IValueProperty<bool> ShowGates { get; }
        BtPresentation.IValueProperty<bool> ZoomingModeStatus { get; }

        // specimen

        IInternalInspection Inspection{ get; }
        Model.IStateMachine StateMachine { get; }
        IPalettesState PalettesState { get; }

        IPatchAxisContainer PatchAxisContainer{ get;}

        DataComponent.IGpuDestination GpuDestination { get; }

        BtPresentation.INumericProperty<double> ScanPosition { get; }

        BtPresentation.IValueProperty<bool> ShowLegs { get; }

        BtPresentation.IValueProperty<bool> ShowMultipleLegs { get; }

        BtPresentation.IValueProperty<Model.Specimen.PartType> PartType { get; }

        BtPresentation.IValueProperty<double> PlateThickness { get; }

        Model.Specimen.ISpecimen Specimen { get; }

        /// <summary>
        /// These return the created object directly, so they cannot signal failure through a bool
        /// as the Try methods of IAScanConfiguration do.
        /// </summary>
        IPositionPairWithDelta CreateCursorPositionPair(AxisType axisType);
        IPositionAccessor CreateDataCursorPosition(AxisType axisType);
    }
}
