using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology.Sizing;
using System.Linq;

namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// Implementation of the <see cref="ISizingCurve"/> that represents
    /// the DGS points curve ( hyperbola ).
    /// </summary>
    public class DgsCurve : ISizingCurve, IDisposable
    {
        #region Public Properties

        /// <summary>
        /// <see cref="ISizingCurve.Changed"/>
        /// </summary>
        public event EventHandler Changed;

        /// <summary>
        /// <see cref="ISizingCurve.IsVisible"/>
        /// </summary>
        public bool IsVisible => true;

        /// <summary>
        /// <see cref="ISizingCurve.NeedToExtendCurve"/>
        /// </summary>
        public bool NeedToExtendCurve => false;

        /// <summary>
        /// <see cref="ISizingCurve.RatioOfXAxisValues"/>
        /// </summary>
        public IReadOnlyList<double> RatioOfXAxisValues { get; private set; } = new List<double>();

        /// <summary>
        /// <see cref="ISizingCurve.RatioOfYAxisValues"/>
        /// </summary>
        public IReadOnlyList<double> RatioOfYAxisValues { get; private set; } = new List<double>();

        /// <summary>
        /// <see cref="ISizingCurve.Compliance"/>
        /// </summary>
        public ICompliance Compliance { get; private set; }

        /// <summary>
        /// <see cref="ISizingCurve.DisplayPoints"/>
        /// </summary>
        public bool DisplayPoints => false;

        /// <summary>
        /// <see cref="ISizingCurve.SelectedPointIndex"/>
        /// </summary>
        public int SelectedPointIndex { get; } = -1;

        /// <summary>
        /// <see cref="ISizingCurve.SizingType"/>
        /// </summary>
        public SizingType SizingType => SizingType.Dgs;

        /// <summary>
        /// <see cref="ISizingCurve.ShowReferenceAmplitudeLine"/>
        /// </summary>
        public bool ShowReferenceAmplitudeLine => false;

        #endregion // Public Properties

        #region Private Members

        /// <summary>
        /// These fields are null until Initialize runs. UnregisterFromEvents checks for null, so
        /// calling Dispose before Initialize does nothing.
        /// </summary>
        private IAxis _ultrasoundAxis;
        private IAxis _amplitudeAxis;
        private IUnitConverter<double> _unitConverter;
        private IReadOnlySizingCurve _sizingCurve;
        private IReadOnlyValueProperty<double> _referenceAmplitude;

        #endregion // Private Members

        #region Public Methods

        /// <summary>
        /// <see cref="ISizingCurve.Dispose()"/>
        /// </summary>
        public void Dispose()
        {
            UnregisterFromEvents();
        }

        /// <summary>
        /// <see cref="ISizingCurve.Initialize(IReadOnlySizingCurve, IAxis, IAxis, IUnitConverter{double}, bool, ICompliance, IReadOnlyValueProperty{double})"/>
        /// </summary>
        public void Initialize(
            IReadOnlySizingCurve sizingCurve,
            IAxis ultrasoundAxis,
            IAxis amplitudeAxis,
            IUnitConverter<double> unitConverter,
            bool isSynchronized,
            ICompliance compliance,
            IReadOnlyValueProperty<double> referenceAmplitude)
        {
            _ultrasoundAxis = ultrasoundAxis;
            _amplitudeAxis = amplitudeAxis;
            _sizingCurve = sizingCurve;
            _unitConverter = unitConverter;
            Compliance = compliance;
            _referenceAmplitude = referenceAmplitude;

            // UpdatePoints runs before subscribing and raises Changed, so listeners receive the
            // initial ratios.
            UpdatePoints();
            RegisterToEvents();
        }

        /// <summary>
        /// <see cref="ISizingCurve.SetSizingCurve(IReadOnlySizingCurve)"/>
        /// </summary>
        public void SetSizingCurve(IReadOnlySizingCurve sizingCurve)
        {
            // Every handler is detached before the swap and attached again after it, so the old
            // curve stops notifying this instance and each axis keeps a single subscription.
            UnregisterFromEvents();
            _sizingCurve = sizingCurve;
            UpdatePoints();
            RegisterToEvents();
        }

        /// <summary>
        /// <see cref="ISizingCurve.GetRatioOfXAxisComplianceValues(int)"/>
        /// same as <see cref="RatioOfXAxisValues"/> for DGS.
        /// </summary>
        public IReadOnlyList<double> GetRatioOfXAxisComplianceValues(int compliance)
        {
            // The compliance index does not affect X positions. The result equals
            // RatioOfXAxisValues but is a new list built on each call.
            return _sizingCurve.Points.Select(
                pt => GetPositionRatioFromAxisStart(pt.Position, _ultrasoundAxis))
                .ToList();

        }

        /// <summary>
        /// <see cref="ISizingCurve.GetRatioOfYAxisComplianceValues(int)"/>
        /// </summary>
        public IReadOnlyList<double> GetRatioOfYAxisComplianceValues(int compliance)
        {
            // An index past the end of Offsets falls back to offset 0, so Offsets needs at least
            // one entry.
            int realComplianceIndex = (Compliance.Offsets.Count > compliance) ? compliance : 0;
            // This converts a dB offset to an amplitude factor, the same way as in
            // GetRatioOfYAxisReferenceAmplitudeForCompliance. Only the Y ratios are scaled.
            double offsetRatio = Math.Pow(10, this.Compliance.Offsets[realComplianceIndex] / 20);

            return _sizingCurve.Points.Select(
                pt => GetRatioFromAxisStart(pt.Value, _amplitudeAxis) * offsetRatio)
                .ToList();
        }

        /// <summary>
        /// <see cref="ISizingCurve.GetRatioOfYAxisReferenceAmplitude"/>
        /// </summary>
        public double GetRatioOfYAxisReferenceAmplitude()
        {
            return GetRatioFromAxisStart(_referenceAmplitude.Value, _amplitudeAxis);
        }

        /// <summary>
        /// <see cref="ISizingCurve.GetRatioOfYAxisReferenceAmplitudeForCompliance(int)"/>
        /// </summary>
        public double GetRatioOfYAxisReferenceAmplitudeForCompliance(int complianceOffsetIndex)
        {
            double referenceRatio = this.GetRatioOfYAxisReferenceAmplitude();
            // There is no fallback here, unlike in GetRatioOfYAxisComplianceValues: the index must
            // lie within Offsets.
            double complianceDB = this.Compliance.Offsets[complianceOffsetIndex];
            // The amplitude factor is 10^(dB/20). For example, with a reference ratio of 0.4, +6
            // dB gives about 0.4 × 1.995 ≈ 0.80, -6 dB gives about 0.20, and 0 dB leaves 0.4.
            double referenceComplianceRatio = referenceRatio * Math.Pow(10, complianceDB / 20);

            return referenceComplianceRatio;
        }

        #endregion // Public Methods

        #region Private Methods

        /// <summary>
        /// Registers to the events relevant for this curve.
        /// </summary>
        private void RegisterToEvents()
        {
            _sizingCurve.Changed += OnSizingCurveChanged;
            RegisterToAxisEvents(_ultrasoundAxis);
            RegisterToAxisEvents(_amplitudeAxis);
        }

        /// <summary>
        /// Registers <see cref="OnAxisChanged(object, PropertyChangedEventArgs)"/> as a changed observer
        /// of the <paramref name="axis"/>.
        /// </summary>
        /// <param name="axis">Axis to observe.</param>
        private void RegisterToAxisEvents(IAxis axis)
        {
            // The ratios depend only on the axis Start and Range, so these are the only two
            // properties observed.
            axis.Start.PropertyChanged += OnAxisChanged;
            axis.Range.PropertyChanged += OnAxisChanged;
        }

        /// <summary>
        /// Handles changes in <see cref="_sizingCurve"/>.
        /// </summary>
        private void OnSizingCurveChanged()
        {
            UpdatePoints();
        }

        /// <summary>
        /// Handles change in axis values. <see cref="UpdatePoints"/> is not updating so many times.
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Property changed.</param>
        private void OnAxisChanged(object sender, PropertyChangedEventArgs e)
        {
            // UpdatePoints is update what we need only when the value is changed.
            if (e.PropertyName != nameof(IValueProperty<double>.Value))
            {
                return;
            }

            UpdatePoints();
        }

        /// <summary>
        /// Unregisters from the events in <see cref="RegisterToEvents"/>.
        /// </summary>
        private void UnregisterFromEvents()
        {
            if (_sizingCurve != null)
            {
                _sizingCurve.Changed -= OnSizingCurveChanged;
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

        /// <summary>
        /// Unregisters from the axis events.
        /// </summary>
        /// <param name="axis">Axis to unregister.</param>
        private void UnregisterFromAxisEvents(IAxis axis)
        {
            axis.Start.PropertyChanged -= OnAxisChanged;
            axis.Range.PropertyChanged -= OnAxisChanged;
        }

        /// <summary>
        /// Updates all the points <see cref="RatioOfYAxisValues"/> and <see cref="RatioOfXAxisValues"/>
        /// </summary>
        private void UpdatePoints()
        {
            // New lists are assigned rather than edited in place, so a list that a caller obtained
            // earlier keeps its previous values.
            this.RatioOfXAxisValues = _sizingCurve.Points.Select(
                pt => GetPositionRatioFromAxisStart(pt.Position, _ultrasoundAxis))
                .ToList();

            this.RatioOfYAxisValues = _sizingCurve.Points.Select(
                pt => GetRatioFromAxisStart(pt.Value, _amplitudeAxis))
                .ToList();

            RaiseChangedEvent();
        }

        /// <summary>
        /// Raises the changed event.
        /// </summary>
        private void RaiseChangedEvent()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the ration of <paramref name="value"/> on <paramref name="axis"/> from the axis start.
        /// </summary>
        /// <param name="value">Value to get the ratio of.</param>
        /// <param name="axis">Axis the value is on.</param>
        /// <returns>Value ratio on axis from axis start.</returns>
        private double GetPositionRatioFromAxisStart(double value, IAxis axis)
        {
            // Only positions go through the unit converter; amplitude values are used as they are.
            return GetRatioFromAxisStart(_unitConverter.Convert(value), axis);
        }

        /// <summary>
        /// Gets the ration of <paramref name="value"/> on <paramref name="axis"/> from the axis start.
        /// </summary>
        /// <param name="value">Value to get the ratio of.</param>
        /// <param name="axis">Axis the value is on.</param>
        /// <returns>Value ratio on axis from axis start.</returns>
        private static double GetRatioFromAxisStart(double value, IAxis axis)
        {
            // For example, an axis with start 10 and range 40 maps the value 30 to 0.5. Values
            // outside the axis give ratios below 0 or above 1.
            return (value - axis.Start.Value) / axis.Range.Value;
        }

        #endregion // Private Methods
    }
}
