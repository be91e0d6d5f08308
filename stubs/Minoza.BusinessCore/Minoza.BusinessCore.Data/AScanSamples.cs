// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The A-scan of a single context configuration, with its envelopes.
    /// </summary>
    public class AScanSamples
    {
        /// <summary>Gets or sets the identifier that tags the data (the group data identifier of the configuration).</summary>
        public int GroupDataID { get; set; }

        /// <summary>Gets or sets the signal.</summary>
        public IAScan SignalPoints { get; set; }

        /// <summary>Gets or sets the lower envelope; null when envelopes are off.</summary>
        public IAScan LowerEnvelopePoints { get; set; }

        /// <summary>Gets or sets the upper envelope; null when envelopes are off.</summary>
        public IAScan UpperEnvelopePoints { get; set; }
    }
}
