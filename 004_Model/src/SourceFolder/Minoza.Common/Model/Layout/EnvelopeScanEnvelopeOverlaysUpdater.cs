/*
 * Keeps an observable list of envelope overlays in step with a reference axis and a scan's first
 * and last angle, adding one overlay for each end of the axis that lies outside those angles.
 * BindToConfiguration stores the list, axis and configuration, fills the list once and then
 * subscribes to changes of the axis Start and End and, when both exist, of the two angles. Each
 * change rebuilds the whole set. Old overlays are disposed and the list cleared before the new set
 * is swapped in. UnbindFromConfiguration disposes the triggers, disposes and clears the overlays,
 * and drops the list.
 */
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Layout
{
    internal class EnvelopeScanEnvelopeOverlaysUpdater : IEnvelopeOverlaysUpdater
    {
        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();
        /// <summary>
        /// GetNewEnvelopeOvelays yields at most this many overlays, one for each end of the axis.
        /// </summary>
        internal const int MaximumEnvelopeOvelaysCount = 2;
        private IObservableList<EnvelopeOverlay> _envelopeOvelays;
        private IAxis _referenceAxis;
        private IEnvelopeScanConfiguration _modelConfiguration;

        public void BindToConfiguration(IObservableList<EnvelopeOverlay> envelopeOverlays, IAxis referenceAxis,
            IEnvelopeScanConfiguration modelConfiguration)
        {
            _envelopeOvelays = envelopeOverlays;
            _referenceAxis = referenceAxis;
            _modelConfiguration = modelConfiguration;

            // Filling the list before subscribing means it already matches the current
            // configuration when the first change arrives.
            Update();
            Subscribe();
        }

        public void UnbindFromConfiguration()
        {
            _observers.ForEach(o => o.Dispose());
            _observers.Clear();

            if (_envelopeOvelays != null)
            {
                ClearEnvelopeOvelays();
            }
            _envelopeOvelays = null;
        }

        private void Subscribe()
        {
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_referenceAxis.Start, _ => UpdateIfChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_referenceAxis.End, _ => UpdateIfChanged()));

            // Angle changes are watched only when both angles exist at bind time; without them
            // GetNewEnvelopeOvelays returns an empty list.
            if (_modelConfiguration.FirstAngle != null && _modelConfiguration.LastAngle != null)
            {
                _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.FirstAngle, _ => UpdateIfChanged()));
                _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_modelConfiguration.LastAngle, _ => UpdateIfChanged()));
            }
        }

        private void UpdateIfChanged()
        {
            Update();
        }

        private void Update()
        {
            List<EnvelopeOverlay> newEnvelopeOvelays = GetNewEnvelopeOvelays();

            // After this call the list is always empty, so the swap below runs only when there are
            // new overlays to show.
            ClearEnvelopeOvelays();

            if (_envelopeOvelays != null && (_envelopeOvelays.Count != 0 || newEnvelopeOvelays.Count != 0)) 
                _envelopeOvelays.Swap(newEnvelopeOvelays);
        }

        private List<EnvelopeOverlay> GetNewEnvelopeOvelays()
        {
            var envelopeOverlays = new List<EnvelopeOverlay>();
            if (_modelConfiguration.FirstAngle == null || _modelConfiguration.LastAngle == null) return envelopeOverlays;
            double angleMin = _modelConfiguration.FirstAngle.Value;
            double angleMax = _modelConfiguration.LastAngle.Value;
            double minAxis = _referenceAxis.Start.Value;
            double maxAxis = _referenceAxis.End.Value;

            // For example, an axis from 0 to 90 with angles 10 to 80 gives overlays [0,10] and
            // [80,90], while angles 0 to 90 give none.
            if (angleMin > minAxis)
            {
                envelopeOverlays.Add(new EnvelopeOverlay(_referenceAxis, minAxis, angleMin));
            }
            if (angleMax < maxAxis)
            {
                envelopeOverlays.Add(new EnvelopeOverlay(_referenceAxis, angleMax, maxAxis));
            }

            return envelopeOverlays;
        }

        private void ClearEnvelopeOvelays()
        {
            if (_envelopeOvelays == null) return;

            foreach (var gainReferenceOverlay in _envelopeOvelays)
            {
                gainReferenceOverlay.Dispose();
            }

            _envelopeOvelays.Clear();
        }
    }
}
