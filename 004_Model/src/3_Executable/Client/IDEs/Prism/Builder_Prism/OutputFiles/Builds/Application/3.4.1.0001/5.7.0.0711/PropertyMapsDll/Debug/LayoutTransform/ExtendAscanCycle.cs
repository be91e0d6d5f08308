/*
 * Keeps the drawable A-scan curves and gate overlays for one cycle. The signal curve and the
 * optional lower and upper envelope curves are stored under fixed keys in _polylines and are
 * disposed through _disposables. Gates are stored in _gates under their numeric gate id. The call
 * order is Initialize, then InitializeGates, then repeated UpdateSource, UpdateGateSynchronization
 * and UpdateAbsoluteICrossingPosition calls. Once Dispose sets _beingDisposed, most public methods
 * return without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Data;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.Model.Display.Colors;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Layout.Data
{
	/// <summary>
	/// Subclasses choose the concrete curve type through CreateCurve. Everything else, including
	/// the keys, lifetime and gates, is handled here.
	/// </summary>
	internal abstract class AScanCycle : IAscanCycle, ITwoDimensionalCycle, IDisposable
	{
		/// <summary>
		/// Set by Dispose. Initialize(IAScan) clears it again, but only when nothing is left
		/// registered in _disposables.
		/// </summary>
		private bool _beingDisposed;

		/// <summary>
		/// Fixed keys in _polylines and DataSets. The signal is always at 0 and each envelope, when
		/// present, is at 1 or 2.
		/// </summary>
		private const int SignalIdentifier = 0;
		private const int LowerEnvelopeIdentifier = 1;
		private const int UpperEnvelopeIdentifier = 2;

		private readonly CovariantDictionary<int, ITwoDimensionalDataSet, AScanTwoDimensionalDataSet> _polylines =
			new CovariantDictionary<int, ITwoDimensionalDataSet, AScanTwoDimensionalDataSet>();
		private readonly CovariantDictionary<int, IGate, Gate> _gates = new CovariantDictionary<int, IGate, Gate>();

		public IReadOnlyDictionary<int, ITwoDimensionalDataSet> DataSets => _polylines;
		public IReadOnlyDictionary<int, IGate> Gates => _gates;
		public double? GateICrossingOffsetRatio { get; set; }

		private bool _isSourceSynchronizationOnICrossing;

		/// <summary>
		/// Passed unchanged to CreateCurve for every curve this cycle creates.
		/// </summary>
		private readonly float _percentageMode;

		private AScanTwoDimensionalDataSet _signal;
		private AScanTwoDimensionalDataSet _lowerEnvelope;
		private AScanTwoDimensionalDataSet _upperEnvelope;

		/// <summary>
		/// Owns every curve created here, so that Dispose releases them together.
		/// </summary>
		private DisposableComposite _disposables;

		protected AScanCycle(float percentageMode)
		{
			_percentageMode = percentageMode;
			_disposables = new DisposableComposite();
		}

		/// <summary>
		/// Builds the signal curve and then adds or removes each envelope depending on whether the
		/// samples carry one.
		/// </summary>
		public void Initialize(AScanSamples businessAScan)
		{
			if (_beingDisposed) return;

			Initialize(businessAScan.SignalPoints);
			UpdateEnvelopeReference(ref _lowerEnvelope, LowerEnvelopeIdentifier, businessAScan.LowerEnvelopePoints);
			UpdateEnvelopeReference(ref _upperEnvelope, UpperEnvelopeIdentifier, businessAScan.UpperEnvelopePoints);
		}

		/// <summary>
		/// The signal curve is registered both for disposal and in the DataSets dictionary under
		/// SignalIdentifier.
		/// </summary>
		public void Initialize(IAScan aScan)
		{
			if (_beingDisposed && _disposables.Count > 0)
			{
				throw new Exception("this AScan Cycle is being disposed...");
			}
			_beingDisposed = false;
			_signal = CreateCurve(SignalIdentifier, UltrasoundColors.AScanSignalColor, aScan, _percentageMode);
			_disposables.Add(_signal);
			_polylines.Add(SignalIdentifier, _signal);
		}

		/// <summary>
		/// Adds a gate for each enabled window, adds the Source gate when I-crossing
		/// synchronization is requested, and then prunes gates that are no longer enabled.
		/// </summary>
		public void InitializeGates(ILayoutGateCollection<GateID> allLayoutGates, IReadOnlyList<IGateWindow> enabledGateWindows, bool sourceSynchronizationOnICrossing)
		{
			if (_beingDisposed) return;

			foreach (IGateWindow gateWindow in enabledGateWindows)
			{
				// AddGate skips ids missing from allLayoutGates and ids already present, so
				// repeated calls do not duplicate gates.
				AddGate(allLayoutGates, (GateID)gateWindow.GateId,
					_isSourceSynchronizationOnICrossing
						? AScanSynchronizationType.OnICrossing
						: AScanSynchronizationType.Source);
			}
			if (sourceSynchronizationOnICrossing)
			{
				AddGate(allLayoutGates, GateID.Source, AScanSynchronizationType.OnICrossing);
			}

			// When there are no more gates than enabled windows, nothing can be stale. For
			// example, 3 gates and 3 windows skip the pruning loop.
			int count = _gates.Count - enabledGateWindows.Count;
			if (count <= 0) return; // No more gates to consider.
			// Ids are collected first and removed afterwards, because _gates is being enumerated
			// in the loop above.
			var notEnabledGateIds = new List<int>(count);
			foreach (KeyValuePair<int, Gate> kvp in _gates)
			{
				var gateId = (ushort)kvp.Key;
				if (enabledGateWindows.Any(gateWindow => gateWindow.GateId == gateId)) continue;
				// Keeps id 0 when I-crossing synchronization is on, so the gate added above
				// survives the pruning.
				if (sourceSynchronizationOnICrossing && gateId == 0) continue;
				notEnabledGateIds.Add(kvp.Key);
			}
			foreach (int gateId in notEnabledGateIds)
			{
				_gates.Remove(gateId);
			}
		}

		public void UpdateSource(AScanSamples businessAScan)
		{
			if (_beingDisposed) return;

			UpdateSource(businessAScan.SignalPoints);
			UpdateEnvelopeReference(ref _lowerEnvelope, LowerEnvelopeIdentifier, businessAScan.LowerEnvelopePoints);
			UpdateEnvelopeReference(ref _upperEnvelope, UpperEnvelopeIdentifier, businessAScan.UpperEnvelopePoints);
		}

		public void UpdateSource(IAScan businessAScan)
		{
			if (_beingDisposed) return;

			_signal.UpdateSource(businessAScan);
		}

		/// <summary>
		/// Without reference data nothing is updated, and the gates keep their previous positions.
		/// </summary>
		public void UpdateGateSynchronization(IReadOnlyList<IGateWindow> enabledGateWindows, IAScan referenceAScan, IGateSynchronization gateSynchronization, bool sourceSynchronizationOnICrossing)
		{
			if (_beingDisposed) return;
			if (referenceAScan.IsNoData) return;

			// Stored so that later calls to UpdateAbsoluteICrossingPosition know which
			// synchronization mode is active.
			_isSourceSynchronizationOnICrossing = sourceSynchronizationOnICrossing;

			IReadOnlyAxis businessUltrasoundAxis = GetUltrasoundAxis(referenceAScan);
			foreach (IGateWindow gateWindow in enabledGateWindows)
			{
				Gate gate;
				// Windows whose gate was never created by InitializeGates are skipped.
				if (!_gates.TryGetValue(gateWindow.GateId, out gate)) continue;
				gate.UpdateData(gateWindow, businessUltrasoundAxis, referenceAScan.CorrectionLevel, gateSynchronization, sourceSynchronizationOnICrossing);
			}
			if (_isSourceSynchronizationOnICrossing)
			{
				// When synchronizing on I-Crossing we need to follow start gate position & duration since its different per cycle.
				foreach (KeyValuePair<int, Gate> kvp in _gates)
				{
					kvp.Value.UpdateGateStartInAscanSynchronization(gateSynchronization);
				}
			}
		}

		/// <summary>
		/// The offset ratio is published only when asked and when not synchronizing on I-crossing.
		/// In every other case it is cleared to null.
		/// </summary>
		public void UpdateAbsoluteICrossingPosition(bool publish, float absoluteICrossingPosition, IAScan referenceAScan)
		{
			if (_beingDisposed) return;

			if (publish && !_isSourceSynchronizationOnICrossing)
			{
				IReadOnlyAxis businessUltrasoundAxis = GetUltrasoundAxis(referenceAScan);
				// For example, with an axis Start of 10, a Range of 50 and a position of 35, the
				// ratio is (35 - 10) / 50 = 0.5.
				GateICrossingOffsetRatio = ConvertBusinessPositionToRatio(absoluteICrossingPosition, businessUltrasoundAxis);
			}
			else
			{
				GateICrossingOffsetRatio = null;
			}
		}

		/// <summary>
		/// _polylines is cleared before the curves are disposed, so DataSets stops exposing them
		/// first.
		/// </summary>
		public void Dispose()
		{
			_beingDisposed = true;
			_polylines.Clear();
			_disposables?.Dispose();
			_disposables = null;
		}

		#region : Helpers :

		/// <summary>
		/// The gate id is cast to ushort so that it matches the keys that UpdateGateSynchronization
		/// looks up from the gate windows.
		/// </summary>
		private void AddGate(ILayoutGateCollection<GateID> allLayoutGates, GateID gateId, AScanSynchronizationType aScanSynchronizationType)
		{
			IValueProperty<IGate> allLayoutGate;
			if (!allLayoutGates.Gates.TryGetValue(gateId, out allLayoutGate) || _gates.ContainsKey((ushort)gateId)) return;
			var anyGate = new Gate(allLayoutGate.Value, aScanSynchronizationType);
			_gates.Add((ushort)gateId, anyGate);
		}

		/// <summary>
		/// The field is passed by ref so this helper can create, replace or null out the envelope
		/// field itself. A missing envelope removes the existing curve from both the disposal set
		/// and DataSets.
		/// </summary>
		private void UpdateEnvelopeReference(ref AScanTwoDimensionalDataSet concreteInstance, int key, IAScan businessAScanEnvelope)
		{
			if (_beingDisposed) return;

			if (businessAScanEnvelope == null)
			{
				if (concreteInstance == null) return;
				_disposables.Remove(_polylines[key]);
				_polylines.Remove(key);
				concreteInstance = null;
				return;
			}

			if (concreteInstance == null)
			{
				concreteInstance = CreateCurve(key, UltrasoundColors.EnvelopeSignalColor, businessAScanEnvelope, _percentageMode);
				_disposables.Add(concreteInstance);
				_polylines.Add(key, concreteInstance);
			}
			else
			{
				// An existing curve is updated in place rather than recreated, which keeps its key
				// and its disposal registration.
				concreteInstance.UpdateSource(businessAScanEnvelope);
			}
		}

		/// <summary>
		/// Picks the axis that matches the scan's correction level. Any other level throws
		/// NotSupportedException.
		/// </summary>
		private IReadOnlyAxis GetUltrasoundAxis(IAScan referenceAScan)
		{
			switch (referenceAScan.CorrectionLevel)
			{
				case UltrasoundPositionCorrectionLevel.HalfPathDistance:
					return referenceAScan.HalfPathDistanceAxis;

				case UltrasoundPositionCorrectionLevel.AngleCorrectedWedgeDelayAndProfile:
					return referenceAScan.AngleCorrectedDepthAxis;

				case UltrasoundPositionCorrectionLevel.VolumeCorrected:
					return referenceAScan.VolumeDepthAxis;

				default:
					throw new NotSupportedException($"Invalid or unsupported {nameof(UltrasoundPositionCorrectionLevel)} '{referenceAScan.CorrectionLevel}'.");
			}
		}

		private static double ConvertBusinessPositionToRatio(float businessPosition, IReadOnlyAxis businessAxis)
		{
			return (businessPosition - businessAxis.Start) / businessAxis.Range;
		}

		protected abstract AScanTwoDimensionalDataSet CreateCurve(int id, Color displayColor, IAScan ascan, float percentageMode);
		#endregion
	}
}
