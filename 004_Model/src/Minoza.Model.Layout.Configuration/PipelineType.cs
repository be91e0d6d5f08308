namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// The pipelines a calibration configures, by their pipeline frequency (see <see cref="PipelineId"/>).
    /// </summary>
    internal enum PipelineType : uint
    {
        /// <summary>
        /// The C-scan data and the A-scan of the group (<see cref="PipelineId.GateWindowPosition"/>).
        /// </summary>
        Phased = PipelineId.GateWindowPosition,

        /// <summary>
        /// The multi-context envelopes of the group (<see cref="PipelineId.MultiContextAScanEnvelope"/>).
        /// </summary>
        PerformanceCheck = PipelineId.MultiContextAScanEnvelope,

        /// <summary>
        /// The A-scan of the group shown (<see cref="PipelineId.SingleContextMaxAScanChoose"/>).
        /// </summary>
        PostAcquisition = PipelineId.SingleContextMaxAScanChoose
    }
}
