/*
 * Mirrors an axis whose start, end and range are observable values, converting each into a fixed
 * destination unit. Values are converted once in the constructor and again whenever a source value
 * changes, with every cached field written and read under one lock object. Dispose detaches the
 * change triggers, after which the cached values stop following the source.
 */
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Data
{
    internal class UnitConvertibleAxis : IAxis, System.IDisposable
    {
        private readonly UnitConverter<double> _converter;
        private DisposableComposite _disposables;
        private readonly object _lock;

        private double _start;
        private double _range;
        private double _end;

        public double End
        {
            get
            {
                // Each getter locks on its own, so Start, End and Range read one after another may
                // come from different source updates.
                lock (_lock)
                {
                    return _end;
                }
            }
        }

        public double Range
        {
            get
            {
                lock (_lock)
                {
                    return _range;
                }
            }
        }

        public double Start
        {
            get
            {
                lock (_lock)
                {
                    return _start;
                }
            }
        }

        public UnitType Unit { get; }

        public UnitConvertibleAxis(Axes.IAxis source, UnitType destinationUnit)
        {
            Unit = destinationUnit;
            _lock = new object();
            // The converter is built from the unit of the start value alone and then applied to
            // end and range too, so all three are expected to share that unit.
            _converter = new UnitConverter<double>(destinationUnit, source.Start.Unit);
            _start = _converter.Convert(source.Start.Value);
            _range = _converter.Convert(source.Range.Value);
            _end = _converter.Convert(source.End.Value);

            // Each trigger hands a changed source value to its handler, which converts it before
            // storing.
            var startTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(source.Start, OnStartChanged);
            var endTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(source.End, OnEndChanged);
            var rangeTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(source.Range, OnRangeChanged);
            _disposables = new DisposableComposite {startTrigger, endTrigger, rangeTrigger};
        }

        public void Dispose()
        {
            // Nulling the composite makes a second Dispose call do nothing.
            _disposables?.Dispose();
            _disposables = null;
        }

        /// <summary>
        /// True only when the axis is non-null and its start, end and range all carry the same
        /// unit.
        /// </summary>
        private bool IsValid(Axes.IAxis axis)
        {
            if (axis == null) return false;
            return axis.Start.Unit == axis.End.Unit && axis.End.Unit == axis.Range.Unit;
        }

        private void OnStartChanged(double newValue)
        {
            lock (_lock)
            {
                _start = _converter.Convert(newValue);
            }
        }

        private void OnRangeChanged(double newValue)
        {
            lock (_lock)
            {
                _range = _converter.Convert(newValue);
            }
        }

        private void OnEndChanged(double newValue)
        {
            lock (_lock)
            {
                _end = _converter.Convert(newValue);
            }
        }

    }
}
