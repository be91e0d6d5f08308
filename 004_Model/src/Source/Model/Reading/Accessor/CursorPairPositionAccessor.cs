using Minoza.Model.Position;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// A reading accessor, specialized for <see cref="IPositionPairWithDelta"/>.
    /// </summary>
    internal class CursorPairPositionAccessor : NumericReadingAccessor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CursorPairPositionAccessor"/> class.
        /// </summary>
        /// <param name="positionPair">Instance of <see cref="IPositionPairWithDelta"/>.</param>
        public CursorPairPositionAccessor(IPositionPairWithDelta positionPair) : base(positionPair.Delta)
        {
            // The base reads the pair's Delta. This class holds the pair only so it can dispose
            // it.
            _positionPair = positionPair;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The pair is owned by this accessor and is disposed with it.
                _positionPair.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Fields

        /// <summary>
        /// The position pair
        /// </summary>
        private readonly IPositionPairWithDelta _positionPair;

        #endregion
    }
}
