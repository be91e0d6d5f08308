// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Exceptions
{
    /// <summary>
    /// Thrown when beam generation parameters would make more laws than the instrument can fire.
    /// </summary>
    public sealed class TooMuchLawsException : Exception
    {
        /// <summary>
        /// Creates the exception.
        /// </summary>
        public TooMuchLawsException(string message)
            : base(message)
        {
        }
    }
}
