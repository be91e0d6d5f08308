using System;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Position;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Calibration.Tofd;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Class specialized as a position with a TOFD format.
    /// </summary>
    internal sealed class TofdCursorPositionAccessor : NumericReadingAccessor
    {
        /// <summary>
        /// Gets the bounded position <see cref="INumericProperty{T}.Value"/>.
        /// </summary>
        internal IBoundedValue<Double> BoundedValue { get; }

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TofdCursorPositionAccessor"/> class.
        /// </summary>
        /// <param name="positionAccessor">The position accessor.</param>
        /// <param name="group">Group of this accessor.</param>
        public TofdCursorPositionAccessor(IPositionAccessor positionAccessor, IInternalGroup group)
            : this(positionAccessor.Position, group)
        {
            // The private constructor has already run here, so the converter and base subscription
            // exist before this accessor is stored for disposal.
            _disposableAccessor = positionAccessor;
            // BoundedValue is set only by this constructor. An instance built from a position
            // delta leaves it null.
            BoundedValue = positionAccessor.PositionValue;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TofdCursorPositionAccessor"/> class.
        /// </summary>
        /// <param name="positionDeltaAccessor">The position delta accessor.</param>
        /// <param name="group"></param>
        public TofdCursorPositionAccessor(IPositionPairWithDelta positionDeltaAccessor, IInternalGroup group)
            : this(positionDeltaAccessor.Delta, group)
        {
            _disposableAccessor = positionDeltaAccessor;
        }

        private TofdCursorPositionAccessor(INumericProperty<Double> positionProperty, IInternalGroup group)
            : base(positionProperty)
        {
            // A converter exists only for a TOFD formation whose probe assembly has a receiver.
            // Without one, every reading reports Error.
            _converter = (group.InternalFormationSettings.IsFormationTofd() && group.SourceProbeAssembly.Value.HasReceiver.Value) 
                ? TofdMeasurementValueConverterFactory.Create(group) : null;
        }

        /// <summary>
        /// Gets the reading value.
        /// </summary>
        /// <returns></returns>
        public override ReadingValue GetReadingValue()
        {
            // When there is no converter, or the conversion fails, the value shown is 0.
            var value = 0.0;
            // A null converter yields false through the null-coalescing fallback.
            var hasValue = _converter?.TryConvert(Value, out value) ?? false;
            return new ReadingValue
            {
                Status = hasValue ? ReadingStatus.Normal : ReadingStatus.Error,
                Value = value,
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent
            };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // This accessor owns the position accessor or pair it was built from and disposes
                // it with itself.
                _disposableAccessor.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        /// <summary>
        /// The position pair
        /// </summary>
        private readonly IDisposable _disposableAccessor;

        /// <summary>
        /// The TOFD converter provider
        /// </summary>
        private readonly TofdMeasurementValueConverter _converter;
    }
}
