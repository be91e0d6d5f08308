/*
 * Keeps a list of gate overlays in step with the gates of the first context. For each of those
 * gates, an enabled gate gets an overlay, which is created or has its segments refreshed, while a
 * disabled gate has its overlay disposed and removed. BindToConfiguration stores the dependencies,
 * builds the first overlays and subscribes to changes in the unit system, A-scan synchronization,
 * formation, context collection and A-scan window. Most of these handlers rerun UpdateGates. The
 * per-gate observers on the enabled flag and configuration type are rebuilt after every update and
 * whenever the gate collection changes. UnbindConfiguration disposes the overlays and drops all
 * subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.Layout.Scans
{
	/// <summary>
	/// Manage gates diplaying in the B-scan/C-scan/S-scan
	/// </summary>
	internal sealed class GatesOverlay
	{
		/// <summary>
		/// Passed unchanged to every GateOverlay created here.
		/// </summary>
		private readonly bool _displayCurvedGateInSoundPath;

		public IObservableReadOnlyList<ITwoDimensionalGate> Gates => _gates;
		private readonly LocalObservableList<GateOverlay> _gates = new LocalObservableList<GateOverlay>();

		/// <summary>
		/// One observer per gate of the first context, rebuilt by UpdateGatesObservers.
		/// </summary>
		private readonly List<PropertyChangeActionTrigger> _gatesEnabledObservers = new List<PropertyChangeActionTrigger>();
		private readonly List<PropertyChangeActionTrigger> _gatesConfigurationObservers = new List<PropertyChangeActionTrigger>();

		/// <summary>
		/// Watches the A-scan window start and range of the first context only.
		/// </summary>
		private readonly DisposableComposite _contextAscanWindowObservers = new DisposableComposite();

		private ISynchronizedBusinessContextAndGateList _synchronizedBusinessContextAndGateList;

		private ContextsWrapper _contextsWrapper;
		private IContextGatePositioningProvider _beamFormationPositioningProvider;
		private IInternalGroup _group;
		private IValueProperty<IContext> _currentContext;
		private bool _displayOnCursor;
		private IInternalDisplayAxis _horizontalAxis;
		private IInternalDisplayAxis _verticalAxis;
		/// <summary>
		/// Model-level observers for unit system and A-scan synchronization, released in
		/// UnregisterFromModelEvents.
		/// </summary>
		private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();

		public GatesOverlay(bool displayCurvedGateInSoundPath)
		{
			_displayCurvedGateInSoundPath = displayCurvedGateInSoundPath;
		}

		public void BindToConfiguration(ContextsWrapper contextsWrapper, IContextGatePositioningProvider beamFormationPositioningProvider, IInternalGroup group, 
			IValueProperty<IContext> currentContext,  bool displayOnCursor, IInternalDisplayAxis horizontalAxis, IInternalDisplayAxis verticalAxis)
		{
			contextsWrapper.ThrowIfNull(nameof(contextsWrapper));
			beamFormationPositioningProvider.ThrowIfNull(nameof(beamFormationPositioningProvider));
			group.ThrowIfNull(nameof(group));
			currentContext.ThrowIfNull(nameof(currentContext));
			horizontalAxis.ThrowIfNull(nameof(horizontalAxis));
			verticalAxis.ThrowIfNull(nameof(verticalAxis));

			_contextsWrapper = contextsWrapper;
			_beamFormationPositioningProvider = beamFormationPositioningProvider;
			_group = group;
			_currentContext = currentContext;
			_displayOnCursor = displayOnCursor;
			_horizontalAxis = horizontalAxis;
			_verticalAxis = verticalAxis;
			// Builds the overlays before subscribing, so the first state exists without waiting
			// for an event.
			UpdateGates(_contextsWrapper.Contexts, _verticalAxis, _horizontalAxis);
			// Reads the A-scan window of the group's current ultrasound formation, so that
			// formation value must be non-null at bind time.
			RegisterToModelEvents();
			RegisterToAscanWindowEvents();
		}

		public void UnbindConfiguration()
		{
			DisposeGatesAndClear();
			UnregisterFromModelEvents();

			_contextAscanWindowObservers?.Dispose();

			if (_synchronizedBusinessContextAndGateList != null)
				_synchronizedBusinessContextAndGateList.GateCollectionChanged -= OnGateCollectionChanged;

			_gatesEnabledObservers.ForEach(observer => observer.Dispose());
			_gatesEnabledObservers.Clear();
			_gatesConfigurationObservers.ForEach(observer => observer.Dispose());
			_gatesConfigurationObservers.Clear();
		}

		private void UpdateGates()
		{
			UpdateGates(_contextsWrapper.Contexts);
		}

		private void UpdateGates(IReadOnlyList<IContext> contexts)
		{
			UpdateGates(contexts, _verticalAxis, _horizontalAxis);
		}

		private void RegisterToAscanWindowEvents()
		{
			// This is called again on every context collection change, so observers from the
			// previous call are disposed before new ones are added.
			_contextAscanWindowObservers.Dispose();

			// With no contexts there is no A-scan window to watch, and only the disposal above
			// takes effect.
			if (!_contextsWrapper.Contexts.Any()) return;

			// Start and range share one handler, because either change means the gates must be
			// recomputed.
			_contextAscanWindowObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
				_contextsWrapper.Contexts[0].AscanWindowReader.Start, HandleAScanStartRangeChange));
			_contextAscanWindowObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
				_contextsWrapper.Contexts[0].AscanWindowReader.Range, HandleAScanStartRangeChange));
		}

		private void RegisterToModelEvents()
		{
			_beamFormationPositioningProvider.FormationChanged += HandlePositioningProviderFormationChanged;

			_contextsWrapper.Contexts.CollectionChanged += OnContextsCollectionChanged;
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(Model.Tool.Units.Instance.CurrentUnitSystem,
				HandleCurrentUnitSystemChange));
			_observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_group.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization,
				HandleAScanSynchroValueChange));
		}
		
		private void UnregisterFromModelEvents()
		{
			_observers.ForEach(observer => observer.Dispose());
			_observers.Clear();

			if (_contextsWrapper != null) _contextsWrapper.Contexts.CollectionChanged -= OnContextsCollectionChanged;

			if (_beamFormationPositioningProvider != null)
				_beamFormationPositioningProvider.FormationChanged -= HandlePositioningProviderFormationChanged;
		}

		private void DisposeGatesAndClear()
		{
			DisposeGates();

			_gates.Clear();
		}

		/// <summary>
		/// Disposes without removing; DisposeGatesAndClear clears the list afterwards.
		/// </summary>
		private void DisposeGates()
		{
			foreach (var gate in _gates)
				gate.Dispose();
		}

		private void OnGateEnabledChange(bool enabled)
		{
			UpdateGates();
		}

		private void OnGateConfigurationTypeChange(GateConfigurationType configurationType)
		{
			UpdateGates();
		}

		private void OnGateCollectionChanged(object sender, EventArgs e)
		{
			// Only rebuilds the observers; the overlay list itself is left as it is.
			UpdateGatesObservers(_contextsWrapper.Contexts);
		}

		private void UpdateGates(IReadOnlyList<IContext> contexts, IInternalDisplayAxis ultrasoundAxis, IInternalDisplayAxis probeAxis)
		{
			// Fetched once and shared by every overlay created in this pass.
			var synchronizedBusinessContextAndGateList = GetContextAndGateList();
			// Only the first context's gates drive the overlays. If there are no contexts, the
			// loop is skipped and existing overlays stay as they are.
			var gates = contexts.FirstOrDefault()?.Gates;
			if (gates != null)
				foreach (var gateFromOutside in gates)
				{
					var gateId = (GateID)gateFromOutside.ID;
					// Matches an existing overlay by the gate ID cast from the model gate's ID.
					var gateOverlay = _gates.FirstOrDefault(g => g.Id == gateId);
					// Example: Gate0 is enabled while synchronization is not Free, so this test
					// fails and any existing Gate0 overlay is disposed and removed in the else
					// branch.
					if (gateFromOutside.IsEnabled.Value && (gateId != GateID.Gate0 || _group.FormationSettings.UltrasoundFormation.Value.AScanWindow.SourceSynchronization.Value == AScanSynchronizationType.Free)) //Gate0 cannot be enabled in sychronized mode
					{
						if (gateOverlay != null)
						{
							gateOverlay.UpdateSegments();
						}
						else
						{
							var newGateOverlay = new GateOverlay(gateId, probeAxis, ultrasoundAxis, _beamFormationPositioningProvider,
								synchronizedBusinessContextAndGateList, _currentContext, _displayOnCursor, _displayCurvedGateInSoundPath);
							_gates.Add(newGateOverlay);
						}
					}
					else if (gateOverlay != null)
					{
						gateOverlay.Dispose();
						_gates.Remove(gateOverlay);
					}
				}
			// Runs even when there are no gates, so stale per-gate observers are always released.
			UpdateGatesObservers(contexts);

		}

		private ISynchronizedBusinessContextAndGateList GetContextAndGateList()
		{
			return _group.InternalFormationSettings.GetInternalUltrasoundFormation().ContextsAndGates;
		}

		private void UpdateGatesObservers(IReadOnlyList<IContext> contexts)
		{
			// Disposing before rebuilding keeps exactly one pair of observers per current gate.
			_gatesEnabledObservers.ForEach(observer => observer.Dispose());
			_gatesEnabledObservers.Clear();
			_gatesConfigurationObservers.ForEach(observer => observer.Dispose());
			_gatesConfigurationObservers.Clear();
			if (contexts.Count > 0)
			{
				foreach (var gate in contexts[0].Gates)
				{
					_gatesEnabledObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.IsEnabled, OnGateEnabledChange));
					_gatesConfigurationObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.ConfigurationType, OnGateConfigurationTypeChange));
				}
			}

			// The list is fetched again on each call, so the handler moves to the instance the
			// formation returns now. Removing the handler before adding it keeps it from being
			// attached twice to the same instance.
			if (_synchronizedBusinessContextAndGateList != null)
				_synchronizedBusinessContextAndGateList.GateCollectionChanged -= OnGateCollectionChanged;
			_synchronizedBusinessContextAndGateList = GetContextAndGateList();
			_synchronizedBusinessContextAndGateList.GateCollectionChanged += OnGateCollectionChanged;
		}

		private void OnContextsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			// Context changes are ignored while the group has no ultrasound formation.
			if (_group.FormationSettings.UltrasoundFormation.Value != null)
			{
				UpdateGates();
				RegisterToAscanWindowEvents();
			}
		}

		private void HandleAScanStartRangeChange(double aScanStartOrRange)
		{
			// Reads the contexts from the group itself rather than from the stored wrapper.
			var contexts = ContextsWrapper.GetContexts(_group); 
			UpdateGates(contexts);
		}

		private void HandlePositioningProviderFormationChanged(object sender, EventArgs e)
		{
			UpdateGates();
		}

		private void HandleCurrentUnitSystemChange(UnitSystem unitSystem)
		{
			UpdateGates();
		}

		private void HandleAScanSynchroValueChange(AScanSynchronizationType aScanSynchronizationType)
		{
			UpdateGates();
		}
	}
}
