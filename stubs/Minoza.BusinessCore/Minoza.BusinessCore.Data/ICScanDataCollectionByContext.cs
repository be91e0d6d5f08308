// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Pipeline;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The C-scan data of one cycle and one configuration, by identifier.
    /// </summary>
    public interface ICScanDataCollectionByContext : IUltrasoundData
    {
        /// <summary>Gets the number of data.</summary>
        int Count { get; }

        /// <summary>Gets the identifier that tags the data (the group data identifier of the configuration).</summary>
        int GroupDataID { get; }

        /// <summary>Gets the identifiers of the data.</summary>
        IEnumerable<CScanDataIdentifier> Keys { get; }

        /// <summary>Gets the data.</summary>
        IEnumerable<ICScanData> Values { get; }

        /// <summary>Gets the total number of values of the data.</summary>
        int TotalDataQuantity { get; }

        /// <summary>
        /// Gets a datum.
        /// </summary>
        /// <param name="key">The identifier of the datum.</param>
        ICScanData this[CScanDataIdentifier key] { get; }

        /// <summary>
        /// Gets whether a datum is in the collection.
        /// </summary>
        /// <param name="key">The identifier of the datum.</param>
        /// <returns>True when the datum is in the collection.</returns>
        bool ContainsKey(CScanDataIdentifier key);

        /// <summary>
        /// Gets a datum by its position in the collection.
        /// </summary>
        /// <param name="index">The position.</param>
        /// <returns>The datum.</returns>
        ICScanData ElementAt(int index);

        /// <summary>
        /// Copies the values and statuses of the data, in order, to an array.
        /// </summary>
        /// <param name="destination">The array.</param>
        /// <param name="destinationOffset">Where the copy starts in the array.</param>
        void CopyTo(CScanData[] destination, int destinationOffset);
    }
}
