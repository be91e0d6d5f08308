namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// The pipeline frequencies (the first part of a <see cref="PipelineConfigurationKey"/>) of the pipeline
    /// configurations a calibration sets up: the same frequencies as the model's own configurators use. The
    /// calibrations spell them in several ways: those spellings are synonyms that share the value they name.
    /// </summary>
    internal static class PipelineId
    {
        /// <summary>
        /// The C-scan data of the group and its gate windows.
        /// </summary>
        public const uint GateWindowPosition = 5u;

        /// <summary>
        /// The multi-context envelopes of the group, shown by the envelope scans.
        /// </summary>
        public const uint MultiContextAScanEnvelope = 20u;

        /// <summary>
        /// The A-scan of the group shown, with its maximum envelope.
        /// </summary>
        public const uint SingleContextMaxAScanChoose = 60u;

        /// <summary>
        /// Same as <see cref="GateWindowPosition"/>.
        /// </summary>
        public const uint TRANSMISSIONREFLEXION_TRACKING = GateWindowPosition;

        /// <summary>
        /// Same as <see cref="MultiContextAScanEnvelope"/>.
        /// </summary>
        public const uint TRIE_MCSURFACE = MultiContextAScanEnvelope;

        /// <summary>
        /// Same as <see cref="SingleContextMaxAScanChoose"/>.
        /// </summary>
        public const uint RF_COLLECTION = SingleContextMaxAScanChoose;
    }
}
