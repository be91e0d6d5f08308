/*
 * Keeps a set of zoom and pan states in step through one internal state. The linker listens to the
 * zoom factor, pan factor and zoomable flag of its own state and of every linked state. When any
 * of them changes, that state is copied into the internal one and then into the other linked
 * states. The linker's setters act on the internal state, and its change events spread the values
 * the same way.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// A zoom and pan state that keeps the linked zoom and pan states the same as itself: a change of any of them
    /// is copied to the others.
    /// </summary>
    internal sealed class ZoomPanLinker : IZoomPanLinker
    {
        private readonly ZoomPan _state = new ZoomPan();
        private readonly List<IZoomPan> _linked = new List<IZoomPan>();
        /// <summary>
        /// True while Synchronize copies values, so the change events raised by those copies are
        /// ignored instead of starting another round.
        /// </summary>
        private bool _isSynchronizing;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomPanLinker"/> class.
        /// </summary>
        public ZoomPanLinker()
        {
            // The internal state is observed like a linked one, so SetZoomFactor and the other
            // setters reach every linked state through OnZoomPanChanged.
            Observe(_state);
        }

        /// <inheritdoc />
        public IObservableValue<bool> IsZoomable => _state.IsZoomable;

        /// <inheritdoc />
        public IBoundedValue<double> ZoomFactor => _state.ZoomFactor;

        /// <inheritdoc />
        public IBoundedValue<double> PanFactor => _state.PanFactor;

        /// <inheritdoc />
        public bool IsEmpty => _linked.Count == 0;

        /// <inheritdoc />
        public void Add(IZoomPan zoomPan)
        {
            if (zoomPan == null)
            {
                throw new ArgumentNullException(nameof(zoomPan));
            }

            // A state already linked is skipped, so its handlers are never attached twice.
            if (_linked.Contains(zoomPan))
            {
                return;
            }

            // The first state linked gives its values to the internal state; the list is still
            // empty, so nothing else is written. States added later keep their own values until
            // the next change.
            if (_linked.Count == 0)
            {
                Synchronize(zoomPan);
            }

            _linked.Add(zoomPan);
            Observe(zoomPan);
        }

        /// <inheritdoc />
        public void Remove(IZoomPan zoomPan)
        {
            if (zoomPan != null && _linked.Remove(zoomPan))
            {
                Unobserve(zoomPan);
            }
        }

        /// <inheritdoc />
        public void Clear()
        {
            foreach (IZoomPan zoomPan in _linked)
            {
                Unobserve(zoomPan);
            }

            _linked.Clear();
        }

        /// <inheritdoc />
        public void SetZoomFactor(double factor)
        {
            _state.SetZoomFactor(factor);
        }

        /// <inheritdoc />
        public void SetPanFactor(double factor)
        {
            _state.SetPanFactor(factor);
        }

        /// <inheritdoc />
        public void SetZoomAndPanFactors(double zoomFactor, double panFactor)
        {
            _state.SetZoomAndPanFactors(zoomFactor, panFactor);
        }

        /// <inheritdoc />
        public void SetZoomable(bool status)
        {
            _state.SetZoomable(status);
        }

        /// <inheritdoc />
        public void Reset()
        {
            _state.Reset();
        }

        /// <inheritdoc />
        public void CopyFrom(IReadOnlyZoomPan other)
        {
            Copy(other, _state);
        }

        /// <inheritdoc />
        public bool IsZoomed()
        {
            return _state.IsZoomed();
        }

        /// <inheritdoc />
        public ZoomPanData ToData()
        {
            return _state.ToData();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // Linked states are unhooked but not disposed.
            Clear();
            Unobserve(_state);
        }

        private void Observe(IReadOnlyZoomPan zoomPan)
        {
            zoomPan.ZoomFactor.ValueChanged += OnZoomPanChanged;
            zoomPan.PanFactor.ValueChanged += OnZoomPanChanged;
            zoomPan.IsZoomable.ValueChanged += OnZoomPanChanged;
        }

        private void Unobserve(IReadOnlyZoomPan zoomPan)
        {
            zoomPan.ZoomFactor.ValueChanged -= OnZoomPanChanged;
            zoomPan.PanFactor.ValueChanged -= OnZoomPanChanged;
            zoomPan.IsZoomable.ValueChanged -= OnZoomPanChanged;
        }

        private void OnZoomPanChanged(object sender, EventArgs e)
        {
            if (_isSynchronizing)
            {
                return;
            }

            // The sender is one observed value, so the source is found by matching it against the
            // internal state's three values first, then each linked state's. No match gives null
            // and nothing is copied.
            IReadOnlyZoomPan source = sender == _state.ZoomFactor || sender == _state.PanFactor || sender == _state.IsZoomable
                ? _state
                : (IReadOnlyZoomPan)_linked.Find(z => sender == z.ZoomFactor || sender == z.PanFactor || sender == z.IsZoomable);
            if (source != null)
            {
                Synchronize(source);
            }
        }

        private void Synchronize(IReadOnlyZoomPan source)
        {
            _isSynchronizing = true;
            try
            {
                // A change from a linked state first becomes the shared value; that state is then
                // skipped in the loop so it is not written back.
                if (!ReferenceEquals(source, _state))
                {
                    Copy(source, _state);
                }

                foreach (IZoomPan zoomPan in _linked)
                {
                    if (!ReferenceEquals(zoomPan, source))
                    {
                        Copy(_state, zoomPan);
                    }
                }
            }
            finally
            {
                // Reset in finally so a throwing setter doesn't leave the linker ignoring every
                // later change.
                _isSynchronizing = false;
            }
        }

        private static void Copy(IReadOnlyZoomPan source, IZoomPan target)
        {
            // Factors are copied only when the source is zoomable, so a non-zoomable source leaves
            // the target's factors as they were.
            target.SetZoomable(source.IsZoomable.Value);
            if (source.IsZoomable.Value)
            {
                target.SetZoomAndPanFactors(source.ZoomFactor.Value, source.PanFactor.Value);
            }
        }
    }
}
