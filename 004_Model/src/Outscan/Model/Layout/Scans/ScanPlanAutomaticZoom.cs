/*
 * Computes automatic zoom limits for the scan, index and depth axes of a scan-plan view. It unions
 * bounding boxes from the weld geometry, the probe wedges, the computation zones of the formation
 * visualizations and an optional custom weld overlay, then widens the result by
 * ScanPlanMarginPercentage. The constructor subscribes to change events on all of these sources,
 * and each handler calls Update. Update writes start and range values into six numeric properties
 * that back the three exposed AxisNumericLimits, and sets CanZoom from whether the box suits the
 * current Perspective. Unregister detaches every handler and disposes the limits, so call it once
 * the instance is no longer needed.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.Display;
using Minoza.Model.Probe;
using Minoza.Model.Specimen;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace Minoza.Model.Layout.Scans
{
	internal class ScanPlanAutomaticZoom : IFormationVisualizationObserver
	{
		#region Fields

		/// <summary>
		/// Lower and upper full boundary given to each of the six bounded axis values built in
		/// InitializeProperties.
		/// </summary>
		private const double MinimumLimit = -20000;
		private const double MaximumLimit = 20000;

		/// <summary>
		/// One wrapper per formation visualization, keyed by the same uint keys as
		/// _formationVisualizations; each wrapper is given this instance as its observer and is
		/// disposed in ClearReactiveComputationZones.
		/// </summary>
		private readonly Dictionary<uint, ReactiveFormationVisualization> _reactiveFormationVisualizations =
			new Dictionary<uint, ReactiveFormationVisualization>();

		private readonly ITransformableWeldSolid _weld;
		private readonly IObservableReadOnlyList<IProbeSolids> _probes;
		private readonly IObservableReadOnlyDictionary<uint, IFormationVisualization> _formationVisualizations;
		private bool _canZoom;
		private bool _ignoreProbes;
		private Perspective _perspective;
		private double _specimenThickness;
		/// <summary>
		/// Backing storage for the six bounded values; each is read through a getter lambda and
		/// written only through the matching Set* method.
		/// </summary>
		private double _indexStartValue;
		private double _indexRangeValue;
		private double _depthStartValue;
		private double _depthRangeValue;
		private double _scanStartValue;
		private double _scanRangeValue;
		/// <summary>
		/// Bounded wrappers over the backing doubles; they are the source values of the
		/// IndexAxisStart through ScanAxisRange numeric properties.
		/// </summary>
		private IBoundedValue<double> _indexStartBounded;
		private IBoundedValue<double> _indexRangeBounded;
		private IBoundedValue<double> _depthStartBounded;
		private IBoundedValue<double> _depthRangeBounded;
		private IBoundedValue<double> _scanStartBounded;
		private IBoundedValue<double> _scanRangeBounded;
		/// <summary>
		/// Readonly, built once in the constructor from the numeric properties, and disposed in
		/// Unregister.
		/// </summary>
		private readonly AxisNumericLimits _zoomedScanLimits;
		private readonly AxisNumericLimits _zoomedIndexLimits;
		private readonly AxisNumericLimits _zoomedDepthLimits;
		private readonly ICustomWeldOverlay _customWeldOverlay;

		#endregion

		#region Properties

		public event EventHandler CanZoomChanged;

		public AxisNumericLimits ZoomedScanLimits
		{
			get { return _zoomedScanLimits; }
		}

		public AxisNumericLimits ZoomedIndexLimits
		{
			get { return _zoomedIndexLimits; }
		}

		public AxisNumericLimits ZoomedDepthLimits
		{
			get { return _zoomedDepthLimits; }
		}

		/// <summary>
		/// Setting this recomputes immediately; when true, probe wedges are left out of the
		/// combined box.
		/// </summary>
		public bool IgnoreProbes
		{
			get { return _ignoreProbes; }
			set
			{
				_ignoreProbes = value;
				Update();
			}
		}

		/// <summary>
		/// Selects which pair of axes must have a positive extent in AreAxesValid; setting it
		/// recomputes immediately.
		/// </summary>
		public Perspective Perspective
		{
			get { return _perspective; }
			set
			{
				_perspective = value;
				Update();
			}
		}

		/// <summary>
		/// Used only in the no-weld fallback box as the nominal depth; setting it recomputes
		/// immediately.
		/// </summary>
		public double SpecimenThickness
		{
			get { return _specimenThickness; }
			set
			{
				_specimenThickness = value;
				Update();
			}
		}

		/// <summary>
		/// Unlike the three properties above, these plain auto-properties do not call Update, so
		/// changes take effect on the next recomputation. The probe margin defaults to 10, the zone
		/// margin to 5, and the rest to zero or false.
		/// </summary>
		public double ProbeMarginPercentage { get; set; } = 10;
		public double ComputationZoneMarginPercentage { get; set; } = 5;
		public bool CenterScanAxisAtZeroWhenPossible { get; set; }
		public bool CenterIndexAxisAtZeroWhenPossible { get; set; }
		public double WeldMarginPercentage { get; set; }
		public double WeldFixedMargin { get; set; }
		public double ScanPlanMarginPercentage { get; set; }
        /// <summary>
        /// Reflects the result of the last Update; the setter raises CanZoomChanged only when the
        /// value actually changes.
        /// </summary>
        public bool CanZoom
        {
            get { return _canZoom; }
            private set
            {
                if (_canZoom == value)
                {
                    return;
                }

                _canZoom = value;
                CanZoomChanged?.Invoke(this, new EventArgs());
            }
        }

        #endregion

        #region Constructor and Destructor

        /// <summary>Initializes a new instance of the <see cref="ScanPlanAutomaticZoom"/> class.</summary>
        /// <param name="weld"> The weld.</param>
        /// <param name="customWeldOverlay"> CustomWeldOverlay</param>
        /// <param name="probes">The probes.</param>
        /// <param name="formationVisualizations">The formation visualizations.</param>
        /// <exception cref="System.ArgumentNullException">Thrown when one or more required arguments are null.</exception>
        public ScanPlanAutomaticZoom(
			ITransformableWeldSolid weld,
            ICustomWeldOverlay customWeldOverlay,
			IObservableReadOnlyList<IProbeSolids> probes,
			IObservableReadOnlyDictionary<uint, IFormationVisualization> formationVisualizations)
		{
			// Only weld and probes are null-checked; formationVisualizations may be null, and
			// every method that uses it tests for that.
			if (weld == null)
			{
				throw new ArgumentNullException("weld");
			}

			if (probes == null)
			{
				throw new ArgumentNullException("probes");
			}

            _weld = weld;
            _customWeldOverlay = customWeldOverlay;
            _probes = probes;
			_formationVisualizations = formationVisualizations;
			// Must run before the limits are built, because the AxisNumericLimits constructors
			// receive these properties and would otherwise get null.
			InitializeProperties();
			_zoomedIndexLimits = new AxisNumericLimits(IndexAxisStart, IndexAxisRange);
			_zoomedDepthLimits = new AxisNumericLimits(DepthAxisStart, DepthAxisRange);
			_zoomedScanLimits = new AxisNumericLimits(ScanAxisStart, ScanAxisRange);

			// Solid and overlay-matrix changes share a handler that reacts only to "Value";
			// segment collections trigger Update on any change.
			_weld.Solid.PropertyChanged += Weld_PropertyChanged;
			_weld.LeftSideSegments.CollectionChanged += WeldSideSegments_CollectionChanged;
			_weld.RightSideSegments.CollectionChanged += WeldSideSegments_CollectionChanged;
			_weld.UpperCapSideSegments.CollectionChanged += WeldSideSegments_CollectionChanged;
			_weld.LowerCapSideSegments.CollectionChanged += WeldSideSegments_CollectionChanged;
            _customWeldOverlay.Segments.CollectionChanged += WeldSideSegments_CollectionChanged; 
            _customWeldOverlay.TransformationMatrix.PropertyChanged += Weld_PropertyChanged;
            _customWeldOverlay.UseCustomOverlayAutoZoom.PropertyChanged += UseCustomOverlayAutoZoomOnPropertyChanged;
			_weld.HazWidth.PropertyChanged += HazWidth_PropertyChanged;
			_probes.CollectionChanged += Probes_CollectionChanged;

			// Subscriptions are made before the first Update, so every later change to any source
			// recomputes the zoom.
			BindToProbes();
			BindToComputationZones();
			InitializeFormationVisualization();
			Update();
		}

		/// <summary>Unregisters this instance.</summary>
		public void Unregister()
		{
			_zoomedScanLimits.Dispose();
			_zoomedIndexLimits.Dispose();
			_zoomedDepthLimits.Dispose();
			_weld.Solid.PropertyChanged -= Weld_PropertyChanged;
			_weld.LeftSideSegments.CollectionChanged -= WeldSideSegments_CollectionChanged;
			_weld.RightSideSegments.CollectionChanged -= WeldSideSegments_CollectionChanged;
			_weld.UpperCapSideSegments.CollectionChanged -= WeldSideSegments_CollectionChanged;
			_weld.LowerCapSideSegments.CollectionChanged -= WeldSideSegments_CollectionChanged;
			_weld.HazWidth.PropertyChanged -= HazWidth_PropertyChanged;
            _customWeldOverlay.Segments.CollectionChanged -= WeldSideSegments_CollectionChanged;
            _customWeldOverlay.TransformationMatrix.PropertyChanged -= Weld_PropertyChanged;
            _customWeldOverlay.UseCustomOverlayAutoZoom.PropertyChanged -= UseCustomOverlayAutoZoomOnPropertyChanged;
            _probes.CollectionChanged -= Probes_CollectionChanged;

			// Probe handlers are attached per probe, so each current probe must be unbound
			// individually; the list-level handler above does not cover them.
			foreach (IProbeSolids probe in _probes)
			{
				UnbindFromProbe(probe);
			}

			// Detaches the collection handler and then disposes and clears all reactive wrappers.
			UnbindFromComputationZones();
			ClearReactiveComputationZones();
		}

		/// <summary>
		/// Built once in InitializeProperties; Update assigns their Value to push new limits
		/// through the bounded values into the backing fields.
		/// </summary>
		private INumericProperty<double> IndexAxisStart { get; set; }
		private INumericProperty<double> IndexAxisRange { get; set; }
		private INumericProperty<double> DepthAxisStart { get; set; }
		private INumericProperty<double> DepthAxisRange { get; set; }
		private INumericProperty<double> ScanAxisStart { get; set; }
		private INumericProperty<double> ScanAxisRange { get; set; }

		#endregion

		/// <summary>Initializes the properties.</summary>
		private void InitializeProperties()
		{
			// Canonical step sets passed per unit type to each numeric property builder: the first
			// set for Distance units and the second for RelativeDistance units.
			var canonics = new[] { 0.01, 0.1, 1, 10 };
			var outerCanonics = new[] { 0.001, 0.05, 0.5, 1.0 };

			// Each axis follows the same pattern: a bounded value bound to one backing field and
			// limited to ±20000, wrapped in a numeric property shown in the current distance unit.
			_indexStartBounded = new BoundedValueBuilder<double>()
				.SetValue(() => _indexStartValue, SetIndexStart)
				.SetUnitType(UnitType.Distance)
				.SetFullBoundary(MinimumLimit, MaximumLimit)
				.BuildResult();
			IndexAxisStart = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
				.SetSourceValue(_indexStartBounded)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Distance, canonics, 1, 2)
				.AddUnitParameters(UnitType.RelativeDistance, outerCanonics, 0.5, 3)
				.BuildResult();
			_indexRangeBounded = new BoundedValueBuilder<double>()
				.SetValue(() => _indexRangeValue, SetIndexRange)
				.SetUnitType(UnitType.Distance)
				.SetFullBoundary(MinimumLimit, MaximumLimit)
				.BuildResult();
			IndexAxisRange = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
				.SetSourceValue(_indexRangeBounded)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Distance, canonics, 1, 2)
				.AddUnitParameters(UnitType.RelativeDistance, outerCanonics, 0.5, 3)
				.BuildResult();

			_depthStartBounded = new BoundedValueBuilder<double>()
				.SetValue(() => _depthStartValue, SetDepthStart)
				.SetUnitType(UnitType.Distance)
				.SetFullBoundary(MinimumLimit, MaximumLimit)
				.BuildResult();
			DepthAxisStart = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
				.SetSourceValue(_depthStartBounded)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Distance, canonics, 1, 2)
				.AddUnitParameters(UnitType.RelativeDistance, outerCanonics, 0.5, 3)
				.BuildResult();
			_depthRangeBounded = new BoundedValueBuilder<double>()
				.SetValue(() => _depthRangeValue, SetDepthRange)
				.SetUnitType(UnitType.Distance)
				.SetFullBoundary(MinimumLimit, MaximumLimit)
				.BuildResult();
			DepthAxisRange = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
				.SetSourceValue(_depthRangeBounded)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Distance, canonics, 1, 2)
				.AddUnitParameters(UnitType.RelativeDistance, outerCanonics, 0.5, 3)
				.BuildResult();

			_scanStartBounded = new BoundedValueBuilder<double>()
				.SetValue(() => _scanStartValue, SetScanStart)
				.SetUnitType(UnitType.Distance)
				.SetFullBoundary(MinimumLimit, MaximumLimit)
				.BuildResult();
			ScanAxisStart = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
				.SetSourceValue(_scanStartBounded)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Distance, canonics, 1, 2)
				.AddUnitParameters(UnitType.RelativeDistance, outerCanonics, 0.5, 3)
				.BuildResult();
			_scanRangeBounded = new BoundedValueBuilder<double>()
				.SetValue(() => _scanRangeValue, SetScanRange)
				.SetUnitType(UnitType.Distance)
				.SetFullBoundary(MinimumLimit, MaximumLimit)
				.BuildResult();
			ScanAxisRange = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
				.SetSourceValue(_scanRangeBounded)
				.SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
				.AddUnitParameters(UnitType.Distance, canonics, 1, 2)
				.AddUnitParameters(UnitType.RelativeDistance, outerCanonics, 0.5, 3)
				.BuildResult();
		}

		/// <summary>
		/// Setter callbacks for the bounded values; each only stores the value and triggers no
		/// recomputation.
		/// </summary>
		private void SetIndexStart(double indexStart)
		{
			_indexStartValue = indexStart;
		}

		private void SetIndexRange(double indexRange)
		{
			_indexRangeValue = indexRange;
		}

		private void SetDepthStart(double depthStart)
		{
			_depthStartValue = depthStart;
		}

		private void SetDepthRange(double depthRange)
		{
			_depthRangeValue = depthRange;
		}

		private void SetScanStart(double scanStart)
		{
			_scanStartValue = scanStart;
		}

		private void SetScanRange(double scanRange)
		{
			_scanRangeValue = scanRange;
		}

		#region Event Handlers

		private void UseCustomOverlayAutoZoomOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only "Value" changes on the auto-zoom flag matter, because the flag decides whether
			// the overlay box is included.
			if (!e.PropertyName.Equals("Value"))
			{
				return;
			}

			Update();
		}
		private void Weld_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (!e.PropertyName.Equals("Value"))
			{
				return;
			}

			Update();
		}

		/// <summary>
		/// Any change to a weld or overlay segment collection can move the weld area box, so the
		/// event arguments are ignored.
		/// </summary>
		private void WeldSideSegments_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			Update();
		}

		private void HazWidth_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			Update();
		}

		private void Probes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Departing probes are unbound first, because they no longer appear in _probes and
			// BindToProbes cannot reach them.
			if (e.OldItems != null)
			{
				foreach (IProbeSolids probe in e.OldItems)
				{
					UnbindFromProbe(probe);
				}
			}

			// Rebinds every current probe; since BindToProbes unbinds before binding, probes that
			// were already bound do not get duplicate handlers.
			BindToProbes();

			Update();
		}

		private void InitializeFormationVisualization()
		{
			// A null source is allowed and simply means there are no computation zones to track.
			if (_formationVisualizations == null)
			{
				return;
			}
			foreach (var pair in _formationVisualizations)
			{
				// Dictionary.Add throws on a duplicate key, so each source key may be wrapped only
				// once.
				_reactiveFormationVisualizations.Add(pair.Key, new ReactiveFormationVisualization(this, pair.Value));
			}
		}

		private void FormationVisualizationsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Keeps the wrapper dictionary in step with the source: Reset disposes and clears all
			// wrappers, Add wraps each new entry, Remove drops entries by key, and Move changes
			// nothing. Update runs after every action.
			switch (e.Action)
			{
				case NotifyCollectionChangedAction.Reset:
					ClearReactiveComputationZones();
					break;

				case NotifyCollectionChangedAction.Add:
					{
						var entries = e.NewItems;
						foreach (KeyValuePair<uint, IFormationVisualization> entry in entries)
						{
							_reactiveFormationVisualizations.Add(entry.Key,
								new ReactiveFormationVisualization(this, entry.Value));
						}
						break;
					}

				case NotifyCollectionChangedAction.Remove:
					{
						var entries = e.OldItems;
						foreach (KeyValuePair<uint, IFormationVisualization> entry in entries)
						{
							_reactiveFormationVisualizations.Remove(entry.Key);
						}
						break;
					}

				case NotifyCollectionChangedAction.Move:
					break;
			}
			Update();
		}

		/// <summary>Binds to probes.</summary>
		private void BindToProbes()
		{
			// Unbinding before binding makes this idempotent, which is needed because
			// Probes_CollectionChanged calls it for the whole list on every change.
			foreach (IProbeSolids probe in _probes)
			{
				UnbindFromProbe(probe);
				probe.PulserWedgeSolid.Top.PropertyChanged += SomeProbe_PropertyChanged;
				probe.PulserWedgeSolid.Side.PropertyChanged += SomeProbe_PropertyChanged;
				probe.PulserWedgeSolid.TransformationMatrix.PropertyChanged += SomeProbe_PropertyChanged;
				// The receiver wedge is optional; when absent, only the pulser wedge is watched.
				if (probe.ReceiverWedgeSolid != null)
				{
					probe.ReceiverWedgeSolid.Top.PropertyChanged += SomeProbe_PropertyChanged;
					probe.ReceiverWedgeSolid.Side.PropertyChanged += SomeProbe_PropertyChanged;
					probe.ReceiverWedgeSolid.TransformationMatrix.PropertyChanged += SomeProbe_PropertyChanged;
				}
			}
		}

		private void UnbindFromProbe(IProbeSolids probe)
		{
			probe.PulserWedgeSolid.Top.PropertyChanged -= SomeProbe_PropertyChanged;
			probe.PulserWedgeSolid.Side.PropertyChanged -= SomeProbe_PropertyChanged;
			probe.PulserWedgeSolid.TransformationMatrix.PropertyChanged -= SomeProbe_PropertyChanged;
			if (probe.ReceiverWedgeSolid != null)
			{
				probe.ReceiverWedgeSolid.Top.PropertyChanged -= SomeProbe_PropertyChanged;
				probe.ReceiverWedgeSolid.Side.PropertyChanged -= SomeProbe_PropertyChanged;
				probe.ReceiverWedgeSolid.TransformationMatrix.PropertyChanged -= SomeProbe_PropertyChanged;
			}
		}

		/// <summary>Clears the computation zones.</summary>
		private void ClearReactiveComputationZones()
		{
			// Every wrapper is disposed before the dictionary is emptied, so no wrapper stays
			// alive without being tracked.
			foreach (ReactiveFormationVisualization reactiveFormationVisualization in _reactiveFormationVisualizations.Values)
			{
				reactiveFormationVisualization.Dispose();
			}
			_reactiveFormationVisualizations.Clear();
		}

		/// <summary>Binds to computation zones.</summary>
		private void BindToComputationZones()
		{
			if (_formationVisualizations == null)
			{
				return;
			}
			_formationVisualizations.CollectionChanged += FormationVisualizationsCollectionChanged;
		}

		private void UnbindFromComputationZones()
		{
			if (_formationVisualizations == null)
			{
				return;
			}
			_formationVisualizations.CollectionChanged -= FormationVisualizationsCollectionChanged;
		}

		/// <summary>Somes the probe property changed.</summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
		private void SomeProbe_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Wedge Top, Side and TransformationMatrix all report through here; only "Value"
			// changes move the wedge geometry.
			if (!e.PropertyName.Equals("Value"))
			{
				return;
			}

			Update();
		}

		#endregion

		/// <summary>Updates this instance.</summary>
		public void Update()
		{
			// The four source boxes are computed independently; the weld box is never empty
			// because it falls back to a fixed box when no weld data exists.
			BoundingBox weldAreaBoundingBox = CalculateWeldAreaBoundingBox();
			BoundingBox allProbesBoundingBox = CalculateAllProbesBoundingBox();
			BoundingBox allComputationZonesBoundingBox = CalculateAllComputationZonesBoundingBox();
			BoundingBox customWeldOverlayBoundingBox = CalculateCustomWeldOverlayBoundingBox();
			BoundingBox scanPlanBoundingBox = weldAreaBoundingBox
				.Union(allProbesBoundingBox)
				.Union(allComputationZonesBoundingBox)
                .Union(customWeldOverlayBoundingBox)
				.AddMargin(ScanPlanMarginPercentage);
			// IsValid is checked first; AreAxesValid then requires positive extents on the axes
			// the current Perspective shows.
			bool areAxesValid = scanPlanBoundingBox.IsValid() && AreAxesValid(scanPlanBoundingBox);
			if (areAxesValid)
			{
				// True when the probe list is empty, so centering at zero is applied only when
				// there are no probes and the matching Center...WhenPossible flag is set.
				bool areProbesUsed = !_probes.Any();
				_zoomedScanLimits.AlwaysCenteredAtZero = CenterScanAxisAtZeroWhenPossible && areProbesUsed;
				_zoomedIndexLimits.AlwaysCenteredAtZero = CenterIndexAxisAtZeroWhenPossible && areProbesUsed;

				// Width, Depth and ScanLength are the box extents, so each axis range is its
				// length rather than its end coordinate.
				IndexAxisStart.Value = scanPlanBoundingBox.BoundingBoxIndexMin;
				IndexAxisRange.Value = scanPlanBoundingBox.Width;
				DepthAxisStart.Value = scanPlanBoundingBox.BoundingBoxDepthMin;
				DepthAxisRange.Value = scanPlanBoundingBox.Depth;
				ScanAxisStart.Value = scanPlanBoundingBox.BoundingBoxScanMin;
				ScanAxisRange.Value = scanPlanBoundingBox.ScanLength;
                
			}
			// When the axes are invalid, the previous start and range values are kept and only
			// CanZoom turns false.
			CanZoom = areAxesValid;
		}

		#region Calculation

		/// <summary>Calculates the weld area bounding box.</summary>
		/// <returns></returns>
		private BoundingBox CalculateWeldAreaBoundingBox()
		{
			// The lower cap segments are not part of this existence test, so lower cap segments
			// alone do not avoid the fallback box.
			bool weldExistence = _weld.Solid.Value != null;
			bool leftSideSegmentsExistence = _weld.LeftSideSegments.Any();
			bool rightSideSegmentsExistence = _weld.RightSideSegments.Any();
			bool upperCapSideSegmentsExistence = _weld.UpperCapSideSegments.Any();

			if (!weldExistence && !leftSideSegmentsExistence && !rightSideSegmentsExistence && !upperCapSideSegmentsExistence)
			{
				// Fallback box centred on zero with half-size WeldFixedMargin, spanning depth down
				// to the specimen thickness. For example, a margin of 5 and a thickness of 20 give
				// index -5..5, depth -5..25 and scan -5..5.
				return new BoundingBox
				{
					BoundingBoxIndexMin = -WeldFixedMargin,
					BoundingBoxIndexMax = WeldFixedMargin,
					BoundingBoxDepthMin = -WeldFixedMargin,
					BoundingBoxDepthMax = _specimenThickness + WeldFixedMargin,
					BoundingBoxScanMin = -WeldFixedMargin,
					BoundingBoxScanMax = WeldFixedMargin
				};
			}

			var boundingBox = new BoundingBox();
			BoundingBox leftSideBoundingBox = BoundingBox.FromSegments(_weld.LeftSideSegments);
			BoundingBox rightSideBoundingBox = BoundingBox.FromSegments(_weld.RightSideSegments);
			BoundingBox upperCapSideBoundingBox = CalculateWeldUpperCapAreaBoundingBox();
			BoundingBox lowerCapSideBoundingBox = CalculateWeldLowerCapAreaBoundingBox();

			// Converts segment coordinates into the current distance unit; the cap boxes are
			// converted inside their own helpers.
			double conversionFactor = UnitUtils.GetConversionFactor(UnitType.Distance, Units.Instance.DistanceUnitType.Value);
			leftSideBoundingBox.ApplyConversionFactor(conversionFactor);
			rightSideBoundingBox.ApplyConversionFactor(conversionFactor);

			//index calculation
			double maximumLeftComponent = Math.Min(leftSideBoundingBox.BoundingBoxIndexMax, 0.0);
			// Gap between each side and the zero line, or 0 when the side crosses zero; the
			// half-width covers the side width plus this gap plus the HAZ width.
			double maximumRightComponent = Math.Max(rightSideBoundingBox.BoundingBoxIndexMin, 0.0);
			double max = Math.Max(
				leftSideBoundingBox.Width + Math.Abs(maximumLeftComponent) + _weld.HazWidth.Value * conversionFactor,
				rightSideBoundingBox.Width + maximumRightComponent + _weld.HazWidth.Value * conversionFactor);
			double mass = Math.Max(lowerCapSideBoundingBox.Width, upperCapSideBoundingBox.Width);
			// Takes the wider cap into account, so the symmetric half-width is at least half the
			// widest cap. For example, left width 10 ending at -2 with HAZ 3 gives 15, right width
			// 8 starting at 1 gives 12, and a cap width of 20 gives 10, so max is 15 and width is
			// 30.
			max = Math.Max(max, mass / 2);
			double width = 2 * max;
			double weldMarginFactor = WeldMarginPercentage / 100;
			// The multiplier is 0 when there is no percentage, which turns the percentage-based
			// bounds into 0 so the fixed-margin bounds win. With 10% and a fixed margin of 5, the
			// bounds are min(-20, -16.5) = -20 and max(20, 13) = 20.
			double multiplier = WeldMarginPercentage > 0 ? 1 + weldMarginFactor : 0;
			double minimumBoundsX1 = -max - WeldFixedMargin;
			double minimumBoundsX2 = -(max * multiplier);
			boundingBox.BoundingBoxIndexMin = Math.Min(minimumBoundsX1, minimumBoundsX2);
			double maximumBoundsX1 = boundingBox.BoundingBoxIndexMin + width + (2 * WeldFixedMargin);
			double maximumBoundsX2 = boundingBox.BoundingBoxIndexMin + width * multiplier;
			boundingBox.BoundingBoxIndexMax = Math.Max(maximumBoundsX1, maximumBoundsX2);

			//depth calculation
			double depth = Math.Max(leftSideBoundingBox.Depth, rightSideBoundingBox.Depth);
			double minimumBoundsY1 = -WeldFixedMargin;
			double minimumBoundsY2 = -(depth * weldMarginFactor);
			// Clamping cap depths at 0 stops a negative cap depth from shrinking the range. For
			// example, depth 20, fixed margin 5, 10% and an upper cap of 2 give min(-5, -2) - 2 =
			// -7.
			boundingBox.BoundingBoxDepthMin = Math.Min(minimumBoundsY1, minimumBoundsY2) - Math.Max(0, upperCapSideBoundingBox.Depth);
			double maximumBoundsY1 = boundingBox.BoundingBoxDepthMin + depth + (2 * WeldFixedMargin);
			double maximumBoundsY2 = boundingBox.BoundingBoxDepthMin + depth + (2 * weldMarginFactor * depth);
			// Continuing the example with a lower cap of 1: max(-7 + 30, -7 + 24) + 2 + 1 = 26, so
			// the depth range is -7..26.
			boundingBox.BoundingBoxDepthMax = Math.Max(maximumBoundsY1, maximumBoundsY2) + (Math.Max(0, upperCapSideBoundingBox.Depth) + Math.Max(0, lowerCapSideBoundingBox.Depth));

			//scan calculation
			double half = Math.Max(WeldFixedMargin, 1);
			boundingBox.AddPoint(new Point(-half, 0.0, 0.0));
			boundingBox.AddPoint(new Point(half, 0.0, 0.0));

			return boundingBox;
		}

		private BoundingBox CalculateWeldUpperCapAreaBoundingBox()
		{
			var boundingBox = new BoundingBox();
			// Returns an empty box when there is no upper cap, so both the width and depth code
			// paths can use it without a null check.
			if (!_weld.UpperCapSideSegments.Any())
			{
				return boundingBox;
			}

			boundingBox = BoundingBox.FromSegments(_weld.UpperCapSideSegments);
			double conversionFactor = UnitUtils.GetConversionFactor(UnitType.Distance, Units.Instance.DistanceUnitType.Value);
			boundingBox.ApplyConversionFactor(conversionFactor);
			return boundingBox;
		}

		private BoundingBox CalculateWeldLowerCapAreaBoundingBox()
		{
			var boundingBox = new BoundingBox();
			if (!_weld.LowerCapSideSegments.Any())
			{
				return boundingBox;
			}

			boundingBox = BoundingBox.FromSegments(_weld.LowerCapSideSegments);
			double conversionFactor = UnitUtils.GetConversionFactor(UnitType.Distance, Units.Instance.DistanceUnitType.Value);
			boundingBox.ApplyConversionFactor(conversionFactor);
			return boundingBox;
		}

        private BoundingBox CalculateCustomWeldOverlayBoundingBox()
        {
            BoundingBox boundingBox = new BoundingBox();

            // The overlay counts only when auto-zoom is enabled for it and it has segments;
            // otherwise an empty box is returned.
            if (!_customWeldOverlay.UseCustomOverlayAutoZoom.Value || !_customWeldOverlay.Segments.Any())
            {
                return boundingBox;
            }

            var transform = _customWeldOverlay.TransformationMatrix.Value;
            // Segments are first placed with the overlay transformation matrix, then given a fixed
            // 10 percent margin independent of the configurable percentages.
            boundingBox = BoundingBox.FromSegments(_customWeldOverlay.Segments.Select(s => s.Transform(transform)));

            boundingBox = boundingBox.AddMargin(10);

            return boundingBox;
        }


        /// <summary>Calculates all probes bounding box.</summary>
        /// <returns></returns>
        private BoundingBox CalculateAllProbesBoundingBox()
		{
			// Returns an empty box when probes are ignored or absent, so the union in Update is
			// driven by the other sources.
			if (IgnoreProbes || !_probes.Any())
				return new BoundingBox();

			var boundingBox = new BoundingBox();
			foreach (IProbeSolids probe in _probes)
			{
				BoundingBox probeBoundingBox = CalculateSingleProbeBoundingBox(probe);
				boundingBox = boundingBox.Union(probeBoundingBox);
			}

			return boundingBox;
		}

		/// <summary>Calculates the single probe bounding box.</summary>
		/// <param name="probe">The probe.</param>
		/// <returns></returns>
		private BoundingBox CalculateSingleProbeBoundingBox(IProbeSolids probe)
		{
			if (probe == null)
				return null;

			BoundingBox pulserWedgeBoundingBox = CalculateWedgeBoundingBox(probe.PulserWedgeSolid);
			// A missing receiver wedge yields an empty box, so single-element probes reduce to
			// their pulser wedge box.
			BoundingBox receiverWedgeBoundingBox = CalculateWedgeBoundingBox(probe.ReceiverWedgeSolid);
			return pulserWedgeBoundingBox.Union(receiverWedgeBoundingBox);
		}

		/// <summary>Transforms the wedge solid.</summary>
		/// <param name="wedge">The wedge.</param>
		/// <returns></returns>
		private BoundingBox CalculateWedgeBoundingBox(ITransformableSolid wedge)
		{
			if (wedge == null)
				return new BoundingBox();
			// A wedge without a top or side contour contributes nothing rather than a partial box.
			if (wedge.Top.Value == null || wedge.Side.Value == null)
				return new BoundingBox();

			// Both faces are transformed by the wedge's own matrix before boxing, so the box
			// follows probe placement, and ProbeMarginPercentage is added after the union.
			BoundingBox topCloseFaceBoundingBox = BoundingBox.FromContour(wedge.Top.Value.Transform(wedge.TransformationMatrix.Value));
			BoundingBox sideFrontFaceBoundingBox = BoundingBox.FromContour(wedge.Side.Value.Transform(wedge.TransformationMatrix.Value));
			return topCloseFaceBoundingBox
				.Union(sideFrontFaceBoundingBox).AddMargin(ProbeMarginPercentage);
		}

		/// <summary>Calculates all computation zones bounding box.</summary>
		/// <returns></returns>
		private BoundingBox CalculateAllComputationZonesBoundingBox()
		{
			if (_formationVisualizations == null || !_formationVisualizations.Any())
				return new BoundingBox();

			var boundingBox = new BoundingBox();
			foreach (IFormationVisualization formationVisualization in _formationVisualizations.Values)
			{
				// Each visualization contributes the computation zone of its total focusing method
				// visualization; a null zone gives an empty box.
				IComputationZone computationZone = formationVisualization.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.Value;
				BoundingBox computationZoneBoundingBox = CalculateSingleComputationZoneBox(computationZone);
				boundingBox = boundingBox.Union(computationZoneBoundingBox);
			}
			return boundingBox;
		}

		/// <summary>Calculates the single computation zone box.</summary>
		/// <param name="computationZone">The computation zone.</param>
		/// <returns></returns>
		private BoundingBox CalculateSingleComputationZoneBox(IComputationZone computationZone)
		{
			if (computationZone == null)
				return new BoundingBox();
			// Scan minimum and maximum both equal ScanOffset, so a zone adds no scan extent of its
			// own before the margin is applied.
			var computationZoneBoundingBox = new BoundingBox
			{
				BoundingBoxIndexMin = computationZone.VolumetricIndexMinimum.Value,
				BoundingBoxIndexMax = computationZone.VolumetricIndexMaximum.Value,
				BoundingBoxDepthMin = computationZone.VolumetricDepthMinimum.Value,
				BoundingBoxDepthMax = computationZone.VolumetricDepthMaximum.Value,
				BoundingBoxScanMin = computationZone.ScanOffset.Value,
				BoundingBoxScanMax = computationZone.ScanOffset.Value
			};
			return computationZoneBoundingBox.AddMargin(ComputationZoneMarginPercentage);
		}

		/// <summary>Ares the axes valid.</summary>
		/// <param name="box">The box.</param>
		/// <returns></returns>
		private bool AreAxesValid(BoundingBox box)
		{
			// Each 2D view needs positive extents on the two axes it displays: TopView on index
			// and scan, RightView on scan and depth, FrontView on index and depth. IsometricView
			// is always accepted and any other value is rejected.
			switch (Perspective)
			{
				case Perspective.TopView:
					return box.Width > 0 && box.ScanLength > 0;

				case Perspective.RightView:
					return box.ScanLength > 0 && box.Depth > 0;

				case Perspective.FrontView:
					return box.Width > 0 && box.Depth > 0;

				case Perspective.IsometricView:
					return true;

				default:
					return false;
			}
		}

		#endregion
	}
}
