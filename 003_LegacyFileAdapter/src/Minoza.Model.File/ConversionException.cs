using System;

namespace Minoza.Model.File
{
    /// <summary>
    /// Thrown when a legacy setup or data file holds a value that has no counterpart in the current setup.
    /// </summary>
    public class ConversionException : Exception
    {
        private readonly LegacyConversionErrorCode _errorCode;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConversionException"/> class.
        /// </summary>
        /// <param name="errorCode">What could not be converted.</param>
        /// <param name="message">The message.</param>
        public ConversionException(LegacyConversionErrorCode errorCode, string message)
            : base(message)
        {
            _errorCode = errorCode;
        }

        /// <summary>
        /// Gets what could not be converted.
        /// </summary>
        public LegacyConversionErrorCode GetErrorCode()
        {
            return _errorCode;
        }
    }
}
