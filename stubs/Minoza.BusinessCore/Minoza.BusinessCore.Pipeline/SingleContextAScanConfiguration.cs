// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for the A-scan of one context of a group (fixed or tracked), with its envelopes if enabled.
    /// </summary>
    public class SingleContextAScanConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SingleContextAScanConfiguration"/> class.
        /// </summary>
        /// <param name="positionCorrectionLevel">The correction applied to the A-scan positions.</param>
        public SingleContextAScanConfiguration(UltrasoundPositionCorrectionLevel positionCorrectionLevel)
        {
            PositionCorrectionLevel = positionCorrectionLevel;
        }

        /// <summary>Gets the context group and context read.</summary>
        public SourceConfiguration Source { get; } = new SourceConfiguration();

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public int GroupDataID { get; set; }

        /// <summary>Gets or sets the correction applied to the A-scan positions.</summary>
        public UltrasoundPositionCorrectionLevel PositionCorrectionLevel { get; set; }

        /// <summary>Gets or sets whether the lower and upper envelopes are produced.</summary>
        public bool IsEnvelopeEnabled { get; set; }

        /// <summary>Gets how many times the envelopes were cleared.</summary>
        public int ClearCount { get; private set; }

        /// <summary>
        /// Restarts the envelopes from the next cycle.
        /// </summary>
        public void ClearEnvelope()
        {
            ClearCount++;
        }
    }
}
