using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.DefectManagement;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.Layout;

namespace Minoza.Model.Display
{
    /// <summary>
    /// The display settings of the setup: what the views show and how.
    /// </summary>
    public interface IDisplaySettings
    {
        /// <summary>
        /// Gets the file name of a setup that was never saved.
        /// </summary>
        string UnnamedFileName { get; }

        /// <summary>
        /// Gets the default zoom of the scans.
        /// </summary>
        INumericProperty<double> ScanDefaultZoom { get; }

        /// <summary>
        /// Gets whether the gates are shown.
        /// </summary>
        IValueProperty<bool> ShowGates { get; }

        /// <summary>
        /// Gets whether the cursors are shown.
        /// </summary>
        IValueProperty<bool> ShowCursor { get; }

        /// <summary>
        /// Gets whether the values of the cursors are shown.
        /// </summary>
        IValueProperty<bool> ShowCursorValues { get; }

        /// <summary>
        /// Gets whether the specimen is shown.
        /// </summary>
        IValueProperty<bool> ShowSpecimen { get; }

        /// <summary>
        /// Gets the current layout.
        /// </summary>
        IChoiceProperty<LayoutType> LayoutId { get; }

        /// <summary>
        /// Gets the layouts.
        /// </summary>
        ILayoutSelector Layout { get; }

        /// <summary>
        /// Gets how the groups share the layout.
        /// </summary>
        IChoiceProperty<LayoutGroupMode> LayoutGroupMode { get; }

        /// <summary>
        /// Gets how the layout uses the screen.
        /// </summary>
        IChoiceProperty<LayoutScreenMode> LayoutScreenMode { get; }

        /// <summary>
        /// Gets whether the zooming mode is on.
        /// </summary>
        IValueProperty<bool> ZoomingMode { get; }

        /// <summary>
        /// Gets whether the debug mode is on.
        /// </summary>
        IValueProperty<bool> IsDebugMode { get; }

        /// <summary>
        /// Gets whether the indication table is shown.
        /// </summary>
        IValueProperty<bool> ShowIndicationTable { get; }

        /// <summary>
        /// Gets whether the help is shown in the wizards.
        /// </summary>
        IValueProperty<bool> ShowHelpInWizard { get; }

        /// <summary>
        /// Gets the percentage mode of the amplitudes.
        /// </summary>
        INumericProperty<double> PercentageMode { get; }

        /// <summary>
        /// Gets whether the weld is shown.
        /// </summary>
        IValueProperty<bool> ShowWeld { get; }

        /// <summary>
        /// Gets whether the legs are shown.
        /// </summary>
        IValueProperty<bool> ShowLegs { get; }

        /// <summary>
        /// Gets whether several legs are shown.
        /// </summary>
        IValueProperty<bool> ShowMultipleLegs { get; }

        /// <summary>
        /// Gets whether the center line of the weld is shown.
        /// </summary>
        IValueProperty<bool> ShowCenterLine { get; }

        /// <summary>
        /// Gets how the A-scan signal is drawn.
        /// </summary>
        IChoiceProperty<SignalAppearanceType> AscanAppearance { get; }

        /// <summary>
        /// Gets whether the readings are shown on the A-scan.
        /// </summary>
        IValueProperty<bool> ShowAscanReadings { get; }

        /// <summary>
        /// Gets whether the A-scan envelope is shown.
        /// </summary>
        IValueProperty<bool> ShowEnvelope { get; }

        /// <summary>
        /// Gets whether the reference amplitude is shown.
        /// </summary>
        IValueProperty<bool> ShowReferenceAmplitude { get; }

        /// <summary>
        /// Gets whether the A-scan grid is shown.
        /// </summary>
        IValueProperty<bool> ShowAscanGrid { get; }

        /// <summary>
        /// Gets whether the objects of the scans can be moved.
        /// </summary>
        IValueProperty<bool> ScanObjectsMoveable { get; }

        /// <summary>
        /// Gets whether the A-scan is zoomed.
        /// </summary>
        IValueProperty<bool> IsAscanZoomed { get; }

        /// <summary>
        /// Gets the number of ultrasound cells of the A-scan grid.
        /// </summary>
        INumericProperty<int> AscanGridUltrasoundCellQuantity { get; }

        /// <summary>
        /// Gets the number of amplitude cells of the A-scan grid.
        /// </summary>
        INumericProperty<int> AscanGridAmplitudeCellQuantity { get; }

        /// <summary>
        /// Gets the colour of the A-scan grid.
        /// </summary>
        IChoiceProperty<AscanGridColorType> AscanGridColor { get; }

        /// <summary>
        /// Gets whether the setup changed since it was loaded or saved.
        /// </summary>
        IValueProperty<bool> IsSetupChanged { get; }

        /// <summary>
        /// Gets the name of the setup or data file.
        /// </summary>
        IValueProperty<string> FileName { get; }

        /// <summary>
        /// Gets the horizontal center of the current zoom.
        /// </summary>
        INumericProperty<float> CurrentHorizontalCenterZoom { get; }

        /// <summary>
        /// Gets the vertical center of the current zoom.
        /// </summary>
        INumericProperty<float> CurrentVerticalCenterZoom { get; }

        /// <summary>
        /// Gets the unit of the horizontal center of the current zoom.
        /// </summary>
        IValueProperty<string> CurrentHorizontalCenterZoomUnit { get; }

        /// <summary>
        /// Gets the unit of the vertical center of the current zoom.
        /// </summary>
        IValueProperty<string> CurrentVerticalCenterZoomUnit { get; }

        /// <summary>
        /// Gets the colour of the horizontal axis of the current zoom.
        /// </summary>
        IValueProperty<Color> CurrentHorizontalCenterZoomAxisColor { get; }

        /// <summary>
        /// Gets the colour of the vertical axis of the current zoom.
        /// </summary>
        IValueProperty<Color> CurrentVerticalCenterZoomAxisColor { get; }

        /// <summary>
        /// Gets the start of the current palette.
        /// </summary>
        INumericProperty<float> CurrentPaletteStart { get; }

        /// <summary>
        /// Gets the end of the current palette.
        /// </summary>
        INumericProperty<float> CurrentPaletteEnd { get; }

        /// <summary>
        /// Gets the unit of the current palette.
        /// </summary>
        IValueProperty<string> CurrentPaletteUnit { get; }

        /// <summary>
        /// Gets the data type of the C-scan of each gate.
        /// </summary>
        IChoiceProperty<DataType>[] CscanGateDataType { get; }

        /// <summary>
        /// Gets the mode of each C-scan.
        /// </summary>
        IChoiceProperty<CScanMode>[] CScanModes { get; }

        /// <summary>
        /// Gets the number of echoes.
        /// </summary>
        INumericProperty<int> EchoQuantity { get; }

        /// <summary>
        /// Gets the display settings of the application.
        /// </summary>
        IApplicationDisplaySettings ApplicationDisplaySettings { get; }

        /// <summary>
        /// Gets the notes of the file.
        /// </summary>
        IValueProperty<string> FileNotes { get; }

        /// <summary>
        /// Gets the header of the file.
        /// </summary>
        IValueProperty<string> FileHeader { get; }

        /// <summary>
        /// Gets when the file was saved.
        /// </summary>
        IValueProperty<DateTime> SaveDateTime { get; }
    }
}
