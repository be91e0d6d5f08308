/*
 * Turns a signal-correction-by-position curve model into axis-relative ratios for drawing an
 * A-scan TCG sizing curve, and keeps those ratios current. Initialize stores the axes, compliance,
 * reference amplitude and group, applies the current curve model, then watches the model property
 * so later replacements go through SetCurveModel. SetCurveModel drops every subscription on the
 * old model and subscribes to the new one's point collection, each point's Position and Value, its
 * selection and the ultrasound axis Range and Start. Each of those changes ends in UpdatePoints or
 * UpdateSelectedIndex, which refresh the public ratio lists or SelectedPointIndex and raise
 * Changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.Specialized;
using Minoza.Model.Layout.Axes;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Utilities;
using System.Linq;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.Layout.Scans
{
    public class TcgCurve : ISizingCurve, IDisposable
    {
        private IAxis _ultrasoundAxis;
        private IAxis _amplitudeAxis;

        private ISignalCorrectionByPositionCurve _curveModel;

        private PropertyChangeActionTrigger _curveModelObserver;
        private PropertyChangeActionTrigger _pointSelectionObserver;

        /// <summary>
        /// Chooses the X formula in UpdatePoints and GetRatioOfXAxisComplianceValues; it is changed
        /// only through SetAScanSynchroOnICrossing.
        /// </summary>
        private bool _isAscanSynchroOnICrossing;

        private IReadOnlyValueProperty<double> _referenceAmplitude;

        /// <summary>
        /// Notified on every UpdatePoints so anything bound to the overlay flag re-reads it after
        /// the points move.
        /// </summary>
        private ObservableValue<bool> _areGainReferenceOverlaysVisible;
        private IGroup _group;

        public bool IsVisible
        {
            get
            {
                // The curve is hidden for a default model, or when the compliance curve family is
                // CalibrationReference.
                return !(_curveModel.IsDefault
                    || Compliance.CurveFamily.Value == CurveFamilyType.CalibrationReference);
            }
        }

        public IReadOnlyList<double> RatioOfXAxisValues { get; private set; } = new List<double>();
        public IReadOnlyList<double> RatioOfYAxisValues { get; private set; } = new List<double>();

        public ICompliance Compliance { get; private set; }

        public bool DisplayPoints { get { return true; } }
        /// <summary>
        /// Stays -1 until a selected point is found; UpdateSelectedIndex keeps the previous value
        /// when there is no selection or it offers no values.
        /// </summary>
        public int SelectedPointIndex { get; private set; } = -1;

        public SizingType SizingType { get { return SizingType.Ascan; } }

        public bool NeedToExtendCurve => true;
        public bool ShowReferenceAmplitudeLine => true;

        public event EventHandler Changed;

        /// <summary>
        /// Holds two triggers per point, one for Position and one for Value, and is rebuilt as a
        /// whole on any collection change.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _pointModelObservers = new List<PropertyChangeActionTrigger>();

        /**********************************************************************
         ** PUBLIC
         *********************************************************************/

        public TcgCurve(IValueProperty<ISignalCorrectionByPositionCurve> curveModel, IAxis ultrasoundAxis, IAxis amplitudeAxis,
            ObservableValue<bool> areGainReferenceOverlaysVisible, ICompliance compliance, IReadOnlyValueProperty<double> referenceAmplitude, IGroup targetGroup)
        {
            Initialize(curveModel, ultrasoundAxis, amplitudeAxis, areGainReferenceOverlaysVisible, compliance, referenceAmplitude, targetGroup);
        }

        public void Dispose()
        {
            // Expects Initialize to have run, since the model observer is disposed without a null
            // check.
            UnregisterToAxisEvents();
            _curveModelObserver.Dispose();
            StopObservingCurve();
        }

        public void Initialize(IValueProperty<ISignalCorrectionByPositionCurve> curveModel, IAxis ultrasoundAxis, IAxis amplitudeAxis,
            ObservableValue<bool> areGainReferenceOverlaysVisible, ICompliance compliance, IReadOnlyValueProperty<double> referenceAmplitude, IGroup targetGroup)
        {
            _ultrasoundAxis = ultrasoundAxis;
            _amplitudeAxis = amplitudeAxis;
            Compliance = compliance;
            _referenceAmplitude = referenceAmplitude;

            _areGainReferenceOverlaysVisible = areGainReferenceOverlaysVisible;

            _group = targetGroup;

            // The axes and reference amplitude are assigned first because StopObservingCurve and
            // StartObservingCurve use them even on this first call, when no model is held yet.
            SetCurveModel(curveModel.Value);

            // Created after the first SetCurveModel, so the initial model is applied directly and
            // later replacements arrive through HandleCurveModelChange.
            _curveModelObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                curveModel, HandleCurveModelChange);
        }

        public void SetAScanSynchroOnICrossing(bool isAscanSynchroOnICrossing)
        {
            _isAscanSynchroOnICrossing = isAscanSynchroOnICrossing;

            // With zero or one point the flag is stored but nothing is recomputed; the next update
            // uses it.
            if (_curveModel.Count <= 1)
            {
                return;
            }

            UpdatePoints();
        }

        /// <summary>
        /// Builds a new list with the same X formulas as UpdatePoints, without touching
        /// RatioOfXAxisValues.
        /// </summary>
        public IReadOnlyList<double> GetRatioOfXAxisComplianceValues(int compliance)
        {
            if (_group.IsSizingCurveSynchronized() && !_isAscanSynchroOnICrossing)
            {
                return _curveModel.Select(pt => GetRatio(pt.Position.Value, _ultrasoundAxis)).ToList();
            }

            return _curveModel.Select(pt => GetRatioFromAxisStart(pt.Position.Value, _ultrasoundAxis)).ToList();
        }

        public IReadOnlyList<double> GetRatioOfYAxisComplianceValues(int compliance)
        {
            // An index past the end of Offsets falls back to the first offset. The offset is in dB
            // and becomes an amplitude factor of 10^(dB/20); for example, 6 dB gives about 1.995
            // and -6 dB about 0.501.
            var offsetIndex = Compliance.Offsets.Count <= compliance ? 0 : compliance;
            var offsetRatio = Math.Pow(10, Compliance.Offsets[offsetIndex] / 20.0);

            return _curveModel.Select(pt => GetRatioFromAxisStart(pt.Value.Value, _amplitudeAxis) * offsetRatio).ToList();
        }

        public double GetRatioOfYAxisReferenceAmplitude()
        {
            return GetRatioFromAxisStart(_referenceAmplitude.Value, _amplitudeAxis);
        }

        public double GetRatioOfYAxisReferenceAmplitudeForCompliance(int complianceOffsetIndex)
        {
            var curveAmplitude = GetRatioFromAxisStart(_referenceAmplitude.Value, _amplitudeAxis);
            // Unlike the Y-value method, the index is used as given, with no fallback.
            var offset = Compliance.Offsets[complianceOffsetIndex];

            var offsetAmplitude = Math.Pow(10, offset / 20.0);
            return curveAmplitude * offsetAmplitude;
        }

        /**********************************************************************
         ** PRIVATE
         *********************************************************************/

        private void StartObservingCurve(ISignalCorrectionByPositionCurve curveModel)
        {
            if (curveModel == null)
            {
                // Reached after StopObservingCurve has already cleared the previous model.
                throw new ArgumentNullException(nameof(curveModel));
            }

            _curveModel = curveModel;

            StartObservingPoints(_curveModel);

            _curveModel.CollectionChanged += OnPointCollectionChanged;

            // Selection tracking is optional; a model without CurrentSelection still draws, with
            // no selected index updates.
            if (_curveModel.CurrentSelection != null)
            {
                _pointSelectionObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(
                    _curveModel.CurrentSelection, HandleSelectionChange);
            }

            // A reference amplitude change only raises Changed, because the reference ratios are
            // computed on demand by their getters.
            _referenceAmplitude.PropertyChanged += OnReferenceAmplitudeChanged;

            RegisterToAxisEvents();
        }

        private void StopObservingCurve()
        {
            UnregisterToAxisEvents();

            _referenceAmplitude.PropertyChanged -= OnReferenceAmplitudeChanged;

            _pointSelectionObserver?.Dispose();
            _pointSelectionObserver = null;
            if (_curveModel != null)
            {
                // Guarded because the first call from Initialize runs before any model is held.
                _curveModel.CollectionChanged -= OnPointCollectionChanged;
            }

            StopObservingPoints();
            _curveModel = null;
        }
        private void StartObservingPoints(IEnumerable<ISizingPointEditor> points)
        {
            foreach (var point in points)
            {
                // Any edit to a point's position or value recomputes the ratios of all points.
                _pointModelObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(point.Position,
                    _ => { UpdatePoints(); }));

                _pointModelObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(point.Value,
                    _ => { UpdatePoints(); }));
            }
        }

        private void StopObservingPoints()
        {
            _pointModelObservers.ForEach(observer => { observer.Dispose(); });
            _pointModelObservers.Clear();
        }

        private void HandleCurveModelChange(ISignalCorrectionByPositionCurve curveModel)
        {
            SetCurveModel(curveModel);
        }

        private void SetCurveModel(ISignalCorrectionByPositionCurve curveModel)
        {
            // The old subscriptions are removed first so that events from a replaced model no
            // longer reach this curve.
            StopObservingCurve();
            StartObservingCurve(curveModel);
            UpdatePoints();
            UpdateSelectedIndex();
        }

        private void HandleSelectionChange(ISizingPointEditor pointModel)
        {
            UpdateSelectedIndex();
        }

        private void OnPointCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilding all point observers on every add, remove or replace keeps
            // _pointModelObservers matched to the current points.
            StopObservingPoints();
            StartObservingPoints(_curveModel);
            UpdatePoints();
        }

        private void OnReferenceAmplitudeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of the Value property raise Changed; other property notifications are
            // ignored.
            if (e.PropertyName == nameof(_referenceAmplitude.Value))
            {
                RaiseChangedEvent();
            }
        }

        public void UpdatePoints()
        {
            // With the axis at Start 10 and Range 50, a position of 35 gives 35/50 = 0.7 when
            // synchronized, and (35-10)/50 = 0.5 otherwise.
            if (_group.IsSizingCurveSynchronized() && !_isAscanSynchroOnICrossing)
            {
                RatioOfXAxisValues = _curveModel.Select(pt => GetRatio(pt.Position.Value, _ultrasoundAxis)).ToList();
            }
            else
            {
                RatioOfXAxisValues = _curveModel.Select(pt => GetRatioFromAxisStart(pt.Position.Value, _ultrasoundAxis)).ToList();}
            
            // Amplitudes are always measured from the axis start; with Start 0 and Range 100, a
            // value of 80 gives 0.8.
            RatioOfYAxisValues = _curveModel.Select(pt => GetRatioFromAxisStart(pt.Value.Value, _amplitudeAxis)).ToList();;

            _areGainReferenceOverlaysVisible.NotifyValuePropertyChanged();

            RaiseChangedEvent();
        }

        private void UpdateSelectedIndex()
        {
            if (_curveModel.CurrentSelection != null
                && _curveModel.CurrentSelection.AvailableValues.Count > 0)
            {
                // Matches the selected point by reference, so an equal but different point object
                // yields -1.
                SelectedPointIndex = IndexOf(_curveModel.CurrentSelection.Value, _curveModel);
            }

            RaiseChangedEvent();
        }

        private void RegisterToAxisEvents()
        {
            // Only the ultrasound axis Range and Start are observed; amplitude axis changes do not
            // recompute the points.
            _ultrasoundAxis.Range.PropertyChanged += OnUltrasoundAxisPropertyChanged;
            _ultrasoundAxis.Start.PropertyChanged += OnUltrasoundAxisPropertyChanged;
        }

        private void UnregisterToAxisEvents()
        {
            _ultrasoundAxis.Range.PropertyChanged -= OnUltrasoundAxisPropertyChanged;
            _ultrasoundAxis.Start.PropertyChanged -= OnUltrasoundAxisPropertyChanged;
        }

        private void OnUltrasoundAxisPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // nameof yields "Value", so only value changes of Range or Start trigger a recompute.
            if (e.PropertyName == nameof(IReadOnlyValueProperty<object>.Value))
            {
                UpdatePoints();
            }
        }
        private void RaiseChangedEvent()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        private static double GetRatioFromAxisStart(double value, IAxis axis)
        {
            // Maps Start to 0 and Start+Range to 1; a Range of 0 gives an infinite or NaN double
            // rather than an exception.
            return (value - axis.Start.Value) / axis.Range.Value;
        }

        private static double GetRatio(double value, IAxis axis)
        {
            // Measures from the axis origin instead of Start, so a value equal to Range maps to 1
            // whatever Start is.
            return value / axis.Range.Value;
        }

        private static int IndexOf<T>(T value, IEnumerable<T> list) where T : class
        {
            // Returns the position of the first element identical to value, or -1 when none is.
            var index = -1;

            foreach (var o in list)
            {
                index++;
                if (ReferenceEquals(o, value))
                {
                    return index;
                }
            }

            return -1;
        }
    }
}
