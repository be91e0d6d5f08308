using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Calibration;
using Minoza.Model.UltrasoundTechnology.Sizing;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The time corrected gain curve of a context being edited: its points, ordered by position, and the selected one.
    /// </summary>
    internal sealed class TimeCorrectedGainCurve : ObservableList<ISizingPointEditor>, ISignalCorrectionByPositionCurve
    {
        private readonly ChoiceValue<ISizingPointEditor> _currentSelectionValue;
        private readonly ChoiceProperty<ISizingPointEditor> _currentSelection;
        private IUnitConverter<double> _positionConverter;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeCorrectedGainCurve"/> class with <paramref name="pointCount"/>
        /// points, set by <see cref="InitializeContextSource"/>.
        /// </summary>
        public TimeCorrectedGainCurve(int pointCount)
        {
            for (int index = 0; index < pointCount; index++)
            {
                // These are placeholder points with no converter until InitializeContextSource
                // sets them.
                Add(new TimeCorrectedGainPoint(0, 0, null));
            }

            _currentSelectionValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<ISizingPointEditor>()
                                                     .SetAvailableItemsExternal(this)
                                                     .SetValue(this.FirstOrDefault())
                                                     .BuildResult(nameof(CurrentSelection));
            _currentSelection = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<ISizingPointEditor>()
                                                   .SetSourceValue(_currentSelectionValue)
                                                   .BuildResult(nameof(CurrentSelection));
        }

        /// <inheritdoc />
        public IChoiceProperty<ISizingPointEditor> CurrentSelection => _currentSelection;

        /// <summary>
        /// Gets whether the curve has no point beyond the first one.
        /// </summary>
        public bool IsDefault => Count <= 1;

        /// <summary>
        /// Gets the points of the curve.
        /// </summary>
        public IReadOnlyList<TimeCorrectedGainPoint> InternalPointsList => this.OfType<TimeCorrectedGainPoint>().ToList();

        /// <summary>
        /// Sets the points from the curve the engine edits for the context, and the converter of their positions to
        /// the units shown.
        /// </summary>
        public void InitializeContextSource(ITimeCorrectedGainCurveEditor curveEditor, IUnitConverter<double> positionConverter)
        {
            if (curveEditor == null)
            {
                throw new ArgumentNullException(nameof(curveEditor));
            }

            _positionConverter = positionConverter;
            IReadOnlyList<IReadOnlySizingPoint> points = curveEditor.Curve.Points;
            // Surplus points are removed and disposed first. The remaining ones are reused with
            // new values, and only missing ones are added.
            while (Count > points.Count)
            {
                RemovePointAt(Count - 1);
            }

            for (int index = 0; index < points.Count; index++)
            {
                if (index < Count)
                {
                    ((TimeCorrectedGainPoint)this[index]).SetSource(points[index].Position, points[index].Value, positionConverter);
                }
                else
                {
                    Add(new TimeCorrectedGainPoint(points[index].Position, points[index].Value, positionConverter));
                }
            }

            // The selection is kept if its point survived; otherwise it falls back to the first
            // point, or null when the curve is empty.
            if (!Contains(CurrentSelection.Value))
            {
                _currentSelectionValue.SetValue(this.FirstOrDefault());
            }
        }

        /// <summary>
        /// Adds a point at a position, in the units shown, with a gain.
        /// </summary>
        public void Add(double position, double gain)
        {
            // The position goes through the property so it is read in the units shown and
            // converted, rather than passed raw to the constructor.
            var point = new TimeCorrectedGainPoint(0, gain, _positionConverter);
            point.Position.Value = position;
            Add(point);
            UpdateOrder();
            // The new point is selected only after ordering.
            _currentSelectionValue.SetValue(point);
        }

        /// <summary>
        /// Removes the points at some indexes.
        /// </summary>
        public void RemovePoint(IEnumerable<int> indexes)
        {
            // Indexes are removed highest first so earlier removals don't shift later ones, and
            // duplicates are dropped so one index can't remove two points; for example {1, 3, 1}
            // removes 3 and then 1. Out-of-range indexes are skipped.
            foreach (int index in indexes.Distinct().OrderByDescending(i => i))
            {
                if (index >= 0 && index < Count)
                {
                    RemovePointAt(index);
                }
            }

            if (!Contains(CurrentSelection.Value))
            {
                // When the selected point was removed, the last point is selected instead, or null
                // when none is left.
                _currentSelectionValue.SetValue(this.LastOrDefault());
            }
        }

        /// <summary>
        /// Orders the points by position, keeping the selected one.
        /// </summary>
        public void UpdateOrder()
        {
            // The moves below take points out of the items the selection chooses from, so the
            // selection is read first and set back afterwards.
            ISizingPointEditor selected = CurrentSelection.Value;
            List<ISizingPointEditor> ordered = this.OrderBy(point => point.Position.Value).ToList();
            for (int index = 0; index < ordered.Count; index++)
            {
                // Only misplaced points are moved, one at a time. After each step the points
                // before the index are in order.
                if (!ReferenceEquals(this[index], ordered[index]))
                {
                    Remove(ordered[index]);
                    Insert(index, ordered[index]);
                }
            }

            if (selected != null && Contains(selected))
            {
                _currentSelectionValue.SetValue(selected);
            }
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _currentSelection.Dispose();
                foreach (TimeCorrectedGainPoint point in InternalPointsList)
                {
                    point.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        private void RemovePointAt(int index)
        {
            // The point is taken before removal and disposed only once it is out of the list.
            var point = this[index] as TimeCorrectedGainPoint;
            RemoveAt(index);
            point?.Dispose();
        }
    }
}
