/*
 * Converts a sizing curve's points into fractions of two display axes, so a view can draw the
 * curve over an ultrasound (x) axis and an amplitude (y) axis. Initialize stores the axes, the
 * unit converters, the compliance, the selected index, the reference amplitude and the group. It
 * then fills RatioOfXAxisValues and RatioOfYAxisValues through UpdatePoints and subscribes to the
 * curve, the selected index, the reference amplitude and both axes' Start and Range. A change to
 * any of these recomputes both lists and raises Changed, except a selected-index change, which
 * only raises Changed. Compliance offsets in dB are applied on request as amplitude factors. The
 * other members read the fields Initialize sets, so it has to be called first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Minoza.Model.Layout.Axes;
using BaseUtil.Net.Unit;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Sizing;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Scans
{
    public class DacCurve : ISizingCurve
    {
        public bool IsVisible
        {
            // The curve is shown for every curve family except Selection.
            get { return Compliance.CurveFamily.Value != CurveFamilyType.Selection; }
        }

        public bool NeedToExtendCurve { get; }

        /// <summary>
        /// Index of the point selected
        /// </summary>
        public int SelectedPointIndex
        {
            // Reads the current value of the observable index passed to Initialize.
            get { return _selectedPointIndex.Value; }
        }

        public ICompliance Compliance { get; private set; }

        public bool DisplayPoints
        {
            get { return true; }
        }

        public SizingType SizingType
        {
            get { return SizingType.Curve; }
        }

        public bool ShowReferenceAmplitudeLine
        {
            get { return false; }
        }

        public event EventHandler Changed;

        /// <summary>
        /// Only detaches the handlers; the axes, curve and observables passed in are left as they
        /// are.
        /// </summary>
        public void Dispose()
        {
            UnregisterFromEvents();
        }

        public void Initialize(IReadOnlySizingCurve sizingCurve, IAxis ultrasoundAxis, 
            IAxis amplitudeAxis, 
            IUnitConverter<double> ultrasoundPositionConverter, 
            IUnitConverter<double> amplitudeRatioToAmplitudeConverter, 
            bool isAscanSynchronized, 
            ICompliance compliance, 
            IObservableValue<int> selectedPointIndex, 
            IReadOnlyValueProperty<double> referenceAmplitude, 
            IGroup targetGroup)
        {
            // Detaches from the previous sources before replacing them, so calling Initialize
            // again leaves no handlers on old objects; the null checks inside make the first call
            // harmless.
            UnregisterFromEvents();

            _ultrasoundAxis = ultrasoundAxis;
            _amplitudeAxis = amplitudeAxis;
            _sizingCurve = sizingCurve;
            _ultrasoundPositionConverter = ultrasoundPositionConverter;
            _amplitudeRatioToAmplitudeConverter = amplitudeRatioToAmplitudeConverter;
            _isAscanSynchronized = isAscanSynchronized;
            Compliance = compliance;
            _selectedPointIndex = selectedPointIndex;
            _referenceAmplitude = referenceAmplitude;
            _group = targetGroup;

            // Ratios are computed before subscribing, and UpdatePoints already raises Changed once
            // for the new state.
            UpdatePoints();

            RegisterToEvents();
        }

        /// <summary>
        /// The flag chooses which x mapping UpdatePoints uses, so the points are recomputed at
        /// once.
        /// </summary>
        public void SetAScanSynchroOnICrossing(bool isSynchronized)
        {
            _isAscanSynchronized = isSynchronized;
            UpdatePoints();
        }

        public void SetSizingCurve(IReadOnlySizingCurve sizingCurve)
        {
            // Only the curve changes here, but all handlers are detached and re-added because
            // RegisterToEvents subscribes to every source at once.
            UnregisterFromEvents();
            _sizingCurve = sizingCurve;
            UpdatePoints();
            RegisterToEvents();
        }

        public IReadOnlyList<double> GetRatioOfXAxisComplianceValues(int complianceOffsetIndex)
        {
            // Uses the same x mapping as UpdatePoints, so compliance curves line up with the main
            // curve; the x ratios do not depend on the offset index.
            if (_group.IsSizingCurveSynchronized() && !_isAscanSynchronized)
            {
                return _sizingCurve.Points.Select(pt => GetRatioOnUltrasoundAxis(pt.Position)).ToList();
            }

            return _sizingCurve.Points.Select(pt => GetRatioOnUltrasoundAxisFromAxisStart(pt.Position)).ToList();
        }

        public IReadOnlyList<double> GetRatioOfYAxisComplianceValues(int complianceOffsetIndex)
        {
            // An index past the end of Offsets falls back to the first offset; for example, with 2
            // offsets, index 5 uses offset 0.
            complianceOffsetIndex = Compliance.Offsets.Count <= complianceOffsetIndex ? 0 : complianceOffsetIndex;
            // Turns the dB offset into an amplitude factor, 10^(dB/20): -6 dB gives about 0.501
            // and +6 dB about 1.995. Each point's y ratio is multiplied by it.
            double offsetRatio = Math.Pow(10, Compliance.Offsets[complianceOffsetIndex] / 20);
            return _sizingCurve.Points.Select(pt => GetRatioOnAmplitudeAxis(pt.Value) * offsetRatio).ToList();
        }

        public double GetRatioOfYAxisReferenceAmplitude()
        {
            // The reference amplitude is mapped the same way as the curve point values, so the
            // line sits on the same scale.
            return GetRatioOnAmplitudeAxis(_referenceAmplitude.Value);
        }

        public double GetRatioOfYAxisReferenceAmplitudeForCompliance(int complianceOffsetIndex)
        {
            // Example: a reference ratio of 0.4 with a +6 dB offset gives 0.4 × 1.995 ≈ 0.80.
            double amplitudeRatio = GetRatioOnAmplitudeAxis(_referenceAmplitude.Value);
            double offsetDBAsAmplitudeRatio = Compliance.Offsets[complianceOffsetIndex];
            double ampliteudeRatioWithOffset = Math.Pow(10, offsetDBAsAmplitudeRatio / 20);
            return amplitudeRatio * ampliteudeRatioWithOffset;
        }

        private void RegisterToEvents()
        {
            _sizingCurve.Changed += OnSizingCurveChanged;
            _selectedPointIndex.ValueChanged += OnSelectedPointIndexValueChanged;
            _referenceAmplitude.PropertyChanged += OnReferenceAmplitudeChanged;
            RegisterToAxisEvents(_ultrasoundAxis);
            RegisterToAxisEvents(_amplitudeAxis);
        }

        /// <summary>
        /// Both ratio formulas divide by Range, and the from-start one also subtracts Start, so a
        /// change to either must recompute the points.
        /// </summary>
        private void RegisterToAxisEvents(IAxis axis)
        {
            axis.Start.PropertyChanged += OnAxisChanged;
            axis.Range.PropertyChanged += OnAxisChanged;
        }

        private void OnReferenceAmplitudeChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes to Value alter the ratios; other property notifications are ignored.
            if (e.PropertyName != nameof(IObservableValue<double>.Value))
            {
                return;
            }

            UpdatePoints();
        }

        private void OnSizingCurveChanged()
        {
            UpdatePoints();
        }

        /// <summary>
        /// The selection does not change any ratio, so listeners are only told to redraw.
        /// </summary>
        private void OnSelectedPointIndexValueChanged(object sender, EventArgs e)
        {
            RaiseChangedEvent();
        }

        private void OnAxisChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IObservableValue<double>.Value))
            {
                return;
            }

            UpdatePoints();
        }

        /// <summary>
        /// Each source is checked for null, so this works before the first Initialize and for
        /// sources that were never set.
        /// </summary>
        private void UnregisterFromEvents()
        {
            if (_sizingCurve != null)
            {
                _sizingCurve.Changed -= OnSizingCurveChanged;
            }
            if (_selectedPointIndex != null)
            {
                _selectedPointIndex.ValueChanged -= OnSelectedPointIndexValueChanged;
            }
            if (_referenceAmplitude != null)
            {
                _referenceAmplitude.PropertyChanged -= OnReferenceAmplitudeChanged;
            }
            if (_ultrasoundAxis != null)
            {
                UnregisterFromAxisEvents(_ultrasoundAxis);
            }
            if (_amplitudeAxis != null)
            {
                UnregisterFromAxisEvents(_amplitudeAxis);
            }
        }

        private void UnregisterFromAxisEvents(IAxis axis)
        {
            axis.Start.PropertyChanged -= OnAxisChanged;
            axis.Range.PropertyChanged -= OnAxisChanged;
        }

        /// <summary>
        /// Replaces both lists with new instances rather than editing them, so a caller holding the
        /// previous list keeps a consistent snapshot.
        /// </summary>
        public void UpdatePoints()
        {
            if (_group.IsSizingCurveSynchronized() && !_isAscanSynchronized)
            {
                // Synchronized mapping ignores the axis start: a converted position of 30 on an
                // axis with range 60 gives 0.5 whatever the start is.
                RatioOfXAxisValues = _sizingCurve.Points
                    .Select(pt => GetRatioOnUltrasoundAxis(pt.Position))
                    .ToList();
            }
            else
            {
                // From-start mapping: with start 10 and range 60, a converted position of 40 gives
                // (40 − 10) / 60 = 0.5.
                RatioOfXAxisValues = _sizingCurve.Points
                    .Select(pt => GetRatioOnUltrasoundAxisFromAxisStart(pt.Position))
                    .ToList();
            }
            
            // Curve point values are amplitude ratios; they are converted to the axis amplitude
            // unit and always measured from the axis start.
            RatioOfYAxisValues = _sizingCurve.Points
                .Select(pt => GetRatioOnAmplitudeAxis(pt.Value))
                .ToList();

            RaiseChangedEvent();
        }

        private void RaiseChangedEvent()
        {
            // Copies the delegate first, so a handler removed between the check and the call
            // cannot cause a null invocation.
            var handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Positions are stored in seconds and converted to the ultrasound axis unit before
        /// scaling.
        /// </summary>
        private double GetRatioOnUltrasoundAxis(double positionInSeconds)
        {
            var position = _ultrasoundPositionConverter.Convert(positionInSeconds);
            return GetRatioOnAxis(position, _ultrasoundAxis);
        }

        private double GetRatioOnUltrasoundAxisFromAxisStart(double positionInSeconds)
        {
            var position = _ultrasoundPositionConverter.Convert(positionInSeconds);
            return GetRatioOnAxisFromStart(position, _ultrasoundAxis);
        }

        private double GetRatioOnAmplitudeAxis(double amplitudeRatio)
        {
            var amplitude = _amplitudeRatioToAmplitudeConverter.Convert(amplitudeRatio);
            return GetRatioOnAxisFromStart(amplitude, _amplitudeAxis);
        }

        /// <summary>
        /// A Range of 0 gives infinity or NaN under double division.
        /// </summary>
        private static double GetRatioOnAxis(double value, IAxis axis)
        {
            return value / axis.Range.Value;
        }

        private static double GetRatioOnAxisFromStart(double value, IAxis axis)
        {
            return (value - axis.Start.Value)/axis.Range.Value;
        }

        /// <summary>
        /// Starts as an empty list, so reading it before Initialize yields no points instead of
        /// null.
        /// </summary>
        public IReadOnlyList<double> RatioOfXAxisValues { get; private set; } = new List<double>();

        public IReadOnlyList<double> RatioOfYAxisValues { get; private set; } = new List<double>();

        private IAxis _ultrasoundAxis;
        private IAxis _amplitudeAxis;
        private IUnitConverter<double> _ultrasoundPositionConverter;
        private IUnitConverter<double> _amplitudeRatioToAmplitudeConverter;
        private IReadOnlySizingCurve _sizingCurve;
        private bool _isAscanSynchronized;
        private IObservableValue<int> _selectedPointIndex;
        private IReadOnlyValueProperty<double> _referenceAmplitude;
        private IGroup _group;
    }
}
