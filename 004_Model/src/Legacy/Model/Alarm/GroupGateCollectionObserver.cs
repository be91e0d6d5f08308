/*
 * Watches one group's formation settings and reports changes to the enabled state of any of its
 * gates. The constructor hooks the formation type and registers the current formation's gate
 * collection. A type change registers the collection again. A change to the collection rebuilds
 * one enabled-state trigger per gate, and each trigger raises GateEnabledChanged with its own
 * gate. Every register step unregisters first, so only the latest collection and its gates are
 * watched until StopObserving releases everything.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.MultiElement;

namespace Minoza.Model.Alarm
{
	internal class GroupGateCollectionObserver
	{
		public delegate void GateEnabledChangeHandler(IGate gate);

		public event GateEnabledChangeHandler GateEnabledChanged;

		public GroupGateCollectionObserver(IInternalGroup group)
		{
			_formationSettings = group.FormationSettings;
			_formationSettingsChangedActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_formationSettings.Type, OnFormationTypeChanged);
			_gateEnabledActionTrigger = new Dictionary<IGate, PropertyChangeActionTrigger>();

			RegisterFormationSettings();
		}
		
		public void StopObserving()
		{
			UnsubscribeAll();
		}

		private void UnsubscribeAll()
		{
			UnregisterFormation();
			// The null check makes repeated StopObserving calls harmless, since the gate
			// dictionary and collection reference are already empty by then.
			if (_formationSettingsChangedActionTrigger != null)
			{
				_formationSettingsChangedActionTrigger.Dispose();
				_formationSettingsChangedActionTrigger = null;
			}
		}

		private void OnFormationTypeChanged(FormationType formationType)
		{
			RegisterFormationSettings();
		}

		private void RegisterFormationSettings()
		{		
			switch (_formationSettings.Type.Value)
			{
				case FormationType.Compound:
					RegisterFormation(_formationSettings.Compound.Value as FormationPhasedArrayConventionalBase);
					break;

				case FormationType.Conventional:
					RegisterFormation(_formationSettings.Conventional.Value as FormationPhasedArrayConventionalBase);
					break;

				case FormationType.Linear:
					RegisterFormation(_formationSettings.Linear.Value as FormationPhasedArrayConventionalBase);
					break;

				case FormationType.Sectorial:
					RegisterFormation(_formationSettings.Sectorial.Value as FormationPhasedArrayConventionalBase);
					break;

				// Any other formation type leaves no gates watched, so GateEnabledChanged stays
				// silent until the type changes again.
				default:
					UnregisterFormation();
					break;
			}
		}

		private void RegisterFormation(FormationPhasedArrayConventionalBase formationPhasedArrayConventionalBase)
		{
			// When one of the four handled formations is not a
			// FormationPhasedArrayConventionalBase, the as-cast yields null and this throws,
			// either from the constructor or from the type-change callback.
			if (formationPhasedArrayConventionalBase == null)
			{
				throw new ArgumentException("Current formation does not implement FormationPhasedArrayConventionalBase");
			}

			UnregisterFormation();
			RegisterGateCollection(formationPhasedArrayConventionalBase.ContextsAndGates.Gates);
		}

		private void UnregisterFormation()
		{
			UnregisterGateCollection();
		}

		private void RegisterGateCollection(IGateCollection gateCollection)
		{
			UnregisterGateCollection();

			gateCollection.CollectionChanged += OnGateCollectionChanged;
			_lastRegisteredGateCollection = gateCollection;

			RegisterGates(_lastRegisteredGateCollection);
		}

		private void UnregisterGateCollection()
		{
			UnregisterGates();

			if (_lastRegisteredGateCollection != null)
			{
				_lastRegisteredGateCollection.CollectionChanged -= OnGateCollectionChanged;
				_lastRegisteredGateCollection = null;
			}
		}

		private void OnGateCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
			// The event arguments are ignored: any add, remove or reset disposes every gate
			// trigger and rebuilds them from the whole collection.
			RegisterGates(_lastRegisteredGateCollection);
		}

		private void RegisterGates(IEnumerable<IGate> gates)
		{
			// Clearing first also matters because Dictionary.Add throws on a key that is already
			// present.
			UnregisterGates();

			foreach (IGate gate in gates)
			{
				// The lambda captures this iteration's gate, so each trigger reports its own gate;
				// the new IsEnabled value itself is discarded.
				PropertyChangeActionTrigger key = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.IsEnabled, value => OnGateEnabledChanged(gate));
				_gateEnabledActionTrigger.Add(gate, key);
			}
		}

		private void UnregisterGates()
		{
			foreach (PropertyChangeActionTrigger gateEnabledActionTrigger in _gateEnabledActionTrigger.Values)
			{
				gateEnabledActionTrigger.Dispose();
			}

			_gateEnabledActionTrigger.Clear();
		}

		private void OnGateEnabledChanged(IGate gate)
		{
			GateEnabledChanged?.Invoke(gate);
		}

		private PropertyChangeActionTrigger _formationSettingsChangedActionTrigger;
		private readonly IFormationSettings _formationSettings;

		private IGateCollection _lastRegisteredGateCollection;
		private readonly Dictionary<IGate, PropertyChangeActionTrigger> _gateEnabledActionTrigger;
	}
}
