/*
 * Maintains an observable list of gain reference overlays on a reference axis. When reference gain
 * is activated and the rectification type is not NoRectification, the list holds two lines: one at
 * the reference amplitude divided by 100, labelled "Ref.", and one at half that value, labelled
 * "-6dB". BindToConfiguration stores its inputs, builds the list and subscribes to the amplitude
 * settings. Every notification goes through UpdateIfChanged, which compares the current inputs
 * with a snapshot taken at the last rebuild. It rebuilds only when they differ.
 * UnbindFromConfiguration disposes the triggers, disposes and clears the overlays, and drops the
 * list and axis.
 */
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout
{
    internal class GainReferenceOverlaysUpdater
    {
        /// <summary>
        /// Snapshot of the inputs from the last rebuild: the amplitude fraction, the show flag and
        /// the rectification type.
        /// </summary>
        private class LastUpdateValues
        {
            private double _refValue;
            private bool _showGainReferenceOverlays;
            private RectificationType _isNoRectificationType;

            /// <summary>
            /// Doubles are compared exactly, so any change in the amplitude fraction counts as a
            /// change.
            /// </summary>
            public bool NeedToUpdate(double refValue, bool showGainRef, RectificationType isNoRectificationType)
            {
                return _refValue != refValue || _showGainReferenceOverlays != showGainRef ||
                       !Equals(_isNoRectificationType, isNoRectificationType);
            }
            public void SetValues(double refValue, bool showGainRef, RectificationType isNoRectificationType)
            {
                _refValue = refValue;
                _showGainReferenceOverlays = showGainRef;
                _isNoRectificationType = isNoRectificationType;
            }
        }

        private readonly List<PropertyChangeActionTrigger> _observers = new List<PropertyChangeActionTrigger>();
        private IObservableList<GainReferenceOverlay> _gainReferenceOverlays;
        private IAxis _referenceAxis;
        private Orientation _segmentOrientation;
        private IAmplitudeSettings _amplitudeSettings;
        private IValueProperty<bool> _showGainReferenceOverlays;
        /// <summary>
        /// Stays null until the first Update, so NeedToUpdate reports true before any rebuild.
        /// </summary>
        private LastUpdateValues _lastUpdateValues;
        private IValueProperty<RectificationType> _rectificationType;

        public void BindToConfiguration(IObservableList<GainReferenceOverlay> GainRef, IAxis referenceAxis,
            Orientation orientation, IAmplitudeSettings amplitudeSettings)
        {
            _gainReferenceOverlays = GainRef;
            _referenceAxis = referenceAxis;
            _segmentOrientation = orientation;
            _amplitudeSettings = amplitudeSettings;
            // This is the same property as amplitudeSettings.IsReferenceGainActivated, so
            // Subscribe ends up watching it twice.
            _showGainReferenceOverlays = amplitudeSettings.IsReferenceGainActivated;
            _rectificationType = amplitudeSettings.RectificationType;
            Update();
            Subscribe();
        }

        public void UnbindFromConfiguration()
        {
            _observers.ForEach(o => o.Dispose());
            _observers.Clear();

            if (_gainReferenceOverlays != null)
            {
                ClearGainRef();
            }
            _gainReferenceOverlays = null;
            _referenceAxis = null;
        }

        private void Subscribe()
        {
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_amplitudeSettings.ReferenceAmplitude, _ => UpdateIfChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_amplitudeSettings.IsReferenceGainActivated, _ => UpdateIfChanged()));
            // When both triggers for the shared flag fire, the first rebuild updates the snapshot,
            // so the second one finds nothing changed and skips the rebuild.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_showGainReferenceOverlays, _ => UpdateIfChanged()));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_rectificationType, _ => UpdateIfChanged()));

        }

        private void SetLastUpdatedValues()
        {
            if (_lastUpdateValues == null) _lastUpdateValues = new LastUpdateValues();
            // The amplitude is stored as a fraction, so 80 is stored as 0.8, matching what
            // NeedToUpdate compares.
            _lastUpdateValues.SetValues(_amplitudeSettings.ReferenceAmplitude.Value / 100d, _showGainReferenceOverlays.Value, _rectificationType.Value);
        }

        private bool NeedToUpdate()
        {
            return _lastUpdateValues == null || _lastUpdateValues.NeedToUpdate(_amplitudeSettings.ReferenceAmplitude.Value / 100d, _showGainReferenceOverlays.Value, _rectificationType.Value);
        }

        private void UpdateIfChanged()
        {
            if (NeedToUpdate()) Update();
        }

        private void Update()
        {
            // The snapshot is taken before the overlays are built, so it records the inputs the
            // new set is built from.
            SetLastUpdatedValues();

            var newGainReferenceOverlays = GetNewGainRef();

            // The old overlays are disposed here without clearing the list; the list contents are
            // then replaced through Swap.
            DisposeGainRef();

            // When the old and new sets are both empty, nothing is swapped.
            if (_gainReferenceOverlays.Count != 0 || newGainReferenceOverlays.Count != 0) _gainReferenceOverlays.Swap(newGainReferenceOverlays);

        }

        private List<GainReferenceOverlay> GetNewGainRef()
        {
            var gainReferenceOverlays = new List<GainReferenceOverlay>();
            // No lines are shown while reference gain is off or while the rectification type is
            // NoRectification.
            if (!_showGainReferenceOverlays.Value || Equals(_rectificationType.Value, RectificationType.NoRectification)) return gainReferenceOverlays;
           
            const LabelPosition labelPosition = LabelPosition.Left;
            // For example, a reference amplitude of 80 gives lines at 0.8 and 0.4; halving an
            // amplitude is about -6 dB, which is where the second label comes from.
            var refValue = (float)_amplitudeSettings.ReferenceAmplitude.Value / 100f;

            //referenceGain
            const string refText = "Ref.";
            gainReferenceOverlays.Add(new GainReferenceOverlay(_referenceAxis, _segmentOrientation, refValue, labelPosition, refText));
            //x0.5
            const string moinsSixdBText = "-6dB";
            gainReferenceOverlays.Add(new GainReferenceOverlay(_referenceAxis, _segmentOrientation, refValue/2f, labelPosition, moinsSixdBText));

            return gainReferenceOverlays;
        }

        /// <summary>
        /// Used on unbind: it disposes the overlays and also empties the list, unlike the rebuild
        /// path, which relies on Swap.
        /// </summary>
        private void ClearGainRef()
        {
            DisposeGainRef();
            _gainReferenceOverlays.Clear();
        }

        private void DisposeGainRef()
        {
            foreach (GainReferenceOverlay gainReferenceOverlay in _gainReferenceOverlays)
            {
                gainReferenceOverlay.Dispose();
            }
        }
    }
}
