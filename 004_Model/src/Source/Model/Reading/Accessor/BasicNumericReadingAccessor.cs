using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading.Accessor
{
    /// <summary>
    /// Basic display accessor for "plain" (i.e. not related to CScan) figures. 
    /// </summary>
    /// <remarks>
    /// No unit is involved.
    /// </remarks>
    internal class BasicNumericReadingAccessor : ReadingAccessor
    {
        /// <summary>
        /// Delegate to access the appropriate numeric value 
        /// </summary>
        /// <returns></returns>
        internal delegate Double NumericValueAccessHandler();

        /// <summary>
        /// Returns the numeric value, either from a <see cref="INumericProperty{T}"/> or based on more complex condition.
        /// </summary>
        public Double Value
        {
            get
            {
                // The handler is invoked on every read, so the value is never cached. A null
                // handler fails here, not at construction.
                return _accessHandler.Invoke();
            }
        }
        
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="BasicNumericReadingAccessor"/> class.
        /// </summary>
        /// <param name="accessHandler">Instance of <see cref="NumericValueAccessHandler"/>, used to access an optical figure.</param>
        internal BasicNumericReadingAccessor(NumericValueAccessHandler accessHandler)
        {
            _accessHandler = accessHandler;
        }

        #endregion

        /// <summary>
        /// Gets the reading status.
        /// </summary>
        /// <returns></returns>
        protected virtual ReadingStatus GetReadingStatus()
        {
            // The base always reports Normal. Subclasses override this to report other statuses.
            return ReadingStatus.Normal;
        }

        public override ReadingValue GetReadingValue()
        {
            return new ReadingValue
            {
                Status = GetReadingStatus(),
                Value = Value,
                BackgroundColor = Display.Colors.UltrasoundColors.Transparent
            };
        }

        /// <summary>
        /// The numeric value access handler
        /// </summary>
        private readonly NumericValueAccessHandler _accessHandler;
    }
}
