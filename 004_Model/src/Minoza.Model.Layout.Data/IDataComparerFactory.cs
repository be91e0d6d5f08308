using System.Collections.Generic;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Creates the comparers a data buffer uses to keep one value when it compresses several into one.
    /// </summary>
    public interface IDataComparerFactory
    {
        /// <summary>
        /// Creates the comparer that keeps the highest amplitude.
        /// </summary>
        /// <returns>The comparer.</returns>
        IComparer<CScanData> CreateCScanAmplitudeCompressionComparer();

        /// <summary>
        /// Creates the comparer that keeps the position of the highest amplitude.
        /// </summary>
        /// <returns>The comparer.</returns>
        IComparer<CScanData> CreateCScanMaximumPositionCompressionComparer();
    }
}
