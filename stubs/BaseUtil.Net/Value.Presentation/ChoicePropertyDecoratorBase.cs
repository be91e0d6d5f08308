// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A choice property that hands everything to a decorated one; subclasses change what they need
    /// (<see cref="Value"/> is virtual, and the selections go through it). Its notifications carry this decorator as
    /// sender.
    /// </summary>
    public abstract class ChoicePropertyDecoratorBase<T> : IChoiceProperty<T>
    {
        private readonly IChoiceProperty<T> _decorated;
        private bool _disposed;

        /// <summary>
        /// Creates the decorator of <paramref name="decoratedChoiceProperty"/>.
        /// </summary>
        protected ChoicePropertyDecoratorBase(IChoiceProperty<T> decoratedChoiceProperty)
        {
            _decorated = decoratedChoiceProperty ?? throw new ArgumentNullException(nameof(decoratedChoiceProperty));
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
        public IObservableReadOnlyList<T> AvailableValues => _decorated.AvailableValues;

        /// <inheritdoc />
        public bool IsEmpty => _decorated.IsEmpty;

        /// <inheritdoc />
        public UnitType Unit => _decorated.Unit;

        /// <inheritdoc />
        public Color Color => _decorated.Color;

        /// <inheritdoc />
        public bool IsAvailable => _decorated.IsAvailable;

        /// <inheritdoc />
        public bool IsReadOnly => _decorated.IsReadOnly;

        /// <inheritdoc />
        public DebugInformation DebugInformation
        {
            get { return _decorated.DebugInformation; }
            set { _decorated.DebugInformation = value; }
        }

        /// <inheritdoc />
        public void SelectFirst()
        {
            if (AvailableValues.Count > 0)
            {
                Value = AvailableValues[0];
            }
        }

        /// <inheritdoc />
        public void SelectLast()
        {
            if (AvailableValues.Count > 0)
            {
                Value = AvailableValues[AvailableValues.Count - 1];
            }
        }

        /// <inheritdoc />
        public void SelectNext()
        {
            var index = IndexOfValue();
            if (index >= 0 && index < AvailableValues.Count - 1)
            {
                Value = AvailableValues[index + 1];
            }
        }

        /// <inheritdoc />
        public void SelectPrevious()
        {
            var index = IndexOfValue();
            if (index > 0)
            {
                Value = AvailableValues[index - 1];
            }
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

        private int IndexOfValue()
        {
            var comparer = EqualityComparer<T>.Default;
            var current = Value;
            for (var i = 0; i < AvailableValues.Count; i++)
            {
                if (comparer.Equals(AvailableValues[i], current))
                {
                    return i;
                }
            }

            return -1;
        }

        private void OnDecoratedPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }
    }
}
