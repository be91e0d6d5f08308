/*
 * Holds one zoom state: a zoomable flag, a zoom factor bounded to 1..10000 and a pan factor
 * bounded to 0..1. Every mutator except SetZoomable requires the flag to be true and throws
 * InvalidOperationException otherwise. The bounded values also get read-only callbacks. Zoom is
 * read-only while not zoomable. Pan is also read-only while zoom sits at its default of 1.
 * Equality compares the flag exactly and the factors approximately.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Math;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    internal sealed class ZoomPan : IZoomPan
    {
        /// <summary>
        /// This value is also the zoom factor's lower bound and the pan factor's upper bound, so
        /// changing it moves both ranges.
        /// </summary>
        private const double defaultZoomFactor = 1d;
        /// <summary>
        /// Midpoint of the pan range 0..1.
        /// </summary>
        private const double defaultPanFactor = 0.5;

        private readonly ObservableValue<bool> _isZoomable;
        private readonly BoundedValue<double> _zoomFactor;
        private readonly BoundedValue<double> _panFactor;

        public IObservableValue<bool> IsZoomable
        {
            get { return _isZoomable; }
        }

        public IBoundedValue<double> ZoomFactor
        {
            get { return _zoomFactor; }
        }

        public IBoundedValue<double> PanFactor
        {
            get { return _panFactor; }
        }

        /// <summary>
        /// The flag is built first, because the read-only callbacks of the two factors read it. New
        /// instances start not zoomable unless told otherwise.
        /// </summary>
        public ZoomPan(double zoomFactor = 1, double panFactor = 0.5, bool isZoomable = false)
        {
            InitializeZoomable(isZoomable, out _isZoomable);
            InitializeZoomFactor(zoomFactor, out _zoomFactor);
            InitializePanFactor(panFactor, out _panFactor);
        }

        public void SetZoomFactor(double factor)
        {
            EnsureCanZoomOrPan();
            _zoomFactor.SetValue(factor);
        }

        public void SetPanFactor(double factor)
        {
            EnsureCanZoomOrPan();
            _panFactor.SetValue(factor);
        }

        public void SetZoomAndPanFactors(double zoomFactor, double panFactor)
        {
            EnsureCanZoomOrPan();
            // Zoom is written before pan because IsPanReadOnly reads the zoom. From (1, 0.5), a
            // call with (2, 0.3) first lifts zoom to 2, so pan is no longer read-only when 0.3 is
            // written.
            SetZoomAndPanFactorsNoCheck(zoomFactor, panFactor);
        }

        public void Reset()
        {
            EnsureCanZoomOrPan();
            SetZoomAndPanFactorsNoCheck(defaultZoomFactor, defaultPanFactor);
        }

        public bool Equals(IReadOnlyZoomPan other)
        {
            if (other == null)
            {
                return false;
            }

            // The flag must match exactly. The factors go through
            // Comparison.AreApproximatelyEqual.
            bool _isZoomableEquals = _isZoomable.Value == other.IsZoomable.Value;
            bool zoomFactorEquals = Comparison.AreApproximatelyEqual(_zoomFactor.Value, other.ZoomFactor.Value);
            bool panFactorEquals = Comparison.AreApproximatelyEqual(_panFactor.Value, other.PanFactor.Value);

            return _isZoomableEquals && zoomFactorEquals && panFactorEquals;
        }

        /// <summary>
        /// This zoom must be zoomable. The flag is copied before the factors, so copying from a
        /// non-zoomable source clears the flag before the factors are written, and the read-only
        /// callbacks then see it as not zoomable.
        /// </summary>
        public void CopyFrom(IReadOnlyZoomPan other)
        {
            other.ThrowIfNull(nameof(other));
            EnsureCanZoomOrPan();

            SetZoomable(other.IsZoomable.Value);
            SetZoomAndPanFactorsNoCheck(other.ZoomFactor.Value, other.PanFactor.Value);
        }

        /// <summary>
        /// Only the zoom factor counts. A pan away from 0.5 with zoom at 1 is not zoomed.
        /// </summary>
        public bool IsZoomed()
        {
            return !Comparison.AreApproximatelyEqual(_zoomFactor.Value, defaultZoomFactor);
        }

        #region object overrides

        /// <summary>
        /// The hash follows the current values, so it changes whenever the zoom state changes.
        /// </summary>
        public override int GetHashCode()
        {
            return new { ZoomFactor = _zoomFactor.Value, PanFactor = _panFactor.Value, IsZoomable = _isZoomable.Value }.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as IReadOnlyZoomPan);
        }

        #endregion

        #region Data

        /// <summary>
        /// Only the two factors are exported; the zoomable flag is not part of the data.
        /// </summary>
        public ZoomPanData ToData()
        {
            return new ZoomPanData(ZoomFactor.Value, PanFactor.Value);
        }

        #endregion

        #region Private functions

        /// <summary>
        /// The only mutator without the zoomable check. Turning the flag off leaves the factors
        /// where they are.
        /// </summary>
        public void SetZoomable(bool status)
        {
            _isZoomable.SetValue(status);
        }

        private static void InitializeZoomable(bool isZoomable, out ObservableValue<bool> observableValue)
        {
            observableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null).
                 SetValue(isZoomable).
                 BuildResult("IsZoomable");
        }

        private void InitializeZoomFactor(double zoomFactor, out BoundedValue<double> boundedValue)
        {
            // Zoom ranges from 1 to 10000 and is read-only whenever the flag is false.
            boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null).
                SetFullBoundary(defaultZoomFactor, 10000d).
                SetValue(zoomFactor).
                SetReadOnly(() => !_isZoomable.Value).
                BuildResult("ZoomFactor");
        }

        private void InitializePanFactor(double panFactor, out BoundedValue<double> boundedValue)
        {
            // Pan ranges from 0 to 1. Its read-only state also depends on the zoom; see
            // IsPanReadOnly.
            boundedValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null).
                SetFullBoundary(0, defaultZoomFactor).
                SetValue(panFactor).
                SetReadOnly(IsPanReadOnly).
                BuildResult("PanFactor");
        }

        /// <summary>
        /// The fixed 0.000001 tolerance here is separate from the one Comparison applies in
        /// IsZoomed.
        /// </summary>
        private bool IsPanReadOnly()
        {
            // Pan is read only when: zoom is not active OR IsZoomable is false
            return !_isZoomable.Value || Math.Abs(ZoomFactor.Value - defaultZoomFactor) < 0.000001;
        }

        /// <summary>
        /// Skips EnsureCanZoomOrPan, so each caller either checks first or, like CopyFrom, has
        /// already checked.
        /// </summary>
        private void SetZoomAndPanFactorsNoCheck(double zoomFactor, double panFactor)
        {
            _zoomFactor.SetValue(zoomFactor);
            _panFactor.SetValue(panFactor);
        }

        private void EnsureCanZoomOrPan()
        {
            if (!_isZoomable.Value)
            {
                var message = $"Cannot change {nameof(ZoomFactor)} and/or {nameof(PanFactor)} when {nameof(IsZoomable)} is false";
                throw new InvalidOperationException(message);
            }
        }

        #endregion
    }
}
