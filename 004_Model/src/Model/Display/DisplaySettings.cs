/*
 * Holds the display settings of the model as observable properties, fills them from a ModelSetup
 * and copies them back into one. The constructor builds each property from a pooled builder around
 * an observable, bounded or choice source value, mostly seeded from the setup passed in. After
 * that, ApplySetup pushes a later setup into the same properties and ExtractSetup writes them out
 * again. Several change handlers (layout id, percentage mode, grid cell counts, A-scan appearance)
 * share one flag, _isSetupChangedValue, which is exposed read-only as IsSetupChanged. The default
 * scan zoom follows the span between the business data area's ScanStart and ScanEnd through their
 * change events, and Dispose unhooks those events and releases the properties it built.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.DefectManagement;
using Minoza.Model.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.File;
using Minoza.Model.Layout;
using Minoza.Model.Setup;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Diagnostic;
using Color = BaseUtil.Net.Value.Presentation.Color;
using Technology = Minoza.BusinessCore.Technology;
using DataType = Minoza.Model.Data.DataType;

namespace Minoza.Model.Display
{
    /// <summary>
    /// Most public members forward to properties built in the constructor. The rest forward to
    /// LayoutSettings, _percentageMode or _weldLegAndCenterLineDisplay, which keep their own state,
    /// so changes to layout, percentage or weld display go through those objects.
    /// </summary>
    public class DisplaySettings : IInternalDisplaySettings
    {
        /// <summary>
        /// These three fields are assigned by the Initialize helpers through out parameters. C#
        /// allows a readonly field to be passed as out only from inside the constructor, so those
        /// helpers must stay constructor-only.
        /// </summary>
        private readonly ValueProperty<string> _fileNotes;
        private readonly ValueProperty<string> _fileHeader;
        private readonly ValueProperty<DateTime> _saveDateTime;

        /// <summary>
        /// Built from the default name, the default-setup flag and the setup path. It backs
        /// UnnamedFileName, FileName and DisplayFileName, and ResetToDefaultSetup resets it.
        /// </summary>
        private readonly FileName _displayFileName;
        /// <summary>
        /// Cap for the default scan zoom. UpdateDefaultZoom uses half the scan length instead
        /// whenever the scan is shorter than this.
        /// </summary>
        private const double DefaultZoom = 400;
        /// <summary>
        /// Shared with the caller that passes it in. The change event of its property is hooked so
        /// that percentage changes mark the setup as changed.
        /// </summary>
        internal readonly PercentageMode _percentageMode;

        /// <summary>
        /// Supplies the data area's scan axes for the default zoom and the context groups for the
        /// TFM map and the percentage rule.
        /// </summary>
        private readonly IBusinessCore _businessCore;

        /// <summary>
        /// Kept as a field, unlike most sources, so that ApplySetup can write the envelope flag
        /// straight into the source value instead of through the ShowEnvelope property.
        /// </summary>
        private readonly ObservableValue<bool> _showEnvelopeValue;
        /// <summary>
        /// The only writable backing of IsSetupChanged. Handlers, the appearance setter and
        /// SetIsSetupChange all write here because the property over it is read-only.
        /// </summary>
        private readonly ObservableValue<bool> _isSetupChangedValue;
        private readonly WeldLegAndCenterLineDisplay _weldLegAndCenterLineDisplay;
        private readonly NumericProperty<int> _aScanGridUltrasoundCellQuantity;
        private readonly ChoiceProperty<AscanGridColorType> _aScanGridColor;
        private readonly NumericProperty<int> _aScanGridAmplitudeCellQuantity;
        private readonly ValueProperty<bool> _showCursorValues;
        private readonly ValueProperty<bool> _showAscanGrid;
        private readonly ValueProperty<bool> _showCursor;
        private readonly ValueProperty<bool> _showGates;
        private readonly ValueProperty<bool> _showSpecimen;
        private readonly NumericProperty<double> _scanDefaultZoom;
        /// <summary>
        /// Source value behind _scanDefaultZoom. UpdateDefaultZoom writes here and the property
        /// presents the result with distance units.
        /// </summary>
        private readonly BoundedValue<double> _scanDefaultZoomValue;

        public string UnnamedFileName => _displayFileName.DefaultFileName;
        public INumericProperty<double> ScanDefaultZoom { get { return _scanDefaultZoom; } }

        internal LayoutSettings LayoutSettings { get; }
        public IValueProperty<bool> ShowGates { get { return _showGates; } }

        public IValueProperty<bool> ShowCursor { get { return _showCursor; } }

        public IValueProperty<bool> ShowCursorValues { get { return _showCursorValues; } }
        public IValueProperty<bool> ShowSpecimen { get { return _showSpecimen; } }
        public IChoiceProperty<LayoutType> LayoutId { get { return LayoutSettings.LayoutId; } }
        public ILayoutSelector Layout { get { return LayoutSettings.Layout; } }
        public IChoiceProperty<LayoutGroupMode> LayoutGroupMode { get { return LayoutSettings.LayoutGroupMode; } }
        public IChoiceProperty<LayoutScreenMode> LayoutScreenMode { get { return LayoutSettings.LayoutScreenMode; } }
        public IValueProperty<bool> ZoomingMode { get; }
        public IValueProperty<bool> IsDebugMode { get; }
        public IValueProperty<bool> ShowIndicationTable { get; }
        public IValueProperty<bool> ShowHelpInWizard { get; }

        public INumericProperty<double> PercentageMode => _percentageMode.PercentageModeProperty;
        public IValueProperty<bool> ShowWeld => _weldLegAndCenterLineDisplay.ShowWeld;
        public IValueProperty<bool> ShowLegs => _weldLegAndCenterLineDisplay.ShowLegs;
        public IValueProperty<bool> ShowMultipleLegs => _weldLegAndCenterLineDisplay.ShowMultipleLegs;
        public IValueProperty<bool> ShowCenterLine => _weldLegAndCenterLineDisplay.ShowCenterLine;
        public IChoiceProperty<SignalAppearanceType> AscanAppearance { get; }
        public IValueProperty<bool> ShowAscanReadings { get; }
        public IValueProperty<bool> ShowEnvelope { get; }
        public IValueProperty<bool> ShowReferenceAmplitude { get; }
        public IValueProperty<bool> ShowAscanGrid { get { return _showAscanGrid; } }

        public IValueProperty<bool> ScanObjectsMoveable { get; }
        public IValueProperty<bool> IsAscanZoomed { get; }
        public INumericProperty<int> AscanGridUltrasoundCellQuantity => _aScanGridUltrasoundCellQuantity;
        public INumericProperty<int> AscanGridAmplitudeCellQuantity => _aScanGridAmplitudeCellQuantity;
        public IChoiceProperty<AscanGridColorType> AscanGridColor => _aScanGridColor;

        public IValueProperty<bool> IsSetupChanged { get; }
        public IValueProperty<string> FileName { get { return _displayFileName.DisplayFileName; } }

        /// <summary>
        /// These settable zoom and palette properties are not assigned anywhere in this class, so
        /// they hold null until something outside sets them.
        /// </summary>
        public INumericProperty<float> CurrentHorizontalCenterZoom { get; set; }
        public INumericProperty<float> CurrentVerticalCenterZoom { get; set; }
        public IValueProperty<string> CurrentHorizontalCenterZoomUnit { get; }
        public IValueProperty<string> CurrentVerticalCenterZoomUnit { get; }
        public IValueProperty<Color> CurrentHorizontalCenterZoomAxisColor { get; }
        public IValueProperty<Color> CurrentVerticalCenterZoomAxisColor { get; }
        public INumericProperty<float> CurrentPaletteStart { get; set; }
        public INumericProperty<float> CurrentPaletteEnd { get; set; }
        public IValueProperty<string> CurrentPaletteUnit { get; }
        /// <summary>
        /// Both arrays are built in the constructor with exactly two entries each.
        /// </summary>
        public IChoiceProperty<DataType>[] CscanGateDataType { get; }
        public IChoiceProperty<CScanMode>[] CScanModes { get; }
        public INumericProperty<int> EchoQuantity { get; }
        public IApplicationDisplaySettings ApplicationDisplaySettings { get; }
        public IValueProperty<string> FileNotes => _fileNotes;
        public IValueProperty<string> FileHeader => _fileHeader;
        public IValueProperty<DateTime> SaveDateTime => _saveDateTime;
        public IInternalFileName DisplayFileName => _displayFileName;
        /// <summary>
        /// Maps the ID of each context group whose technology is TFM to that group seen as an
        /// ITfmFormationPositionsProvider.
        /// </summary>
        public Dictionary<uint, ITfmFormationPositionsProvider> TfmPipelineConfigurations
        {
            get
            {
                // A new dictionary is built on every read, so callers get a snapshot, and changing
                // it does not affect the groups.
                Dictionary<uint, ITfmFormationPositionsProvider> tfmPipelineConfigurations = new Dictionary<uint, ITfmFormationPositionsProvider>();
                ContextGroupCollection<IContextGroup> contextGroups = _businessCore.ContextGroups.GetByGroupTechnology(Technology.Tfm);
                foreach (IContextGroup contextGroup in contextGroups)
                {
                    // The as cast yields null for a group that does not implement the provider
                    // interface, and that null is still stored under the group's ID.
                    ITfmFormationPositionsProvider tfmFormatioPositionsProvider = contextGroup as ITfmFormationPositionsProvider;
                    // Dictionary.Add throws ArgumentException if two groups share the same ID.
                    tfmPipelineConfigurations.Add(contextGroup.ID, tfmFormatioPositionsProvider);
                }

                return tfmPipelineConfigurations;
            }
        }
        /// <summary>
        /// Builds every property and seeds it from modelSetup, then hooks the change handlers and
        /// the scan axis events. The order matters: handlers are attached only after the properties
        /// they watch exist, and the default zoom is computed once before its events are hooked.
        /// </summary>
        internal DisplaySettings(INotificationLock notificationLock,
            IBusinessCore businessCore,
            PercentageMode percentageMode,
            IInternalGroups groupCollection,
            IApplicationDisplaySettings applicationDisplaySettings,
            ModelSetup modelSetup,
            string setupFilePath,
            bool isDefaultSetup,
            IInternalLayoutSelector layoutSelector,
            bool isTemporarySetup,
            string defaultFileName,
            ISpecimen specimen)
        {
            // Five arguments are checked with explicit null tests and two more through
            // ThrowIfNull. A null check failure stops construction before any global state, such
            // as the unit system, is touched.
            if (notificationLock == null)
            {
                throw new ArgumentNullException(nameof(notificationLock));
            }

            businessCore.ThrowIfNull(nameof(businessCore));
            if (percentageMode == null)
            {
                throw new ArgumentNullException(nameof(percentageMode));
            }

            if (groupCollection == null)
            {
                throw new ArgumentNullException(nameof(groupCollection));
            }

            if (applicationDisplaySettings == null)
            {
                throw new ArgumentNullException(nameof(applicationDisplaySettings));
            }

            if (modelSetup == null)
            {
                throw new ArgumentNullException(nameof(modelSetup));
            }

            layoutSelector.ThrowIfNull(nameof(layoutSelector));
            _businessCore = businessCore;
            
            // Both pools are singletons, and most builders below come from them. The cscan data
            // type builders are created directly instead.
            ValueBuilderPool valueBuilderPool = ValueBuilderPool.Instance;
            PropertyBuilderPool propertyBuilderPool = PropertyBuilderPool.Instance;

            // Changes the shared application-wide unit system. This runs before the scan zoom
            // property below reads the current distance unit type.
            Tool.Units.Instance.CurrentUnitSystem.Value          = UnitSystem.Ultrasound;

            _displayFileName                                     = new FileName(defaultFileName, isDefaultSetup, setupFilePath);
            // LayoutSettings receives the current group selection and the layout selector.
            // LayoutId, Layout, LayoutGroupMode and LayoutScreenMode all forward to it.
            LayoutSettings                                       = new LayoutSettings(modelSetup, groupCollection.CurrentSelection, businessCore, layoutSelector);
            ApplicationDisplaySettings                           = applicationDisplaySettings;
            // The theme lives in the shared application display settings, so building this object
            // overwrites the theme for the whole application.
            ApplicationDisplaySettings.Theme.Value               = modelSetup.GeneralDisplay.Theme.Convert();

            // Gates start visible. This value is not taken from the setup, is not written by
            // ExtractSetup, and ResetToDefaultSetup sets it back to true.
            _showGates                                           = propertyBuilderPool.GetLocalValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(true).BuildResult("ShowGates_Property");
            _showGates.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Common pattern from here on: build a source value seeded from the setup, wrap it in
            // a property with a debug name, then record this type and the constructor as debug
            // information.
            ObservableValue<bool> showCursorValue                = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Cursors.ShowCursor).BuildResult();
            _showCursor                                          = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(showCursorValue).BuildResult("ShowCursor_Property");
            _showCursor.UpdateDebugInformation(GetType().FullName, ".ctor");


            ObservableValue<bool> showCursorValueValues          = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Cursors.ShowCursorValues).BuildResult();
            _showCursorValues                                    = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(showCursorValueValues).BuildResult("ShowCursorValues_Property");
            _showCursorValues.UpdateDebugInformation(GetType().FullName, ".ctor");

    
            // The specimen flag always starts true and is not read from or written to a setup
            // anywhere in this class.
            ObservableValue<bool> showSpecimenValue              = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(true).BuildResult();
            _showSpecimen                                        = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(showSpecimenValue).BuildResult("ShowSpecimen_Property");
            _showSpecimen.UpdateDebugInformation(GetType().FullName, ".ctor");

            // ZoomingMode and IsDebugMode both start false and, like the specimen flag, are not
            // part of ApplySetup or ExtractSetup.
            ObservableValue<bool> zoomingModeSetValue            = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(false).BuildResult();
            ZoomingMode                                          = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(zoomingModeSetValue).BuildResult("ZoomingMode_Property");

            ObservableValue<bool> isDebugModeSetValue            = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(false).BuildResult();
            IsDebugMode                                          = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(isDebugModeSetValue).BuildResult("IsDebugMode_Property");

            ObservableValue<bool> showIndicationTableSetValue    = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.GeneralDisplay.ShowIndicationTable).BuildResult();
            ShowIndicationTable                                  = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(showIndicationTableSetValue).BuildResult("ShowIndicationTable_Property");

            ObservableValue<bool> showHelpInWizardSetValue       = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.GeneralDisplay.ShowHelpInWizard).BuildResult();
            ShowHelpInWizard                                     = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(showHelpInWizardSetValue).BuildResult("ShowHelpInWizard_Property");

            _percentageMode                                      = percentageMode;

            // Owns the weld, leg, multiple-leg and center-line flags that ShowWeld, ShowLegs,
            // ShowMultipleLegs and ShowCenterLine forward to. It is fed the specimen, the groups
            // and the general display part of the setup.
            _weldLegAndCenterLineDisplay                         = new WeldLegAndCenterLineDisplay(specimen, groupCollection, modelSetup.GeneralDisplay);

            // Every value of SignalAppearanceType is offered as a choice.
            LocalObservableList<SignalAppearanceType> apppList   = new LocalObservableList<SignalAppearanceType>(Enum.GetValues(typeof(SignalAppearanceType)).Cast<SignalAppearanceType>());
            // The current appearance lives in this captured local. The choice value's getter
            // returns it, and its setter replaces it.
            var initialApparence                                 = modelSetup.Ascan.Appearance.Convert();
      
            // The setter rejects null. It then stores the value in the captured local and marks
            // the setup as changed.
            var apperanceSetValue                                = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<SignalAppearanceType>().SetAvailableItemsExternal(apppList).SetValue(() => initialApparence, value =>
            {
                value.ThrowIfNull("Apparence has to be non null");
                initialApparence = value;
                // This reads _isSetupChangedValue when the setter runs, not when the lambda is
                // built. The field is assigned further down in this constructor, so no appearance
                // may be set before that point. Every later set, including the one in ApplySetup,
                // marks the setup as changed.
                _isSetupChangedValue.Value = true;
            }).BuildResult();
         
            AscanAppearance                                      = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<SignalAppearanceType>().SetSourceValue(apperanceSetValue).BuildResult();

            // The bounded range is 1 to 10000, starting at DefaultZoom. UpdateDefaultZoom
            // overwrites it at the end of the constructor.
            _scanDefaultZoomValue                                = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>().SetFullBoundary(1, 10000).SetValue(DefaultZoom).SetUnitType(UnitType.CoordinateDistanceDeflection).BuildResult();
            // Separate increment steps are registered for the deflection and wire distance unit
            // types. The displayed unit follows the current distance unit choice.
            _scanDefaultZoom                                     = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(_scanDefaultZoomValue)
                                                                                             .AddUnitParameters(UnitType.CoordinateDistanceDeflection, new double[] {0.01, 0.1, 1, 5}, 1, 2)
                                                                                             .AddUnitParameters(UnitType.CoordinateDistanceWire, new double[] { 0.001, 0.01, 0.05, 0.125 }, 0.125, 3)
                                                                                             .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue).BuildResult("ScanDefaultZoom");
            _scanDefaultZoom.UpdateDebugInformation(GetType().FullName, ".ctor");

            ObservableValue<bool> ascanReadingsSetValue          = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Ascan.ShowReadings).BuildResult();
            ShowAscanReadings                                    = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(ascanReadingsSetValue).BuildResult("ShowAscanReadings_Property");

            _showEnvelopeValue                                   = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Ascan.ShowEnvelope).BuildResult();
            // The external read-only state follows StateMachineAccessor's analysis-state flag.
            // ApplySetup writes the source value directly so the setup still applies.
            ShowEnvelope                                         = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(_showEnvelopeValue).SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState).BuildResult("ShowEnvelope_Property");

            ObservableValue<bool> showReferenceAmplitudeSetValue = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Ascan.ShowReferenceAmplitude).BuildResult();
            ShowReferenceAmplitude                               = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(showReferenceAmplitudeSetValue).BuildResult("ShowReferenceAmplitude_Property");

            ObservableValue<bool> showAscanGridSetValue          = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Ascan.ShowGrid).BuildResult();
            // Reset clears the pooled builder before use, so settings left from an earlier build
            // do not carry over.
            _showAscanGrid                                       = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").Reset().SetSourceValue(showAscanGridSetValue).BuildResult("ShowAscanGrid_Property");
            _showAscanGrid.UpdateDebugInformation(GetType().FullName, ".ctor");

            // ScanObjectsMoveable and IsAscanZoomed start false and are not stored in the setup.
            ObservableValue<bool> scanObjectsMoveableSetValue    = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(false).BuildResult();
            ScanObjectsMoveable                                  = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(scanObjectsMoveableSetValue).BuildResult("ScanObjectsMoveable_Property");

            ObservableValue<bool> isAscanZoomedSetValue          = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(false).BuildResult();
            IsAscanZoomed                                        = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(isAscanZoomedSetValue).BuildResult("IsAscanZoomed_Property");

            // Grid cell counts are bounded to 1 to 20 and step by 1. Both cell count properties
            // are later hooked to the same change handler.
            BoundedValue<int> ultrasoundCellQuantitySetValue     = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<int>().SetFullBoundary(1, 20).SetValue(modelSetup.Ascan.UltrasoundCellQuantity).BuildResult();
            _aScanGridUltrasoundCellQuantity                     = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(ultrasoundCellQuantitySetValue).SetIncrementPreDefined(new int[] { 1 }).BuildResult("AScanGridUltrasoundCellQuantity");
            _aScanGridUltrasoundCellQuantity.UpdateDebugInformation(GetType().FullName, ".ctor");

            BoundedValue<int> amplitudeCellQuantitySetValue      = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<int>().SetFullBoundary(1, 20).SetValue(modelSetup.Ascan.AmplitudeCellQuantity).BuildResult();
            _aScanGridAmplitudeCellQuantity                      = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(amplitudeCellQuantitySetValue).SetIncrementPreDefined(new int[] { 1 }).BuildResult("AScanGridAmplitudeCellQuantity");
            _aScanGridAmplitudeCellQuantity.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Every value of AscanGridColorType is offered as a choice. The starting value is
            // converted from the setup's grid color.
            ChoiceValue<AscanGridColorType> gridColorSetValue    = valueBuilderPool.GetChoiceValueBuilderInstance<AscanGridColorType>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(modelSetup.Ascan.GridColor.Convert()).SetAvailableItemsLocal(Enum.GetValues(typeof(AscanGridColorType)).Cast<AscanGridColorType>()).BuildResult();
            _aScanGridColor                                      = propertyBuilderPool.GetChoicePropertyBuilderInstance<AscanGridColorType>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(gridColorSetValue).BuildResult("AscanGridColor_Property");
            _aScanGridColor.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Starts at isTemporarySetup, so a temporary setup already counts as changed from the
            // moment it is built.
            _isSetupChangedValue                                  = valueBuilderPool.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(isTemporarySetup).BuildResult();
            // Read-only, so outside code changes the flag only through SetIsSetupChange.
            IsSetupChanged                                        = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(_isSetupChangedValue).SetReadOnly(true).BuildResult("IsSetupChanged_Property");

            // The unit strings start empty and the axis colors below start transparent until zoom
            // or palette code sets them.
            ObservableValue<string> currentHorizontalCenterZoomUnit = valueBuilderPool.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(string.Empty).BuildResult();
            CurrentHorizontalCenterZoomUnit                       = propertyBuilderPool.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(currentHorizontalCenterZoomUnit).BuildResult("CurrentHorizontalCenterZoomUnit_Property");

            ObservableValue<string> currentVerticalCenterZoomUnit = valueBuilderPool.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(string.Empty).BuildResult();
            CurrentVerticalCenterZoomUnit                       = propertyBuilderPool.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(currentVerticalCenterZoomUnit).BuildResult("CurrentVerticalCenterZoomUnit_Property");

            ObservableValue<Color> currentHorizontalCenterZoomAxisColor = valueBuilderPool.GetObservableValueBuilderInstance<Color>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(UltrasoundColors.Transparent).BuildResult();
            CurrentHorizontalCenterZoomAxisColor                       = propertyBuilderPool.GetValuePropertyBuilderInstance<Color>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(currentHorizontalCenterZoomAxisColor).BuildResult("CurrentHorizontalCenterZoomAxisColor_Property");

            ObservableValue<Color> currentVerticalCenterZoomAxisColor = valueBuilderPool.GetObservableValueBuilderInstance<Color>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").Reset().SetValue(UltrasoundColors.Transparent).BuildResult();
            CurrentVerticalCenterZoomAxisColor                       = propertyBuilderPool.GetValuePropertyBuilderInstance<Color>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(currentVerticalCenterZoomAxisColor).BuildResult("CurrentVerticalCenterZoomAxisColor_Property");

            ObservableValue<string> currentPaletteUnit           = valueBuilderPool.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(string.Empty).BuildResult();
            CurrentPaletteUnit                                   = propertyBuilderPool.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(currentPaletteUnit).BuildResult("CurrentPaletteUnit_Property");

            // From here on, changes to percentage mode, layout id and grid cell counts set
            // _isSetupChangedValue to true. A change to ShowCursor can switch off the A-scan
            // readings.
            _percentageMode.PercentageModeProperty.PropertyChanged += OnPercentageModePropertyChanged;
            ShowCursor.PropertyChanged                             += OnShowCursorPropertyChanged;

            // Both cell count properties share one handler. That handler sets the changed flag
            // regardless of which property or member name raised the event.
            _aScanGridUltrasoundCellQuantity.PropertyChanged += OnAscanGridCellQuantityPropertyChanged;
            _aScanGridAmplitudeCellQuantity.PropertyChanged  += OnAscanGridCellQuantityPropertyChanged;
            
            // Two independent gate data type values are built, one per array slot. Each starts at
            // Peak with Peak and Distance as its only choices.
            ChoiceValue<DataType> cscanGateDataTypeASetValue = new ChoiceValueBuilder<DataType>().SetValue(DataType.Peak).
                                                                                                    SetAvailableItemsLocal((IList<DataType>)
                                                                                                        new List<DataType> { DataType.Peak, DataType.Distance}).
                                                                                                    BuildResult();
            ChoiceValue<DataType> cscanGateDataTypeBSetValue = new ChoiceValueBuilder<DataType>().SetValue(DataType.Peak).
                                                                                                    SetAvailableItemsLocal((IList<DataType>)
                                                                                                        new List<DataType> { DataType.Peak, DataType.Distance}).
                                                                                                    BuildResult();
            // This directly built builder carries the notification lock, which is the only use of
            // notificationLock after the null check. Reset runs before each build so the second
            // property does not reuse the first one's source.
            var dataTypes                                    = new ChoicePropertyBuilder<DataType> { NotificationLock = notificationLock };

            CscanGateDataType                                = new IChoiceProperty<DataType>[] { dataTypes.Reset().SetSourceValue(cscanGateDataTypeASetValue).BuildResult(),
                                                                                                   dataTypes.Reset().SetSourceValue(cscanGateDataTypeBSetValue).BuildResult()};

            // Two independent C-scan mode values are built, each starting at SimpleMode with
            // SimpleMode and Pinup as choices.
            ChoiceValue<CScanMode> cscanModeAsetValue        = valueBuilderPool.GetChoiceValueBuilderInstance<CScanMode>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(CScanMode.SimpleMode).SetAvailableItemsLocal(new List<CScanMode>{ CScanMode.SimpleMode ,CScanMode.Pinup}).BuildResult();
            ChoiceValue<CScanMode> cscanModeBsetValue        = valueBuilderPool.GetChoiceValueBuilderInstance<CScanMode>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(CScanMode.SimpleMode).SetAvailableItemsLocal(new List<CScanMode>{ CScanMode.SimpleMode ,CScanMode.Pinup}).BuildResult();
            var cscanModeBuilder                             = propertyBuilderPool.GetChoicePropertyBuilderInstance<CScanMode>(DiagnosticSingleton.HandlePropertyLogging, ".ctor");
            // The pooled builder is reset between the two builds, and both properties get the same
            // debug name.
            CScanModes                                       = new ChoiceProperty<CScanMode>[]{ cscanModeBuilder.Reset().SetSourceValue(cscanModeAsetValue).BuildResult("CScanModes_Property"),
                                                                                                cscanModeBuilder.Reset().SetSourceValue(cscanModeBsetValue).BuildResult("CScanModes_Property") };
            // The echo count starts at 1 and is bounded to 1 to 10, with step 1 and no unit.
            BoundedValue<int> echoQuantityValue              = valueBuilderPool.GetBoundedValueBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetValue(1).SetFullBoundary(1,10).BuildResult("EchoQuantity_Value");
            EchoQuantity                                     = propertyBuilderPool.GetNumericPropertyBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging, ".ctor").SetSourceValue(echoQuantityValue).AddUnitParameters(UnitType.None, new[] { 1 },1,0).BuildResult("EchoQuantity_Property");

            // These helpers assign readonly fields through out parameters, which is only allowed
            // inside the constructor.
            InitializeSaveDateTime(out _saveDateTime, modelSetup.GeneralDisplay.SaveDateTime);

            InitializeFileHeader(out _fileHeader, modelSetup.GeneralDisplay.Header);

            InitializeFileNotes(out _fileNotes, modelSetup.GeneralDisplay.Notes);

            // Once hooked, any layout id value change marks the setup as changed, including
            // changes made by LayoutSettings.ApplySetup.
            LayoutSettings.LayoutId.PropertyChanged              += OnLayoutIdPropertyChanged;

            // Computes the zoom once for the scan span as it is now, then follows later changes to
            // either scan axis. Dispose unhooks both events.
            UpdateDefaultZoom();
            _businessCore.DataArea.ScanStart.ValueChanged += OnScanAxisChanged;
            _businessCore.DataArea.ScanEnd.ValueChanged += OnScanAxisChanged;
 
        }

        /// <summary>
        /// Either axis changing triggers a full recomputation from both current axis values.
        /// </summary>
        private void OnScanAxisChanged(object sender, EventArgs e)
        {
            UpdateDefaultZoom();
        }

        /// <summary>
        /// Derives the default zoom from the scan span: the span is ScanEnd minus ScanStart, and
        /// that length is halved when it is below DefaultZoom, otherwise capped at DefaultZoom.
        /// </summary>
        private void UpdateDefaultZoom()
        {
            double scanLength = _businessCore.DataArea.ScanEnd.Value - _businessCore.DataArea.ScanStart.Value;
            if (scanLength < DefaultZoom)
            {
                // For example, a scan from 0 to 300 gives a length of 300, below 400, so the zoom
                // becomes 150.
                _scanDefaultZoomValue.Value = scanLength / 2;
            }
            else
            {
                // For example, a scan from 0 to 1000, or a length of exactly 400, gives a zoom of
                // 400.
                _scanDefaultZoomValue.Value = DefaultZoom;
            }
        }

        /// <summary>
        /// Attach and detach only forward to LayoutSettings. This class keeps no business links of
        /// its own beyond the scan axis events hooked in the constructor.
        /// </summary>
        internal void AttachToBusiness()
        {
            LayoutSettings.AttachToBusiness();
        }

        internal void DetachFromBusiness()
        {
            LayoutSettings.DetachFromBusiness();
        }

        /// <summary>
        /// The only public way to set or clear the flag, since IsSetupChanged itself is read-only.
        /// </summary>
        public void SetIsSetupChange(bool setupChanged)
        {
            _isSetupChangedValue.Value = setupChanged;
        }

        /// <summary>
        /// All three Initialize helpers share one pattern: a reset pooled builder creates a source
        /// value seeded from the setup, then a reset property builder wraps it. Names are built
        /// from the public property name with a _Value or _Property suffix.
        /// </summary>
        private void InitializeSaveDateTime(out ValueProperty<DateTime> saveDateTime, DateTime initialValue)
        {
            ObservableValue<DateTime> saveDateTimeValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<DateTime>(DiagnosticSingleton.HandlePropertyLogging,
                                                                                                                                nameof(InitializeSaveDateTime))
                                                                                   .Reset()
                                                                                   .SetValue(initialValue)
                                                                                   .BuildResult(string.Format("{0}_Value", nameof(SaveDateTime)));

            saveDateTime = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<DateTime>(DiagnosticSingleton.HandlePropertyLogging,
                                                                                                  nameof(InitializeSaveDateTime))
                                               .Reset()
                                               .SetSourceValue(saveDateTimeValue)
                                               .BuildResult(string.Format("{0}_Property", nameof(SaveDateTime)));
        }

        private void InitializeFileHeader(out ValueProperty<string> fileHeader, string initialValue)
        {
            ObservableValue<string> fileHeaderValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging,
                                                                                                                          nameof(InitializeFileHeader))
                                                                             .Reset()
                                                                             .SetValue(initialValue)
                                                                             .BuildResult(string.Format("{0}_Value", nameof(FileHeader)));

            fileHeader = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging,
                                                                                              nameof(InitializeFileHeader))
                                             .Reset()
                                             .SetSourceValue(fileHeaderValue)
                                             .BuildResult(string.Format("{0}_Property", nameof(FileHeader)));
        }

        private void InitializeFileNotes(out ValueProperty<string> fileNotes, string initialValue)
        {
            ObservableValue<string> fileNotesValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging,
                                                                                                                          nameof(InitializeFileNotes))
                                                                              .Reset()
                                                                              .SetValue(initialValue)
                                                                              .BuildResult(string.Format("{0}_Value", nameof(FileNotes)));

            fileNotes = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<string>(DiagnosticSingleton.HandlePropertyLogging,
                                                                                             nameof(InitializeFileNotes))
                                              .Reset()
                                              .SetSourceValue(fileNotesValue)
                                              .BuildResult(string.Format("{0}_Property", nameof(FileNotes)));
        }

        /// <summary>
        /// Ignores which count changed and which member name was raised. Any event from either
        /// count sets the changed flag.
        /// </summary>
        private void OnAscanGridCellQuantityPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _isSetupChangedValue.Value = true;
        }

        /// <summary>
        /// Pushes a loaded setup into the live properties. The order matters: ShowCursor is written
        /// before ShowAscanReadings. Turning the cursor off clears the readings through
        /// OnShowCursorPropertyChanged, and the setup's own readings value is then written
        /// afterwards.
        /// </summary>
        internal void ApplySetup(ModelSetup setup)
        {
            ShowCursorValues.Value                       = setup.Cursors.ShowCursorValues;
            ShowCursor.Value                             = setup.Cursors.ShowCursor;
            // Changing the layout id here can fire OnLayoutIdPropertyChanged and mark the setup as
            // changed.
            LayoutSettings.ApplySetup(setup);
            ShowIndicationTable.Value                    = setup.GeneralDisplay.ShowIndicationTable;
            ApplicationDisplaySettings.Theme.Value       = setup.GeneralDisplay.Theme.Convert();
            ShowHelpInWizard.Value                       = setup.GeneralDisplay.ShowHelpInWizard;
            _weldLegAndCenterLineDisplay.ApplySetup(setup.GeneralDisplay);

            // This goes through the appearance setter built in the constructor, so applying a
            // setup also sets the changed flag.
            AscanAppearance.Value                        = setup.Ascan.Appearance.Convert();
            ShowAscanReadings.Value                      = setup.Ascan.ShowReadings;
            // Writes the source value instead of ShowEnvelope, so the value applies whatever the
            // property's analysis-state read-only status is.
            _showEnvelopeValue.Value                     = setup.Ascan.ShowEnvelope;
            ShowReferenceAmplitude.Value                 = setup.Ascan.ShowReferenceAmplitude;
            ShowAscanGrid.Value                          = setup.Ascan.ShowGrid;
            // Each grid count write can fire OnAscanGridCellQuantityPropertyChanged and mark the
            // setup as changed.
            AscanGridUltrasoundCellQuantity.Value        = setup.Ascan.UltrasoundCellQuantity;
            AscanGridAmplitudeCellQuantity.Value         = setup.Ascan.AmplitudeCellQuantity;
            AscanGridColor.Value                         = setup.Ascan.GridColor.Convert();
            FileHeader.Value                             = setup.GeneralDisplay.Header;
            FileNotes.Value                              = setup.GeneralDisplay.Notes;
            SaveDateTime.Value                           = setup.GeneralDisplay.SaveDateTime;
            // The scan default zoom is not stored in the setup. It is recomputed from the current
            // scan span instead.
            UpdateDefaultZoom();
        }

        /// <summary>
        /// Sets the percentage from the setup, except when the first context group uses TFM. In
        /// that case it is forced to 100, so a TFM first group with a stored percentage of 50 still
        /// gets 100.
        /// </summary>
        internal void ApplyPercentageModeSetup(ModelSetup setup)
        {
            // Indexes context group 0 directly, so at least one context group must exist when this
            // is called.
            if (_businessCore.ContextGroups[0].GroupTechnology == Technology.Tfm)
            {
                _percentageMode.Set(100);
            }
            else
            {
                _percentageMode.Set(setup.GeneralDisplay.PercentageMode);
            }
        }

        /// <summary>
        /// Copies the live values into the given setup. It is the reverse of ApplySetup, but also
        /// stores layout group and screen modes and the percentage mode.
        /// </summary>
        internal void ExtractSetup(ModelSetup setup)
        {
            setup.Cursors.ShowCursor                                             = ShowCursor.Value;
            setup.Cursors.ShowCursorValues                                       = ShowCursorValues.Value;
            setup.GeneralDisplay.CurrentLayout                                   = LayoutId.Value.Convert();
            setup.GeneralDisplay.LayoutGroupMode                                 = LayoutGroupMode.Value.Convert();
            setup.GeneralDisplay.LayoutScreenMode                                = LayoutScreenMode.Value.Convert();
            setup.GeneralDisplay.ShowIndicationTable                             = ShowIndicationTable.Value;
            setup.GeneralDisplay.Theme                                           = ApplicationDisplaySettings.Theme.Value.Convert();
            setup.GeneralDisplay.ShowHelpInWizard                                = ShowHelpInWizard.Value;
            // The percentage value comes from _percentageMode's own extraction, not from reading
            // the property here.
            setup.GeneralDisplay.PercentageMode                                  = _percentageMode.ExtractSetup();
            // The weld, leg and center-line flags are written by their owner into the general
            // display part.
            _weldLegAndCenterLineDisplay.ExtractSetup(setup.GeneralDisplay);

            setup.Ascan.Appearance                                               = AscanAppearance.Value.Convert();
            setup.Ascan.ShowReadings                                             = ShowAscanReadings.Value;
            // Reads the ShowEnvelope property. Its value comes from the same source that
            // ApplySetup writes directly.
            setup.Ascan.ShowEnvelope                                             = ShowEnvelope.Value;
            setup.Ascan.ShowReferenceAmplitude                                   = ShowReferenceAmplitude.Value;
            setup.Ascan.ShowGrid                                                 = ShowAscanGrid.Value;
            setup.Ascan.UltrasoundCellQuantity                                   = AscanGridUltrasoundCellQuantity.Value;
            setup.Ascan.AmplitudeCellQuantity                                    = AscanGridAmplitudeCellQuantity.Value;
            setup.Ascan.GridColor                                                = AscanGridColor.Value.Convert();
            setup.GeneralDisplay.Header                                          = FileHeader.Value;
            setup.GeneralDisplay.Notes                                           = FileNotes.Value;
            // Stores the current time at extraction instead of the SaveDateTime property's value,
            // so each extraction stamps a new time.
            setup.GeneralDisplay.SaveDateTime                                    = DateTime.Now;
        }

        /// <summary>
        /// Turns gates back on and resets the file name to its setup default before displaying the
        /// setup name. Other properties keep their values.
        /// </summary>
        public void ResetToDefaultSetup()
        {
            ShowGates.Value = true;
            _displayFileName.ResetSetupFileName();
            _displayFileName.DisplaySetupName();
        }

        /// <summary>
        /// Calls Set on _percentageMode directly. If the property value changes,
        /// OnPercentageModePropertyChanged still marks the setup as changed.
        /// </summary>
        public void SetPercentageModeWithoutChangingBusiness(double value)
        {
            _percentageMode.Set(value);
        }

        /// <summary>
        /// Turns on activation on selection in the layout selector shared with LayoutSettings.
        /// </summary>
        public void ActivateLayoutOnSelection()
        {
            Layout.ActivateOnSelection = true;
        }

        /// <summary>
        /// Forwards state changes to LayoutSettings, which handles its own reaction to the new
        /// state.
        /// </summary>
        public void OnStateChanging(State newState)
        {
            LayoutSettings.OnStateChanging(newState);
        }

        /// <summary>
        /// Reacts only when the Value member of the layout id changes, and then marks the setup as
        /// changed.
        /// </summary>
        private void OnLayoutIdPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof on the generic interface member evaluates to Value. The type argument makes
            // no difference to the name compared.
            if (e.PropertyName != nameof(IValueProperty<string>.Value))
            {
                return;
            }
            _isSetupChangedValue.Value = true;
        }

        private void OnShowCursorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IValueProperty<bool>.Value))
            {
                return;
            }
            // Only switching the cursor off has an effect: the A-scan readings are switched off
            // too. Switching the cursor back on does not restore them.
            if (ShowCursor.Value == false)
            {
                ShowAscanReadings.Value = false;
            }
        }

        /// <summary>
        /// Same Value-only filter as the layout handler, applied to the percentage mode property.
        /// </summary>
        private void OnPercentageModePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IValueProperty<bool>.Value))
            {
                return;
            }
            _isSetupChangedValue.Value = true;
        }

        #region IDisposable

        /// <inheritdoc />
        public void Dispose()
        {
            // Releases the weld display first and unhooks the layout id handler, then disposes the
            // properties and source values this class built, then LayoutSettings and the file
            // name.
            _weldLegAndCenterLineDisplay?.Dispose();
            LayoutSettings.LayoutId.PropertyChanged -= OnLayoutIdPropertyChanged;

            _fileNotes?.Dispose();
            _fileHeader?.Dispose();
            _saveDateTime?.Dispose();

            _showEnvelopeValue?.Dispose();
            _isSetupChangedValue?.Dispose();
            LayoutSettings?.Dispose();
            _displayFileName.Dispose();
            _showCursorValues?.Dispose();
            _aScanGridAmplitudeCellQuantity ?.Dispose();
            _aScanGridUltrasoundCellQuantity?.Dispose();
            _aScanGridColor?.Dispose();
            _showCursor?.Dispose();
            _showGates?.Dispose();
            _showAscanGrid?.Dispose();
            _showSpecimen?.Dispose();
            // Unhooks both scan axis handlers, so business data changes no longer reach
            // UpdateDefaultZoom after disposal.
            _businessCore.DataArea.ScanStart.ValueChanged -= OnScanAxisChanged;
            _businessCore.DataArea.ScanEnd.ValueChanged -= OnScanAxisChanged;
        }
        
        #endregion
    }
}
