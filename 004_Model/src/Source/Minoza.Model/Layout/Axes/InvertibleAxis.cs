/*
 * Wraps another axis and flips its value-to-ratio mapping according to Direction, while passing
 * limits, type, bindings and disposal through unchanged. Both conversions apply the same flip, so
 * converting a value to a ratio and back returns the original value.
 */
using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Axes {
    internal sealed class InvertibleAxis : IInternalAxis {
        private readonly IInternalAxis _referenceAxis;

        public INumericProperty<double> Start => _referenceAxis.Start;
        public INumericProperty<double> Range => _referenceAxis.Range;
        public INumericProperty<double> End => _referenceAxis.End;
        public AxisType Type => _referenceAxis.Type;
        public Direction Direction { get; set; }

        /// <summary>
        /// Rejects a null axis, because every member forwards to it.
        /// </summary>
        public InvertibleAxis(IInternalAxis referenceAxis) {
            if (referenceAxis == null) {
                throw new ArgumentNullException("referenceAxis");
            }

            _referenceAxis = referenceAxis;
        }

        public bool IsValueInAxis(double value) {
            return _referenceAxis.IsValueInAxis(value);
        }

        public double ConvertValueToRatio(double position) {
            double ratio = _referenceAxis.ConvertValueToRatio(position);
            // The flip comes after the reference conversion: a value at ratio 0.25 is reported as
            // 0.75 when inverted.
            if (IsDirectionInverted()) {
                ratio = InvertRatio(ratio);
            }

            return ratio;
        }

        public double ConvertRatioToValue(double ratio) {
            // The flip is undone before the reference conversion, mirroring ConvertValueToRatio.
            if (IsDirectionInverted()) {
                ratio = InvertRatio(ratio);
            }

            return _referenceAxis.ConvertRatioToValue(ratio);
        }

        public void BindStart(INumericProperty<double> start) {
            _referenceAxis.BindStart(start);
        }

        public void BindRange(INumericProperty<double> range) {
            _referenceAxis.BindRange(range);
        }

        public void BindAll(INumericProperty<double> start, INumericProperty<double> range) {
            _referenceAxis.BindAll(start, range);
        }

        public void UnbindAll() {
            _referenceAxis.UnbindAll();
        }

        /// <summary>
        /// Disposing this wrapper also disposes the wrapped axis.
        /// </summary>
        public void Dispose() {
            _referenceAxis.Dispose();
        }

        private bool IsDirectionInverted() {
            // Any direction other than Left or Up counts as inverted.
            return Direction != Direction.Left && Direction != Direction.Up;
        }

        private static double InvertRatio(double ratio) {
            return 1.0 - ratio;
        }
    }
}
