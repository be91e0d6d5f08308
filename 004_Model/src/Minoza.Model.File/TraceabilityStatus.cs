namespace Minoza.Model.File
{
    /// <summary>
    /// The outcome of the traceability check of a file.
    /// </summary>
    public enum TraceabilityStatus
    {
        /// <summary>
        /// The checks passed (or traceability is off).
        /// </summary>
        AllPassed,

        /// <summary>
        /// The checksum of the traceability parameters does not match.
        /// </summary>
        ChecksumFailed,

        /// <summary>
        /// The file opened is not the one of the traceability parameters.
        /// </summary>
        ParameterFileFailed
    }
}
