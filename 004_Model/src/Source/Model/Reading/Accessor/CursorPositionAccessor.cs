using Minoza.Model.Position;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// A reading accessor, for simple positions.
    /// </summary>
    internal class CursorPositionAccessor : NumericReadingAccessor
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="CursorPositionAccessor"/> class.
        /// </summary>
        /// <param name="positionAccessor">The position accessor.</param>
        public CursorPositionAccessor(IPositionAccessor positionAccessor) : base(positionAccessor.Position)
        {
            // The base reads Position. The accessor is kept so it can be disposed with this
            // instance.
            _positionAccessor = positionAccessor;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">True to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The position accessor is owned by this accessor and is disposed with it.
                _positionAccessor.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion
        
        #region Fields

        /// <summary>
        /// The position accessor
        /// </summary>
        private readonly IPositionAccessor _positionAccessor;

        #endregion
    }
}
