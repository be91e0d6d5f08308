/*
 * Builds and maintains the plotting axes of a specimen plan view: two scan axes (left and bottom
 * orientation), one index axis, one depth axis and, when formation visualizations are shown, one
 * palette axis for the TFM zone-of-influence amplitude. BindToConfiguration creates the
 * configuration, axes, numeric limits, automatic zoom and event subscriptions, and
 * UnbindConfiguration releases them, so the bind call must come before most members are used.
 * BindAxes decides whether axes follow the configuration limits or the automatic-zoom limits, and
 * it reruns through ToggleAxesLimitsOverrideForViewAreaZoom whenever perspective, part type,
 * CanZoom or IsZoomedAutomatically changes. A perspective change re-docks, activates and relinks
 * axes to the multi-axis zoom. Probe-solid and formation-visualization visibility is recomputed
 * from the constructor flags, the current group and the group visualization mode.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Probe;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.UltrasoundTechnology.SingleElement;

namespace Minoza.Model.Layout.Scans
{
    using Layout = Minoza.Model.Layout;

    /// <summary>
    /// Lifecycle is constructor, then BindToConfiguration, optionally UnbindConfiguration, then
    /// Dispose; the pipeline members of IConfigurableScan do no work here.
    /// </summary>
    internal sealed class ScanPlan : IScanPlan, IConfigurableScan
    {
        #region Fields

        /// <summary>
        /// Value triggers created during binding; UnbindConfiguration disposes and clears them,
        /// while Dispose only clears the list.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();
        private readonly IDisplayAxisFactory _displayAxisFactory;
        /// <summary>
        /// Holds one zone-of-influence observer per formation visualization, and is emptied and
        /// refilled whenever the visualization dictionary changes.
        /// </summary>
        private readonly DisposableComposite _formationsVisualizationObservers = new DisposableComposite();
        private readonly IDimension _height;
        private readonly IDimension _width;
        /// <summary>
        /// Display flags fixed at construction; every visibility update combines them with the live
        /// configuration state.
        /// </summary>
        private readonly bool _displayProbeAndWedges;
        private readonly bool _diplayConventionalRayTracing;
        private readonly bool _displayFormationsVisualizations;
        /// <summary>
        /// Wraps _perspective through a getter and SetPerspective, so writing Perspective.Value
        /// runs the full perspective update.
        /// </summary>
        private readonly ValueProperty<Perspective> _perspectiveProperty;
        private readonly ValueProperty<IPalette> _tfmZoneOfInfluenceAmplitudePalette;

        /// <summary>
        /// Starts true, so zoomed limits are used as soon as the automatic zoom reports CanZoom.
        /// </summary>
        private bool _isZoomedAutomatically = true;
        private IScanPlanConfiguration _scanConfiguration;
        /// <summary>
        /// Created in BindToConfiguration and disposed in UnbindConfiguration; the zoomed pair
        /// exists only when _automaticZoom does.
        /// </summary>
        private PerspectiveAxisPair _configurationPerspectiveAxisPair;
        private PerspectiveAxisPair _zoomedPerspectiveAxisPair;
        /// <summary>
        /// Null before binding and after unbinding; BindAxes reads a null scan limit as "not bound"
        /// and does nothing.
        /// </summary>
        private AxisNumericLimits _configurationScanLimits;
        private AxisNumericLimits _configurationIndexLimits;
        private AxisNumericLimits _configurationDepthLimits;
        /// <summary>
        /// Stays null when the specimen has no weld solid or the probe selector has no available
        /// values, which disables automatic zoom entirely.
        /// </summary>
        private ScanPlanAutomaticZoom _automaticZoom;

        private Perspective _perspective;
        /// <summary>
        /// Disposed and cleared in UnbindConfiguration.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _configurationBoundObservers = new List<PropertyChangeActionTrigger>();
        private readonly MultiAxisZoom _zoom;
        /// <summary>
        /// The scan axis exists twice, keyed by orientation; InternalDataAxes[Scan] points to one
        /// of the two and is repointed by the Side and Top perspectives.
        /// </summary>
        private readonly Dictionary<Tuple<AxisType, Orientation>, IInternalDisplayAxis> _scanDisplayAxes = new Dictionary<Tuple<AxisType, Orientation>, IInternalDisplayAxis>();
        /// <summary>
        /// Both triggers follow the current group and are rebuilt by
        /// RegisterToTimeOfFlightDiffractionEvents after each group or technique change.
        /// </summary>
        private PropertyChangeActionTrigger _inspectionTechniqueChangeTrigger;
        private PropertyChangeActionTrigger _crossingDepthPercentageChangeTrigger;

        #endregion

        #region Properties

        public DisplayAxisCollection DisplayAxes { get; }
        IDisplayAxisCollection IScanPlan.DisplayAxes => DisplayAxes;
        public IValueProperty<Perspective> Perspective => _perspectiveProperty;
        public bool AdjustPerspectiveAutomatically { get; set; } = true;
        public IValueProperty<IPalette> TFMZoneOfInfluenceAmplitudePalette => _tfmZoneOfInfluenceAmplitudePalette;
        /// <summary>
        /// Reports Plate until a configuration is bound.
        /// </summary>
        public PartType PartType => _scanConfiguration?.Specimen.PartType.Value ?? PartType.Plate;
        public ITransformableSpecimenSolid SpecimenSolid { get; private set; }
        public ITransformableWeldSolid WeldSolid { get; private set; }
        public ICustomWeldOverlay CustomWeldOverlay { get; private set; }
        /// <summary>
        /// Dereferences the configuration directly, so it throws NullReferenceException outside a
        /// bind.
        /// </summary>
        public ISpecimen Specimen => _scanConfiguration.Specimen;
        /// <summary>
        /// Null when there is no current group or probe assembly.
        /// </summary>
        public INumericProperty<double> ScanOffset => _scanConfiguration.CurrentGroup.Value?.SourceProbeAssembly.Value?.MechanicalSettings.ScanOffset;
        public IChoiceProperty<IProbeSolids> ProbeSolidsSelector { get; private set; }
        public IObservableReadOnlyDictionary<uint, IFormationVisualization> FormationVisualization { get; private set; }
        /// <summary>
        /// Reports Axial until a configuration is bound.
        /// </summary>
        public ScanOrientation ScanOrientation => _scanConfiguration?.ScanOrientation ?? ScanOrientation.Axial;

        /// <summary>
        /// Null-propagating chain: null when there is no configuration, current group or
        /// conventional formation settings.
        /// </summary>
        private IChoiceProperty<InspectionTechnique> ConventionalInspectionTechnique => _scanConfiguration?.CurrentGroup?.Value?.FormationSettings?.Conventional?.Value?.InspectionTechnique;

        /// <summary>
        /// Always false for this scan.
        /// </summary>
        public bool UseCurrentGroup => false;

        public IMultiAxisZoom Zoom => _zoom;

        /// <summary>
        /// The setter rebinds every axis at once, so a switch between zoomed and configured limits
        /// shows without waiting for another event.
        /// </summary>
        public bool IsZoomedAutomatically
        {
            get { return _isZoomedAutomatically; }
            set
            {
                _isZoomedAutomatically = value;
                ToggleAxesLimitsOverrideForViewAreaZoom();
            }
        }

        #endregion

        #region Instantiation

        /// <summary>
        /// Only displayAxisFactory is null-checked. The perspective property is built over the
        /// _perspective getter with SetPerspective as setter, and the palette property starts null
        /// until binding supplies the first palette.
        /// </summary>
        public ScanPlan(IDimension height,
                        IDimension width,
                        bool displayProbesAndWedges,
                        bool diplayConventionalRayTracing,
                        bool displayFormationsVisualizations,
                        IDisplayAxisFactory displayAxisFactory,
                        IZoomCommand zoomCommand)
        {
            displayAxisFactory.ThrowIfNull(nameof(displayAxisFactory));
            _height = height;
            _width = width;
            _displayProbeAndWedges = displayProbesAndWedges;
            _diplayConventionalRayTracing = diplayConventionalRayTracing;
            _displayFormationsVisualizations = displayFormationsVisualizations;
            _displayAxisFactory = displayAxisFactory;
            _zoom = new MultiAxisZoom(zoomCommand);
            DisplayAxes = new DisplayAxisCollection();

            var observablePerspective = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<Perspective>().SetValue(() => _perspective,
                                                                                                                           SetPerspective).BuildResult("Perspective_Value");
            _perspectiveProperty = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<Perspective>().SetSourceValue(observablePerspective).BuildResult("Perspective_Property");

            _tfmZoneOfInfluenceAmplitudePalette = PropertiesUtils.CreateValueProperty<IPalette>(null);
        }

        #endregion

        /// <summary>
        /// Expects a current group with a source probe assembly: CreateAxis casts
        /// CurrentGroup.Value and the pulser trigger dereferences SourceProbeAssembly.Value. Axes
        /// must exist before SetPerspective, and limits before the final
        /// ToggleAxesLimitsOverrideForViewAreaZoom, which is why the steps run in this order.
        /// </summary>
        public void BindToConfiguration(IScanConfigurationFactory scanConfigurationFactory)
        {
            _scanConfiguration = scanConfigurationFactory.CreateNoGroup<IScanPlanConfiguration>();

            // Thickness handlers on both plate and pipe let the automatic zoom follow whichever
            // part type is active.
            _scanConfiguration.Specimen.PartType.PropertyChanged += PartType_PropertyChanged;
            _scanConfiguration.Specimen.Plate.Thickness.PropertyChanged += Thickness_PropertyChanged;
            _scanConfiguration.Specimen.Pipe.Thickness.PropertyChanged += Thickness_PropertyChanged;

            // Set before SetPerspective so that call updates the solid and the probe position for
            // the initial perspective.
            SpecimenSolid = _scanConfiguration.Specimen.Geometry2;
            _tfmZoneOfInfluenceAmplitudePalette.Value = _scanConfiguration.TFMZoneOfInfluenceAmplitudePalettes.TFMZoneOfInfluencePalettes[0];

            // Scan axes come first because CreateScanAxes fills InternalDataAxes[Scan], which
            // UpdatePerspective needs alongside index and depth.
            CreateScanAxes();
            CreateAxis(AxisType.Index);
            CreateAxis(AxisType.Depth);

            if (_displayFormationsVisualizations)
            {
                CreatePaletteAxis(PaletteType.TFMZoneOfInfluence);
            }

            // All three data axes exist now, so UpdatePerspective docks them, but the limits are
            // still null, so BindAxes returns early and no limits are bound until the end of this
            // method.
            SetPerspective(Layout.Perspective.Front);

            WeldSolid = GetWeldSolid();
            CustomWeldOverlay = GetCustomWeldOverlay();

            ProbeSolidsSelector = _scanConfiguration.ProbeSolidsSelector;
            ProbeSolidsSelector.AvailableValues.CollectionChanged += ProbeSolids_CollectionChanged;
            // Reacts to the selected probe solids changing, since the selection decides which
            // probe is shown in group visualization mode.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(ProbeSolidsSelector, _ => UpdateProbeSolidsVisibility()));

            FormationVisualization = _scanConfiguration.FormationVisualization;
            FormationVisualization.CollectionChanged += FormationVisualization_CollectionChanged;
            StartObservingFormationVisualizations();

            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scanConfiguration.CurrentGroup, _ => OnCurrentGroupChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scanConfiguration.IsGroupProbeVisualizationModeCurrent, _ => OnVisualizationModeChanged()));
            // Bound to the pulser of the group current at bind time; a later group change does not
            // move this trigger.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scanConfiguration.CurrentGroup.Value.SourceProbeAssembly.Value.Pulser.ProbeConfiguration,
                                                                                        _ => UpdateProbeSolidsVisibility()));

            RegisterToTimeOfFlightDiffractionEvents();

            // Initial visibility pass, because the triggers only fire on later changes.
            UpdateProbeSolidsVisibility();
            UpdateFormationVisualizationVisibility();
            UpdateIsTFMFormationVisible();

            // Configuration limits wrap the configured start and range for each axis; BindAxes
            // uses them when automatic zoom is off or unavailable.
            _configurationIndexLimits = new AxisNumericLimits(_scanConfiguration.IndexAxisStart, _scanConfiguration.IndexAxisRange);
            _configurationDepthLimits = new AxisNumericLimits(_scanConfiguration.DepthAxisStart, _scanConfiguration.DepthAxisRange);
            _configurationScanLimits = new AxisNumericLimits(_scanConfiguration.ScanAxisStart, _scanConfiguration.ScanAxisRange);

            _configurationPerspectiveAxisPair = new PerspectiveAxisPair(Perspective, _configurationScanLimits, _configurationIndexLimits, _configurationDepthLimits,
                                                                        _height.RealSizePixels, _width.RealSizePixels);
            // Automatic zoom is built only when both a weld solid and a probe list exist;
            // otherwise _automaticZoom stays null and BindAxes falls back to configuration limits.
            if (WeldSolid != null && ProbeSolidsSelector.AvailableValues != null)
            {
                var formationVisualizations = _displayFormationsVisualizations ? _scanConfiguration.FormationVisualization : null;
                // With probes displayed: 30 mm of fixed weld margin, converted to the current
                // distance unit (30.0 when that unit is millimetres), no weld percentage, a 5%
                // plan margin and the scan axis centred at zero when possible. Without probes: no
                // fixed margin, a 10% weld margin, no plan margin, and probes ignored.
                _automaticZoom = new ScanPlanAutomaticZoom(WeldSolid, CustomWeldOverlay, ProbeSolidsSelector.AvailableValues, formationVisualizations)
                                 {
                                     CenterIndexAxisAtZeroWhenPossible = true,
                                     CenterScanAxisAtZeroWhenPossible = _displayProbeAndWedges,
                                     IgnoreProbes = !_displayProbeAndWedges,
                                     WeldFixedMargin = _displayProbeAndWedges ? UnitUtils.Convert(30.0, UnitType.Millimetre, Units.Instance.DistanceUnitType.Value) : 0.0,
                                     WeldMarginPercentage = _displayProbeAndWedges ? 0.0 : 10.0,
                                     ScanPlanMarginPercentage = _displayProbeAndWedges ? 5.0 : 0.0,
                                     Perspective = Perspective.Value
                                 };
                // Pushes the current thickness now, because earlier thickness notifications
                // returned early while _automaticZoom was null.
                UpdateThicknessForZoom();
                _automaticZoom.CanZoomChanged += AutomaticZoom_CanZoomChanged;
                _zoomedPerspectiveAxisPair = new PerspectiveAxisPair(Perspective, _automaticZoom.ZoomedScanLimits, _automaticZoom.ZoomedIndexLimits, _automaticZoom.ZoomedDepthLimits,
                                                                     _height.RealSizePixels, _width.RealSizePixels);
            }
            // First call with limits present, so this is where the axes actually get bound.
            ToggleAxesLimitsOverrideForViewAreaZoom();

            RegisterToModelEvents();
        }

        private void RegisterToModelEvents()
        {
        }

        /// <summary>
        /// When formation visualizations are not displayed, no observers are created and the
        /// composite stays empty.
        /// </summary>
        private void StartObservingFormationVisualizations()
        {
            if (!_displayFormationsVisualizations)
            {
                return;
            }

            foreach (IFormationVisualization formationVisualization in FormationVisualization.Values)
            {
                StartObservingFormationVisualization(formationVisualization);
            }
        }

        /// <summary>
        /// Each observer calls UpdateIsTFMFormationVisible when its zone of influence changes,
        /// keeping the palette axis in step with the visualization.
        /// </summary>
        private void StartObservingFormationVisualization(IFormationVisualization formationVisualization)
        {
            var observer = new ZoneOfInfluenceFormationVisualizationObserver(formationVisualization);
            observer.ZoneOfInfluenceChangeHandler += UpdateIsTFMFormationVisible;
            _formationsVisualizationObservers.Add(observer);
        }

        /// <summary>
        /// Drops every observer held by the composite before the dictionary is observed afresh.
        /// </summary>
        private void StopObservingFormationVisualizations()
        {
            _formationsVisualizationObservers.Clear();
        }

        /// <summary>
        /// Only Value changes reach the zoom; any other property notification is ignored.
        /// </summary>
        private void Thickness_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals(nameof(IValueProperty<double>.Value)))
            {
                return;
            }

            UpdateThicknessForZoom();
        }

        /// <summary>
        /// Axes are unbound first so they release the limit properties before those are disposed;
        /// the configuration is disposed after its handlers are removed; the display axes,
        /// including both scan axes, are disposed last.
        /// </summary>
        public void UnbindConfiguration()
        {
            UnbindAxes();
            // The palette axis is bound to configuration properties in CreatePaletteAxis, so it is
            // unbound separately from the data axes.
            if (DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.TFMZoneOfInfluence, out IInternalDisplayAxis axis))
            {
                axis.InternalReferenceAxis.UnbindAll();
            }

            _configurationPerspectiveAxisPair?.Dispose();
            _configurationPerspectiveAxisPair = null;
            _zoomedPerspectiveAxisPair?.Dispose();
            _zoomedPerspectiveAxisPair = null;

            // The limits are dereferenced without a null check, so this method requires a
            // preceding BindToConfiguration.
            _configurationScanLimits.Dispose();
            _configurationScanLimits = null;
            _configurationIndexLimits.Dispose();
            _configurationIndexLimits = null;
            _configurationDepthLimits.Dispose();
            _configurationDepthLimits = null;
            if (_automaticZoom != null)
            {
                _automaticZoom.CanZoomChanged -= AutomaticZoom_CanZoomChanged;
                _automaticZoom.Unregister();
                _automaticZoom = null;
            }

            // Removes the collection handlers added in BindToConfiguration so the disposed
            // configuration no longer calls back into this instance.
            ProbeSolidsSelector.AvailableValues.CollectionChanged -= ProbeSolids_CollectionChanged;
            FormationVisualization.CollectionChanged -= FormationVisualization_CollectionChanged;

            StopObservingFormationVisualizations();
            _observers.ForEach(o => o.Dispose());
            _observers.Clear();

            _scanConfiguration.Specimen.PartType.PropertyChanged -= PartType_PropertyChanged;
            _scanConfiguration.Dispose();
            _scanConfiguration = null;

            _configurationBoundObservers.ForEach(observer => observer.Dispose());
            _configurationBoundObservers.Clear();

            DisplayAxes.ClearAndDisposeElements();
            ClearAndDisposeScanAxes();
        }

        /// <summary>
        /// Always throws InvalidOperationException: this scan has no business pipeline to
        /// configure.
        /// </summary>
        public void ConfigurePipeline(IBusinessPipelineConfigurator pipelineConfigurator)
        {
            throw new InvalidOperationException("This scan does not need to configure the business pipeline.");
        }

        /// <summary>
        /// Nothing to release, matching ConfigurePipeline.
        /// </summary>
        public void ReleasePipelineConfiguration()
        {
        }

        /// <summary>
        /// Releases the axes, the zoom, the formation observers, the time-of-flight triggers and
        /// the perspective property. Triggers in _observers are disposed only by
        /// UnbindConfiguration, since this method just clears the list.
        /// </summary>
        public void Dispose()
        {
            DisplayAxes.Dispose();
            _zoom?.Dispose();
            _observers.Clear();
            _formationsVisualizationObservers.Dispose();
            UnregisterToTimeOfFlightDiffractionEvents();
            _perspectiveProperty.Dispose();
        }

        /// <summary>
        /// Unbinding everything before binding again means no axis keeps a link to the previous
        /// limit source when the choice changes.
        /// </summary>
        private void ToggleAxesLimitsOverrideForViewAreaZoom()
        {
            UnbindAxes();
            BindAxes();
        }

        /// <summary>
        /// Four cases: zoomed limits are used when automatic zoom is on, the part is not a Bar and
        /// _automaticZoom exists and reports CanZoom; the adjusted start and range are used when
        /// AdjustPerspectiveAutomatically is true and the perspective is not Front3DOnly. For
        /// example, a pipe with CanZoom true in Front binds the zoomed adjusted limits. Both scan
        /// axes always receive the same scan limits.
        /// </summary>
        private void BindAxes()
        {
            // Null before binding and after unbinding, when no limits exist to bind.
            if (_configurationScanLimits == null)
            {
                return;
            }

            // Front3DOnly uses the raw start and range, because it shows no 2D axes.
            bool adjustPerspective = AdjustPerspectiveAutomatically && (Perspective.Value != Layout.Perspective.Front3DOnly);

            // A missing _automaticZoom counts as unable to zoom, which sends the binding to the
            // configuration limits.
            if (_isZoomedAutomatically && _scanConfiguration.Specimen.PartType.Value != PartType.Bar &&
                (_automaticZoom?.CanZoom ?? false))
            {
                if (adjustPerspective)
                {
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedScanLimits.AdjustedStart,
                                                                                                                    _automaticZoom.ZoomedScanLimits.AdjustedRange);
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedScanLimits.AdjustedStart,
                                                                                                                  _automaticZoom.ZoomedScanLimits.AdjustedRange);
                    DisplayAxes.InternalDataAxes[AxisType.Index].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedIndexLimits.AdjustedStart, _automaticZoom.ZoomedIndexLimits.AdjustedRange);
                    DisplayAxes.InternalDataAxes[AxisType.Depth].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedDepthLimits.AdjustedStart, _automaticZoom.ZoomedDepthLimits.AdjustedRange);
                }
                else
                {
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedScanLimits.Start, _automaticZoom.ZoomedScanLimits.Range);
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedScanLimits.Start, _automaticZoom.ZoomedScanLimits.Range);
                    DisplayAxes.InternalDataAxes[AxisType.Index].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedIndexLimits.Start, _automaticZoom.ZoomedIndexLimits.Range);
                    DisplayAxes.InternalDataAxes[AxisType.Depth].InternalReferenceAxis.BindAll(_automaticZoom.ZoomedDepthLimits.Start, _automaticZoom.ZoomedDepthLimits.Range);
                }
            }
            else
            {
                if (adjustPerspective)
                {
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalReferenceAxis.BindAll(_configurationScanLimits.AdjustedStart, _configurationScanLimits.AdjustedRange);
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalReferenceAxis.BindAll(_configurationScanLimits.AdjustedStart, _configurationScanLimits.AdjustedRange);
                    DisplayAxes.InternalDataAxes[AxisType.Index].InternalReferenceAxis.BindAll(_configurationIndexLimits.AdjustedStart, _configurationIndexLimits.AdjustedRange);
                    DisplayAxes.InternalDataAxes[AxisType.Depth].InternalReferenceAxis.BindAll(_configurationDepthLimits.AdjustedStart, _configurationDepthLimits.AdjustedRange);
                }
                else
                {
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalReferenceAxis.BindAll(_configurationScanLimits.Start, _configurationScanLimits.Range);
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalReferenceAxis.BindAll(_configurationScanLimits.Start, _configurationScanLimits.Range);
                    DisplayAxes.InternalDataAxes[AxisType.Index].InternalReferenceAxis.BindAll(_configurationIndexLimits.Start, _configurationIndexLimits.Range);
                    DisplayAxes.InternalDataAxes[AxisType.Depth].InternalReferenceAxis.BindAll(_configurationDepthLimits.Start, _configurationDepthLimits.Range);
                }
            }
        }

        /// <summary>
        /// Tolerates missing index and depth axes, and the scan loop does nothing when
        /// _scanDisplayAxes is empty, so it can run before the axes exist.
        /// </summary>
        private void UnbindAxes()
        {
            UnbindIfAvailable(AxisType.Depth);
            UnbindIfAvailable(AxisType.Index);
            foreach (KeyValuePair<Tuple<AxisType, Orientation>, IInternalDisplayAxis> scanAxe in _scanDisplayAxes)
            {
                scanAxe.Value.InternalReferenceAxis.UnbindAll();
            }
        }

        private void UnbindIfAvailable(AxisType axisType)
        {
            if (!DisplayAxes.InternalDataAxes.TryGetValue(axisType, out IInternalDisplayAxis axis))
            {
                return;
            }

            axis.InternalReferenceAxis.UnbindAll();
        }

        /// <summary>
        /// Moves the time-of-flight triggers from the previous group to the new one, then refreshes
        /// formation visibility when formations or ray tracing are shown.
        /// </summary>
        private void OnCurrentGroupChanged()
        {
            if (_scanConfiguration.CurrentGroup != null)
            {
                UnregisterToTimeOfFlightDiffractionEvents();
            }

            if (_scanConfiguration.CurrentGroup == null)
            {
                return;
            }

            RegisterToTimeOfFlightDiffractionEvents();

            if (_displayFormationsVisualizations || _diplayConventionalRayTracing)
            {
                UpdateFormationVisualizationVisibility();
                UpdateIsTFMFormationVisible();
            }
        }

        /// <summary>
        /// Probe visibility is refreshed only when probes are displayed, and formation visibility
        /// only when formations or ray tracing are shown.
        /// </summary>
        private void OnVisualizationModeChanged()
        {
            if (_displayProbeAndWedges)
            {
                UpdateProbeSolidsVisibility();
            }

            if (_displayFormationsVisualizations || _diplayConventionalRayTracing)
            {
                UpdateFormationVisualizationVisibility();
            }
        }

        /// <summary>
        /// The trigger that invoked this handler is disposed and recreated, so the crossing-depth
        /// trigger always tracks the current group's assembly.
        /// </summary>
        private void OnConventionalInspectionTechniqueChanged(InspectionTechnique technique)
        {
            UnregisterToTimeOfFlightDiffractionEvents();

            if (_displayFormationsVisualizations || _diplayConventionalRayTracing)
            {
                UpdateFormationVisualizationVisibility();
            }

            RegisterToTimeOfFlightDiffractionEvents();
        }

        /// <summary>
        /// Ray-tracing visibility depends on crossing depth only for the conventional technique;
        /// displayed formations refresh regardless of technique.
        /// </summary>
        private void OnProbeAssemblyCrossingDepthPercentageChanged()
        {
            if (_displayFormationsVisualizations || (ConventionalInspectionTechnique?.Value == InspectionTechnique.Conventional && _diplayConventionalRayTracing))
            {
                UpdateFormationVisualizationVisibility();
            }
        }

        /// <summary>
        /// Solids show when probes are displayed and either group visualization mode is off or this
        /// entry is the selected probe. Elements follow the solids, except that they are hidden for
        /// an axial pipe, a bar, or a linear- or matrix-coupled probe configuration; for example, a
        /// plate with LinearCoupled shows the solids but hides the elements.
        /// </summary>
        private void UpdateProbeSolidsVisibility()
        {
            foreach (IProbeSolids probeSolids in ProbeSolidsSelector.AvailableValues)
            {
                bool isCurrentProbeSolidAndInGroupVisualizationMode = !_scanConfiguration.IsGroupProbeVisualizationModeCurrent.Value || ProbeSolidsSelector.Value == probeSolids;
                probeSolids.AreSolidsVisible.Value = _displayProbeAndWedges && isCurrentProbeSolidAndInGroupVisualizationMode;
                probeSolids.AreElementsVisible.Value = probeSolids.AreSolidsVisible.Value;

                // Read from the current group, so the same configuration applies to every probe
                // entry in the loop.
                ProbeConfigurationType? currentProbeConfigurationType = _scanConfiguration.CurrentGroup.Value?.SourceProbeAssembly.Value.Pulser.ProbeConfiguration.Value;

                // Negated test: the loop continues, leaving elements equal to solid visibility,
                // unless one of the hiding cases holds.
                if (!(Specimen.PartType.Value == PartType.Pipe && Specimen.Pipe.ScanOrientation.Value == ScanOrientation.Axial ||
                      Specimen.PartType.Value == PartType.Bar ||
                      currentProbeConfigurationType == ProbeConfigurationType.LinearCoupled || currentProbeConfigurationType == ProbeConfigurationType.MatrixCoupled))
                {
                    continue;
                }

                // Only reached in the hiding cases, overriding the value copied from the solids.
                probeSolids.AreElementsVisible.Value = false;
            }
        }

        /// <summary>
        /// A visualization shows when formations are displayed, or when its group uses the
        /// conventional technique with ray tracing enabled, and either group visualization mode is
        /// off or it belongs to the current group. The TFM zone of influence shows only for the
        /// current group, only in Front or Front3DOnly, and only when formations are displayed.
        /// </summary>
        private void UpdateFormationVisualizationVisibility()
        {
            foreach (KeyValuePair<uint, IFormationVisualization> groupAndFormationVisualization in FormationVisualization)
            {
                uint groupId = groupAndFormationVisualization.Key;
                IFormationVisualization formationVisualization = groupAndFormationVisualization.Value;
                // Holds the negation of IsGroupProbeVisualizationModeCurrent: when true, every
                // group's visualization may show.
                bool isGroupProbeVisualizationMode = !_scanConfiguration.IsGroupProbeVisualizationModeCurrent.Value;
                bool isCurrentGroup = _scanConfiguration.CurrentGroup.Value?.ID == groupId;
                // A group ID that TryGetGroupByID cannot resolve counts as not conventional.
                bool isConventionalTechnique = _scanConfiguration.TryGetGroupByID(groupId, out IGroup group) &&
                                               group?.FormationSettings?.Conventional?.Value?.InspectionTechnique?.Value == InspectionTechnique.Conventional;
                formationVisualization.IsVisible.Value = (_displayFormationsVisualizations || (isConventionalTechnique && _diplayConventionalRayTracing)) &&
                                                         (isGroupProbeVisualizationMode || isCurrentGroup);
                bool isZoneOfInfluenceVisible = _perspective == Layout.Perspective.Front3DOnly || _perspective == Layout.Perspective.Front;
                formationVisualization.TotalFocusingMethodVisualization.IsTotalFocusingMethodZoneOfInfluenceVisible.Value = _displayFormationsVisualizations && isZoneOfInfluenceVisible && isCurrentGroup;
            }
        }

        /// <summary>
        /// Activates the palette axis when any formation has a non-null zone of influence that is
        /// marked visible, and deactivates it otherwise. The palette axis exists only when
        /// formations are displayed, so without them the lookup fails and nothing changes.
        /// </summary>
        private void UpdateIsTFMFormationVisible()
        {
            var isTotalFocusingMethodZoneOfInfluenceVisible = false;

            if (_displayFormationsVisualizations)
            {
                isTotalFocusingMethodZoneOfInfluenceVisible = FormationVisualization.Values.Any(f => f.TotalFocusingMethodVisualization.TotalFocusingMethodZoneOfInfluence.Value != null &&
                                                                                                     f.TotalFocusingMethodVisualization.IsTotalFocusingMethodZoneOfInfluenceVisible.Value);
            }

            if (DisplayAxes.InternalPaletteAxes.TryGetValue(PaletteType.TFMZoneOfInfluence, out IInternalDisplayAxis axis))
            {
                if (isTotalFocusingMethodZoneOfInfluenceVisible)
                {
                    axis.InternalElements.ActivateAll();
                }
                else
                {
                    axis.InternalElements.DeactivateAll();
                }
            }
        }

        /// <summary>
        /// Rebinds because a Bar disables zoomed limits, then pushes the thickness that matches the
        /// new part type.
        /// </summary>
        private void PartType_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ToggleAxesLimitsOverrideForViewAreaZoom();
            UpdateThicknessForZoom();
        }

        private void ProbeSolids_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateProbeSolidsVisibility();
        }

        /// <summary>
        /// Refreshes visibility for the changed dictionary, then rebuilds all observers so added
        /// and removed entries are covered.
        /// </summary>
        private void FormationVisualization_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            UpdateFormationVisualizationVisibility();
            UpdateIsTFMFormationVisible();
            StopObservingFormationVisualizations();
            StartObservingFormationVisualizations();
        }

        private void AutomaticZoom_CanZoomChanged(object sender, EventArgs e)
        {
            ToggleAxesLimitsOverrideForViewAreaZoom();
        }

        /// <summary>
        /// Stores the value first, because UpdatePerspective and the visibility methods read
        /// _perspective; the property notification is raised last, after the axes are already
        /// consistent.
        /// </summary>
        private void SetPerspective(Perspective perspective)
        {
            _perspective = perspective;

            if (SpecimenSolid != null)
            {
                SpecimenSolid.UpdateSolid(_perspective);

                // The cast leaves the update skipped when the mechanical settings do not implement
                // IInternalMechanicalSettings.
                var scanMode = _scanConfiguration.CurrentGroup.Value?.SourceProbeAssembly.Value?.MechanicalSettings;

                //Force update the probe position on 3D visualization.
                (scanMode as IInternalMechanicalSettings)?.ProbePositioning.Update();
            }

            UpdatePerspective();

            _perspectiveProperty.NotifyValuePropertyChanged();
        }

        /// <summary>
        /// Returns silently until the depth, scan and index data axes all exist. Axes are rebound
        /// before docking because the adjusted-versus-raw choice depends on Front3DOnly, and the
        /// automatic zoom then receives the new perspective.
        /// </summary>
        private void UpdatePerspective()
        {
            if (!DisplayAxes.InternalDataAxes.TryGetValue(AxisType.Depth, out IInternalDisplayAxis depthAxis))
            {
                return;
            }
            if (!DisplayAxes.InternalDataAxes.TryGetValue(AxisType.Scan, out IInternalDisplayAxis scanAxis))
            {
                return;
            }
            if (!DisplayAxes.InternalDataAxes.TryGetValue(AxisType.Index, out IInternalDisplayAxis indexAxis))
            {
                return;
            }
            ToggleAxesLimitsOverrideForViewAreaZoom();
            UpdatePerspective(_perspective, depthAxis, scanAxis, indexAxis);
            if (_automaticZoom != null)
            {
                _automaticZoom.Perspective = _perspective;
            }

            if (_displayFormationsVisualizations && FormationVisualization != null)
            {
                UpdateFormationVisualizationVisibility();
                UpdateIsTFMFormationVisible();
            }
        }

        /// <summary>
        /// Unlinks all zoom axes first, so only the axes of the new perspective end up linked, each
        /// under the current group ID. This requires a current group, because its ID is read
        /// without a null check.
        /// </summary>
        private void UpdatePerspective(Layout.Perspective perspective,
                                       IInternalDisplayAxis depthAxis,
                                       IInternalDisplayAxis scanAxis,
                                       IInternalDisplayAxis indexAxis)
        {
            uint currentGroupId = _scanConfiguration.CurrentGroup.Value.ID;
            _zoom.UnlinkAll();
            switch (perspective)
            {
                case Layout.Perspective.Front:
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalElements.DeactivateAll();
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalElements.DeactivateAll();
                    depthAxis.InternalElements.ActivateAll();
                    depthAxis.DockPosition.Value = DockPosition.Left;
                    depthAxis.Direction.Value = Direction.Inverted;
                    depthAxis.InternalZoom.IsZoomable.Value = true;
                    _zoom.LinkAxis(currentGroupId, depthAxis);
                    indexAxis.InternalElements.ActivateAll();
                    indexAxis.DockPosition.Value = DockPosition.Bottom;
                    indexAxis.Direction.Value = Direction.Normal;
                    indexAxis.InternalZoom.IsZoomable.Value = true;
                    _zoom.LinkAxis(currentGroupId, indexAxis);
                    break;

                // Side view plots depth against scan: the index axis is hidden and the
                // left-oriented scan axis becomes the data scan axis, docked at the bottom.
                case Layout.Perspective.Side:
                    indexAxis.InternalElements.DeactivateAll();
                    depthAxis.InternalElements.ActivateAll();
                    depthAxis.DockPosition.Value = DockPosition.Left;
                    depthAxis.Direction.Value = Direction.Inverted;
                    depthAxis.InternalZoom.IsZoomable.Value = true;
                    _zoom.LinkAxis(currentGroupId, depthAxis);

                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalElements.DeactivateAll();
                    IInternalDisplayAxis solidAxis = _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)];
                    // Replaces the scan data-axis entry, so later lookups of
                    // InternalDataAxes[Scan] return this axis.
                    DisplayAxes.InternalDataAxes[AxisType.Scan] = solidAxis;
                    solidAxis.InternalElements.ActivateAll();
                    solidAxis.DockPosition.Value = DockPosition.Bottom;
                    solidAxis.Direction.Value = Direction.Normal;
                    solidAxis.InternalZoom.IsZoomable.Value = true;
                    _zoom.LinkAxis(currentGroupId, solidAxis);
                    break;

                // Top view plots scan against index: the depth axis is hidden and the
                // bottom-oriented scan axis is docked on the left with a reversed direction.
                case Layout.Perspective.Top:
                    depthAxis.InternalElements.DeactivateAll();
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalElements.DeactivateAll();
                    IInternalDisplayAxis bottomAxis = _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)];
                    DisplayAxes.InternalDataAxes[AxisType.Scan] = bottomAxis;
                    bottomAxis.InternalElements.ActivateAll();
                    bottomAxis.DockPosition.Value = DockPosition.Left;
                    bottomAxis.Direction.Value = Direction.Reversed;
                    bottomAxis.InternalZoom.IsZoomable.Value = true;
                    _zoom.LinkAxis(currentGroupId, bottomAxis);
                    indexAxis.InternalElements.ActivateAll();
                    indexAxis.DockPosition.Value = DockPosition.Bottom;
                    indexAxis.Direction.Value = Direction.Normal;
                    indexAxis.InternalZoom.IsZoomable.Value = true;
                    _zoom.LinkAxis(currentGroupId, indexAxis);
                    break;

                // Only deactivates axes and links nothing to the zoom, since the view is 3D only.
                case Layout.Perspective.Front3DOnly:
                    depthAxis.InternalElements.DeactivateAll();
                    indexAxis.InternalElements.DeactivateAll();
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Bottom)].InternalElements.DeactivateAll();
                    _scanDisplayAxes[Tuple.Create(AxisType.Scan, Orientation.Left)].InternalElements.DeactivateAll();
                    break;

                // Any perspective value outside the four handled cases throws
                // NotSupportedException.
                default:
                    throw new NotSupportedException($"Invalid or unsupported perspective '{perspective}'.");
            }
        }

        private ITransformableWeldSolid GetWeldSolid()
        {
            return _scanConfiguration.Specimen.WeldGeometry;
        }

        private ICustomWeldOverlay GetCustomWeldOverlay()
        {
            return _scanConfiguration.Specimen.CustomWeldOverlay;
        }

        /// <summary>
        /// Only Plate and Pipe set a thickness; any other part type leaves the previous value on
        /// the automatic zoom.
        /// </summary>
        private void UpdateThicknessForZoom()
        {
            if (_automaticZoom == null)
            {
                return;
            }

            switch (_scanConfiguration.Specimen.PartType.Value)
            {
                case PartType.Plate:
                    _automaticZoom.SpecimenThickness = _scanConfiguration.Specimen.Plate.Thickness.Value;
                    break;

                case PartType.Pipe:
                    _automaticZoom.SpecimenThickness = _scanConfiguration.Specimen.Pipe.Thickness.Value;
                    break;
            }
        }

        /// <summary>
        /// Takes the zoom-pan for this axis type from the current group and creates the axis under
        /// that group's ID; the cast throws InvalidCastException if the group is not an
        /// IInternalGroup.
        /// </summary>
        private void CreateAxis(AxisType axisType)
        {
            IZoomPan zoomPan = ((IInternalGroup)_scanConfiguration.CurrentGroup.Value).Zooms.GetZoomPan(axisType);
            uint id = _scanConfiguration.CurrentGroup.Value.ID;

            IInternalDisplayAxis internalAxis = _displayAxisFactory.Create(axisType, id, zoomPan);

            DisplayAxes.InternalDataAxes.Add(axisType, internalAxis);
        }

        /// <summary>
        /// Both scan axes share one zoom-pan and group ID, differing only in orientation.
        /// InternalDataAxes[Scan] starts as whichever entry the dictionary yields first, until Side
        /// or Top repoints it.
        /// </summary>
        private void CreateScanAxes()
        {
            AxisType scanAxe = AxisType.Scan;
            IZoomPan zoomPan = ((IInternalGroup)_scanConfiguration.CurrentGroup.Value).Zooms.GetZoomPan(scanAxe);
            uint id = _scanConfiguration.CurrentGroup.Value.ID;

            _scanDisplayAxes.Add(Tuple.Create(scanAxe, Orientation.Left), _displayAxisFactory.Create(scanAxe, id, zoomPan, Orientation.Left));
            _scanDisplayAxes.Add(Tuple.Create(scanAxe, Orientation.Bottom), _displayAxisFactory.Create(scanAxe, id, zoomPan, Orientation.Bottom));
            DisplayAxes.InternalDataAxes.Add(scanAxe, _scanDisplayAxes.First().Value);
        }

        /// <summary>
        /// Disposes both scan axes and then empties the dictionary.
        /// </summary>
        private void ClearAndDisposeScanAxes()
        {
            foreach (var axis in _scanDisplayAxes)
            {
                axis.Value.Dispose();
            }

            _scanDisplayAxes.Clear();
        }

        /// <summary>
        /// Creates an axis not tied to a group, binds its range to the configured amplitude start
        /// and range, and selects the first zone-of-influence palette, the same one
        /// BindToConfiguration puts in the palette property.
        /// </summary>
        private void CreatePaletteAxis(PaletteType paletteType)
        {
            IInternalDisplayAxis internalAxis = _displayAxisFactory.CreateDisconnected(paletteType);
            internalAxis.InternalReferenceAxis.BindAll(_scanConfiguration.TFMZoneOfInfluenceAmplitudeAxisStart, _scanConfiguration.TFMZoneOfInfluenceAmplitudeAxisRange);
            internalAxis.Elements[0].PaletteBar.ModelPalette.Value = _scanConfiguration.TFMZoneOfInfluenceAmplitudePalettes.TFMZoneOfInfluencePalettes[0];
            DisplayAxes.InternalPaletteAxes.Add(paletteType, internalAxis);
        }

        /// <summary>
        /// Registers nothing when the group has no conventional technique property; the
        /// crossing-depth trigger is added only when the current assembly exposes that percentage.
        /// </summary>
        private void RegisterToTimeOfFlightDiffractionEvents()
        {
            if (ConventionalInspectionTechnique != null)
            {
                _inspectionTechniqueChangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(ConventionalInspectionTechnique, OnConventionalInspectionTechniqueChanged);
                if (_scanConfiguration.CurrentGroup.Value.SourceProbeAssembly?.Value.CrossingDepthPercentage != null)
                {
                    _crossingDepthPercentageChangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_scanConfiguration.CurrentGroup.Value.SourceProbeAssembly.Value.CrossingDepthPercentage,
                                                                                                                        _ => OnProbeAssemblyCrossingDepthPercentageChanged());
                }
            }
        }

        /// <summary>
        /// Nulls each trigger after disposing it, so repeated calls, as in Dispose after an unbind,
        /// do nothing more.
        /// </summary>
        private void UnregisterToTimeOfFlightDiffractionEvents()
        {
            _inspectionTechniqueChangeTrigger?.Dispose();
            _inspectionTechniqueChangeTrigger = null;

            _crossingDepthPercentageChangeTrigger?.Dispose();
            _crossingDepthPercentageChangeTrigger = null;
        }
    }
}
