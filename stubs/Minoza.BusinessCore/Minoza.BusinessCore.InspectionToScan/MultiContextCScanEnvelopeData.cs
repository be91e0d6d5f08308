// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The envelope of a gate datum over contexts, for one cycle.
    /// </summary>
    public sealed class MultiContextCScanEnvelopeData : IMultiContextCScanEnvelopeData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MultiContextCScanEnvelopeData"/> class.
        /// </summary>
        /// <param name="envelopeData">The envelope, one datum per context.</param>
        /// <param name="uncorrectedEnvelopeData">The envelope before the position correction.</param>
        /// <param name="sourceCScanData">The data of the cycle, one datum per context.</param>
        public MultiContextCScanEnvelopeData(ICScanDataCollectionByContext envelopeData, ICScanDataCollectionByContext uncorrectedEnvelopeData,
            ICScanDataCollectionByContext sourceCScanData)
        {
            EnvelopeData = envelopeData;
            UncorrectedEnvelopeData = uncorrectedEnvelopeData;
            SourceCScanData = sourceCScanData;
        }

        /// <inheritdoc />
        public ICScanDataCollectionByContext EnvelopeData { get; }

        /// <inheritdoc />
        public ICScanDataCollectionByContext UncorrectedEnvelopeData { get; }

        /// <inheritdoc />
        public ICScanDataCollectionByContext SourceCScanData { get; }
    }
}
