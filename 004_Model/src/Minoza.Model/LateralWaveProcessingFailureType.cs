namespace Minoza.Model
{
    /// <summary>
    /// Why the processing of a TOFD lateral wave (synchronization or removal) failed.
    /// </summary>
    public enum LateralWaveProcessingFailureType
    {
        /// <summary>
        /// The processing failed; the exception reported with it tells why.
        /// </summary>
        Unknown
    }
}
