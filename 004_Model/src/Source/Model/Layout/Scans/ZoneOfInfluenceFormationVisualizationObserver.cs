/*
 * Calls ZoneOfInfluenceChangeHandler when the visualization type changes and, while that type is
 * TotalFocusing, when the total focusing zone of influence changes. A type observer lives for the
 * whole object. The zone observer exists only while the type is TotalFocusing and is created or
 * disposed on each type change. Dispose releases both observers.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Layout.Scans
{
	internal sealed class ZoneOfInfluenceFormationVisualizationObserver : IDisposable
	{
		private readonly IFormationVisualization _formationVisualization;

		private readonly PropertyChangeActionTrigger _typeObserver;
		private PropertyChangeActionTrigger _zoneOfInfluenceObserver;

		/// <summary>
		/// Optional single callback; nothing happens when it is null.
		/// </summary>
		public Action ZoneOfInfluenceChangeHandler { get; set; }

		public ZoneOfInfluenceFormationVisualizationObserver(IFormationVisualization formationVisualization)
		{
			formationVisualization.ThrowIfNull(nameof(formationVisualization));

			_formationVisualization = formationVisualization;
			// Sets up the initial zone observer from the current type without calling the handler.
			UpdateZoneOfInfluenceObserver(_formationVisualization.CurrentType.Value);

			_typeObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_formationVisualization.CurrentType,
				OnVisualizationTypeChanged);
		}

		public void Dispose()
		{
			StopObservingZoneOfInfluence();
			_typeObserver.Dispose();
		}

		private void OnVisualizationTypeChanged(VisualizationType visualizationType)
		{
			UpdateZoneOfInfluenceObserver(visualizationType);
			// Fires on every type change, including a switch away from TotalFocusing.
			CallHandlers();
		}

		private void UpdateZoneOfInfluenceObserver(VisualizationType visualizationType)
		{
			if (visualizationType == VisualizationType.TotalFocusing)
				StartObservingZoneOfInfluence();
			else
				StopObservingZoneOfInfluence();
		}

		private void StopObservingZoneOfInfluence()
		{
			// Safe to call repeatedly; after the first call the field is null.
			if (_zoneOfInfluenceObserver == null) return;
			_zoneOfInfluenceObserver.Dispose();
			_zoneOfInfluenceObserver = null;
		}

		private void StartObservingZoneOfInfluence()
		{
			// This guard keeps a second observer from being created when the type changes between
			// TotalFocusing values while already observing.
			if (_zoneOfInfluenceObserver != null) return;

			var formationVisualizationZoneOfInfluenceReader = _formationVisualization.TotalFocusingMethodVisualization;

			_zoneOfInfluenceObserver =
				PropertyChangeActionTriggerFactory.CreateValueActionTrigger<IZoneOfInfluence>(
					formationVisualizationZoneOfInfluenceReader.TotalFocusingMethodZoneOfInfluence, OnZoneOfInfluenceChanged);
		}

		private void OnZoneOfInfluenceChanged(IZoneOfInfluence zoneOfInfluence)
		{
			CallHandlers();
		}

		private void CallHandlers()
		{
			ZoneOfInfluenceChangeHandler?.Invoke();
		}
	}
}
