/*
 * Computes where the data area's scan span falls within the merged scan-axis limits, as start and
 * end ratios of the horizontal extent. The ratios are shifted by the probe scan offset plus half
 * the scan resolution. BindToConfiguration stores the sources, recomputes the ratios and
 * subscribes to changes in the scan offset, axis limits, scan resolution and beam offsets. Each
 * such change recomputes the ratios and raises RatiosChanged only when a ratio actually differs.
 * While unbound, the ratios fall back to 0 and 1.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Inspection;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Scans
{
	internal partial class ScanDisplayOffset : IScanDisplayOffset, IDisposable
	{
		private IPatchAxisContainer _patchAxisContainer;
		private IProbePositioning _probePositioning;
		private Minoza.BusinessCore.IDataArea _dataArea;
		private BeamOffsetsObserver beamOffsetsObserver;
		private IObservableValue<double> _scanResolutionBoundedValue;
		/// <summary>
		/// Cached copy of the bounded value; it is 0 when no resolution source was given.
		/// </summary>
		private double _scanResolution;

		public float HorizontalStartRatio { get; private set; }
		public float HorizontalEndRatio { get; private set; }

		public event Action RatiosChanged;

		public ScanDisplayOffset()
		{
			SetDefaultHorizontalRatios();
		}

		public void Dispose()
		{
			UnsubscribeFromEvents();
		}

		public void BindToConfiguration(IPatchAxisContainer patchAxisContainer, IProbePositioning probePositioning, Minoza.BusinessCore.IDataArea dataArea, IObservableValue<double> scanResolution, BeamOffsetsObserver beamOffsetsesObserver = null)
		{
			patchAxisContainer.ThrowIfNull(nameof(patchAxisContainer));
			probePositioning.ThrowIfNull(nameof(probePositioning));
			dataArea.ThrowIfNull(nameof(dataArea));

			// Unsubscribes from the previously bound sources before they are replaced, so
			// rebinding leaves no handlers on old objects.
			UnsubscribeFromEvents();
			this._patchAxisContainer = patchAxisContainer;
			this._probePositioning = probePositioning;
			_dataArea = dataArea;
			_scanResolutionBoundedValue = scanResolution;
			_scanResolution = _scanResolutionBoundedValue?.Value ?? 0;
			beamOffsetsObserver = beamOffsetsesObserver;
			// Computes the ratios before subscribing, so the state is already valid when the first
			// event arrives.
			UpdateRatios();
			SubscribeToEvents();
		}

		public void UnbindFromConfiguration()
		{
			// Fields are cleared after unsubscribing, because UnsubscribeFromEvents needs them to
			// detach.
			UnsubscribeFromEvents();
			_patchAxisContainer = null;
			_probePositioning = null;
			_dataArea = null;
		}

		private void SubscribeToEvents()
		{
			if (_probePositioning != null) _probePositioning.ScanOffset.ValueChanged += OnScanOffsetValueChanged;
			if (_patchAxisContainer != null) _patchAxisContainer.Scan.Limits.Changed += OnMergedAxisChanged;
			if (_scanResolutionBoundedValue != null) _scanResolutionBoundedValue.ValueChanged += OnScanResolutionValueChanged;
			if (beamOffsetsObserver != null) beamOffsetsObserver.BeamScanOffsetsChanged += OnBeamOffsetsChanged;
			
		}

		private void UnsubscribeFromEvents()
		{
			if (_probePositioning != null) _probePositioning.ScanOffset.ValueChanged -= OnScanOffsetValueChanged;
			if (_patchAxisContainer != null) _patchAxisContainer.Scan.Limits.Changed -= OnMergedAxisChanged;
			if (_scanResolutionBoundedValue != null) _scanResolutionBoundedValue.ValueChanged -= OnScanResolutionValueChanged;
			if (beamOffsetsObserver != null) beamOffsetsObserver.BeamScanOffsetsChanged -= OnBeamOffsetsChanged;
		}

		private void SetDefaultHorizontalRatios()
		{
			HorizontalStartRatio = 0;
			HorizontalEndRatio = 1;
		}

		private Tuple<double, double> GetRatiosTuple()
		{
			return new Tuple<double, double>(HorizontalStartRatio, HorizontalEndRatio);
		}

		private void UpdateHorizontalRatios()
		{
			// Any missing source resets the full-width default of 0 to 1.
			if (_patchAxisContainer == null || _probePositioning == null || _dataArea == null)
			{
				SetDefaultHorizontalRatios();
				return;
			}
			var isIndexAligned = IsIndexAligned();
			var mergedAxis = GetMergedAxis(isIndexAligned);
			// Every length is converted to the merged axis unit so they can be combined.
			var probeOffset = GetHorizontalOffset(isIndexAligned, mergedAxis.Unit) + (_scanResolution / 2);
			var areaStart = GetAreaStart(isIndexAligned, mergedAxis.Unit);
			var areaEnd = GetAreaEnd(isIndexAligned, mergedAxis.Unit);
			// The resolution widens the range by one cell; the probe offset adds half a cell to
			// center it.
			var mergedLimitsRange = mergedAxis.Range + _scanResolution;
			// Example: axis start 0, range 98 and resolution 2 give a divisor of 100, and scan
			// offset 10 gives a shift of 11. An area from 20 to 80 then yields ratios 0.31 and
			// 0.91.
			HorizontalStartRatio = (float)((areaStart + probeOffset - mergedAxis.Start) / mergedLimitsRange);
			HorizontalEndRatio = (float)((areaEnd + probeOffset - mergedAxis.Start) / mergedLimitsRange);
		}

		private void UpdateRatios()
		{
			var oldRatiosTuple = GetRatiosTuple();
			UpdateHorizontalRatios();
			// Tuple.Equals compares element by element, so handlers fire only when a ratio really
			// changes.
			if (!GetRatiosTuple().Equals(oldRatiosTuple)) RatiosChanged?.Invoke();
		}

		private BaseUtil.Net.Data.IReadOnlyAxis GetMergedAxis(bool isIndexAligned)
		{
			if (isIndexAligned) return _patchAxisContainer.Scan.Limits;
			throw new NotImplementedException($"Index axis limits not available.");
		}

		private double GetHorizontalOffset(bool isIndexAligned, BaseUtil.Net.Unit.UnitType unit)
		{
			if (isIndexAligned) return BaseUtil.Net.Unit.UnitUtils.Convert(_probePositioning.ScanOffset.Value, _probePositioning.ScanOffset.Unit, unit);
			return  BaseUtil.Net.Unit.UnitUtils.Convert(_probePositioning.IndexOffset.Value, _probePositioning.IndexOffset.Unit, unit);
		}

		private double GetAreaEnd(bool isIndexAligned, BaseUtil.Net.Unit.UnitType unit)
		{
			if (isIndexAligned) return BaseUtil.Net.Unit.UnitUtils.Convert(_dataArea.ScanEnd.Value, _dataArea.ScanEnd.Unit, unit);
			throw new NotImplementedException($"Index area end not available.");
		}

		private double GetAreaStart(bool isIndexAligned, BaseUtil.Net.Unit.UnitType unit)
		{
			if (isIndexAligned) return BaseUtil.Net.Unit.UnitUtils.Convert(_dataArea.ScanStart.Value, _dataArea.ScanStart.Unit, unit);
			throw new NotImplementedException($"Index area end not available.");
		}

		private bool IsIndexAligned()
		{
			return SkewUtils.IsIndexAligned(_probePositioning.Skew.Value);
		}

		private void OnScanOffsetValueChanged(object sender, EventArgs e)
		{
			UpdateRatios();
		}

		private void OnMergedAxisChanged(object source)
		{
			UpdateRatios();
		}

		private void OnScanResolutionValueChanged(object sender, EventArgs e)
		{
			// The cache is refreshed first, because UpdateHorizontalRatios reads the field, not
			// the bounded value.
			_scanResolution = _scanResolutionBoundedValue.Value;
			UpdateRatios();
		}

		public void RemoveHandlers()
		{
			// Detaches every subscriber of RatiosChanged, one delegate at a time.
			if (RatiosChanged == null) return;
			foreach (var d in RatiosChanged.GetInvocationList())
				RatiosChanged -= (d as Action);
		}
	}
}
