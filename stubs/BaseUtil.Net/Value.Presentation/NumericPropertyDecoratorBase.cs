// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A numeric property that hands everything to a decorated one; subclasses change what they need
    /// (<see cref="Value"/> is virtual). Its notifications carry this decorator as sender.
    /// </summary>
    public abstract class NumericPropertyDecoratorBase<T> : INumericProperty<T>, ISkinnyNumericProperty<T>, IPresenterProperty
    {
        private readonly INumericProperty<T> _decorated;
        private DebugInformation _debugInformation;
        private bool _disposed;

        /// <summary>
        /// Creates the decorator of <paramref name="decoratedNumericProperty"/>.
        /// </summary>
        protected NumericPropertyDecoratorBase(INumericProperty<T> decoratedNumericProperty)
        {
            _decorated = decoratedNumericProperty ?? throw new ArgumentNullException(nameof(decoratedNumericProperty));
            _decorated.PropertyChanged += OnDecoratedPropertyChanged;
        }

        /// <inheritdoc />
        public event PropertyChangedEventHandler PropertyChanged;

        /// <inheritdoc />
        public virtual T Value
        {
            get { return _decorated.Value; }
            set { _decorated.Value = value; }
        }

        /// <inheritdoc />
        public Color Color => _decorated.Color;

        /// <inheritdoc />
        public bool IsAvailable => _decorated.IsAvailable;

        /// <inheritdoc />
        public bool IsReadOnly => _decorated.IsReadOnly;

        /// <inheritdoc />
        public T Minimum => _decorated.Minimum;

        /// <inheritdoc />
        public T Maximum => _decorated.Maximum;

        /// <inheritdoc />
        public int DecimalDigits => _decorated.DecimalDigits;

        /// <inheritdoc />
        public UnitType Unit
        {
            get { return _decorated.Unit; }
            set { _decorated.Unit = value; }
        }

        /// <inheritdoc />
        public T Increment
        {
            get { return _decorated.Increment; }
            set { _decorated.Increment = value; }
        }

        /// <inheritdoc />
        public IReadOnlyList<T> Increments => _decorated.Increments;

        /// <inheritdoc />
        public IChoiceProperty<T> IncrementsChoice => _decorated.IncrementsChoice;

        IReadOnlyChoiceProperty<T> IReadOnlyNumericProperty<T>.IncrementsChoice => _decorated.IncrementsChoice;

        /// <summary>
        /// What the property is, for diagnostics (that of the decorated property when it has some).
        /// </summary>
        public DebugInformation DebugInformation
        {
            get
            {
                return _debugInformation ?? (_decorated as IPresenterProperty)?.DebugInformation ?? (_debugInformation = new DebugInformation());
            }
            set
            {
                _debugInformation = value;
            }
        }

        /// <inheritdoc />
        public void IncrementValue(int delta = 1)
        {
            _decorated.IncrementValue(delta);
        }

        /// <inheritdoc />
        public void DecrementValue(int delta = 1)
        {
            _decorated.DecrementValue(delta);
        }

        /// <summary>
        /// Stops following the decorated property (which is not disposed).
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stops following the decorated property (which is not disposed).
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _decorated.PropertyChanged -= OnDecoratedPropertyChanged;
                PropertyChanged = null;
            }
        }

        private void OnDecoratedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
