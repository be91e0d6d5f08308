using System;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.UltrasoundTechnology.Calibration;
using UltrasoundFoundation;

namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// Shows the time corrected gain curve of a context, as the engine holds it, in the units of the A-scan window;
    /// its points can only be read.
    /// </summary>
    internal sealed class ReadOnlyTimeCorrectedGainCurve : ObservableList<ISizingPointEditor>, ISignalCorrectionByPositionCurve
    {
        private readonly IObservableValue<IReadOnlySizingCurve> _curve;
        private readonly ModelUltrasoundUnitConverter _positionConverter;
        private readonly ChoiceValue<ISizingPointEditor> _currentSelectionValue;
        private readonly ChoiceProperty<ISizingPointEditor> _currentSelection;
        private IReadOnlySizingCurve _observedCurve;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReadOnlyTimeCorrectedGainCurve"/> class.
        /// </summary>
        /// <param name="curve">The curve of the context, as the engine holds it (positions in seconds of full path, as the TCG editor hands them on).</param>
        /// <param name="ultrasoundCorrectionType">The correction of the positions shown.</param>
        /// <param name="velocity">The sound velocity.</param>
        /// <param name="angle">The refracted angle of the context.</param>
        public ReadOnlyTimeCorrectedGainCurve(IObservableValue<IReadOnlySizingCurve> curve,
                                              IObservableValue<UltrasoundCorrectionType> ultrasoundCorrectionType,
                                              IBoundedValue<double> velocity,
                                              IObservableValue<double> angle)
        {
            _curve = curve ?? throw new ArgumentNullException(nameof(curve));
            _positionConverter = new ModelUltrasoundUnitConverter(ultrasoundCorrectionType, velocity, UnitType.Second, PathCorrectionType.Corrected, AngleCorrectionType.Uncorrected, angle);

            _currentSelectionValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<ISizingPointEditor>()
                                                     .SetAvailableItemsExternal(this)
                                                     .BuildResult(nameof(CurrentSelection));
            _currentSelection = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<ISizingPointEditor>()
                                                   .SetSourceValue(_currentSelectionValue)
                                                   .BuildResult(nameof(CurrentSelection));

            _curve.ValueChanged += OnCurveChanged;
            ObserveCurve();
            UpdatePoints();
        }

        /// <inheritdoc />
        public IChoiceProperty<ISizingPointEditor> CurrentSelection => _currentSelection;

        /// <summary>
        /// Gets whether the curve has no point beyond the first one.
        /// </summary>
        public bool IsDefault => _curve.Value == null || _curve.Value.Points.Count <= 1;

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _curve.ValueChanged -= OnCurveChanged;
                if (_observedCurve != null)
                {
                    _observedCurve.Changed -= UpdatePoints;
                }

                ClearPoints();
                _currentSelection.Dispose();
                _positionConverter.Dispose();
            }

            base.Dispose(disposing);
        }

        private void OnCurveChanged(object sender, EventArgs e)
        {
            ObserveCurve();
            UpdatePoints();
        }

        private void ObserveCurve()
        {
            if (_observedCurve != null)
            {
                _observedCurve.Changed -= UpdatePoints;
            }

            _observedCurve = _curve.Value;
            if (_observedCurve != null)
            {
                _observedCurve.Changed += UpdatePoints;
            }
        }

        private void UpdatePoints()
        {
            int selectedIndex = IndexOf(CurrentSelection.Value);
            ClearPoints();
            if (_curve.Value != null)
            {
                foreach (IReadOnlySizingPoint point in _curve.Value.Points)
                {
                    Add(new TimeCorrectedGainPoint(point.Position, point.Value, _positionConverter.UltrasoundUnitConverter, true));
                }
            }

            _currentSelectionValue.SetValue(Count == 0 ? null : this[Math.Max(0, Math.Min(selectedIndex, Count - 1))]);
        }

        private void ClearPoints()
        {
            var points = this.OfType<TimeCorrectedGainPoint>().ToList();
            Clear();
            foreach (TimeCorrectedGainPoint point in points)
            {
                point.Dispose();
            }
        }
    }
}
