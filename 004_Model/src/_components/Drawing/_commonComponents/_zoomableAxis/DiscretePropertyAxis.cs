using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// Based on <see cref="PresenterProperty"/>
    /// </summary>
    public class DiscretePropertyAxis : IDiscretePropertyAxis
    {
        #region private fields

        /// <summary>
        /// The wrapped axis. All values and the axis type come from it.
        /// </summary>
        private IDiscreteValueAxis _valueAxis;

        private NumericProperty<double> _start;
        private NumericProperty<double> _range;
        private NumericProperty<double> _end;
        private NumericProperty<double> _resolution;
        private NumericProperty<int> _count;

        #endregion

        #region events

        /// <summary>
        /// Event triggered when any axis value has changed.
        /// </summary>
        public event Action<object> Changed;

        #endregion

        #region public properties

        /// <summary>
        /// Gets the start value of the axis.
        /// </summary>
        public INumericProperty<double> Start => _start;

        /// <summary>
        /// Gets the range of the axis.
        /// </summary>
        public INumericProperty<double> Range => _range;

        /// <summary>
        /// Gets the end value of the axis.
        /// </summary>
        public INumericProperty<double> End => _end;

        /// <summary>
        /// Gets the resolution of the axis.
        /// </summary>
        public INumericProperty<double> Resolution => _resolution;

        /// <summary>
        /// Gets the number of data points of the axis.
        /// </summary>
        public INumericProperty<int> Count => _count;

        /// <summary>
        /// Gets the axis type.
        /// </summary>
        public AxisType Type => _valueAxis.Type;

        /// <summary>
        /// Gets whether the axis is empty.
        /// </summary>
        public bool IsEmpty => _valueAxis.IsEmpty;

        #endregion

        #region construction and finalization

        /// <summary>
        /// Initializes a new instance of the <see cref="DiscretePropertyAxis"/> class.
        /// </summary>
        /// <param name="discreteValueAxis">Underlying discrete value axis.</param>
        /// <param name="ownerName">The name of the calling method.</param>
        [ExcludeFromCodeCoverage]
        public DiscretePropertyAxis(IDiscreteValueAxis discreteValueAxis, [CallerMemberName] string ownerName = null)
        {
            // Throws before anything subscribes to the axis, so a null argument leaves no handler
            // attached.
            discreteValueAxis.ThrowIfNull(nameof(discreteValueAxis));

            _valueAxis = discreteValueAxis;

            // Forwards the wrapped axis's Changed event to this axis's listeners.
            _valueAxis.Changed += OnInternalAxisChanged;

            // Each property is sourced from the matching bounded value of the wrapped axis.
            // ownerName defaults to the caller's member name.
            _start = CreateNumericProperty(_valueAxis.Start, ownerName, "Start");
            _range = CreateNumericProperty(_valueAxis.Range, ownerName, "Range");
            _end = CreateNumericProperty(_valueAxis.End, ownerName, "End");
            _resolution = CreateNumericProperty(_valueAxis.Resolution, ownerName, "Resolution");
            _count = CreateNumericProperty(_valueAxis.Count, ownerName, "Count");
        }

        #endregion

        #region public methods

        /// <summary>
        /// Disposes the property and releases its dependency on the model.
        /// </summary>
        [ExcludeFromCodeCoverage]
        public void Dispose()
        {
            // Disposes each property and clears its field. A second call finds null fields and
            // does nothing. Afterwards Start, Range, End, Resolution and Count return null.
            _start?.Dispose();
            _start = null;

            _range?.Dispose();
            _range = null;

            _end?.Dispose();
            _end = null;

            _resolution?.Dispose();
            _resolution = null;

            _count?.Dispose();
            _count = null;
        }

        #endregion

        #region private methods

        /// <summary>
        /// Builds a property from a pooled builder. ownerName identifies the creator and fieldName
        /// names the property.
        /// </summary>
        [ExcludeFromCodeCoverage]
        private NumericProperty<T> CreateNumericProperty<T>(IBoundedValue<T> sourceValue, string ownerName, string fieldName)
            where T : IComparable
        {
            NumericPropertyBuilder<T> builder = PropertyBuilderPool.Instance.
                 GetNumericPropertyBuilderInstance<T>(ownerName: ownerName);

            builder.SetSourceValue(sourceValue);

            return builder.BuildResult(fieldName);
        }

        /// <summary>
        /// Raises the event with this wrapper as sender. The inner axis's argument is dropped.
        /// </summary>
        private void OnInternalAxisChanged(object obj)
        {
            Changed?.Invoke(this);
        }

        #endregion
    }
}
