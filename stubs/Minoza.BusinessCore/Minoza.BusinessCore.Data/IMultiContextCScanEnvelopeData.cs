// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The envelope of a gate datum over contexts, for one cycle.
    /// </summary>
    public interface IMultiContextCScanEnvelopeData
    {
        /// <summary>Gets the envelope, one datum per context.</summary>
        ICScanDataCollectionByContext EnvelopeData { get; }

        /// <summary>Gets the envelope before the position correction, one datum per context.</summary>
        ICScanDataCollectionByContext UncorrectedEnvelopeData { get; }

        /// <summary>Gets the data of the cycle the envelope was updated with, one datum per context.</summary>
        ICScanDataCollectionByContext SourceCScanData { get; }
    }
}
