namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// The pipeline frequency of the C-scan data a group publishes.
    /// </summary>
    internal static class PublishedCScanId
    {
        /// <summary>
        /// The C-scan data of the group and its gate windows (<see cref="PipelineId.GateWindowPosition"/>).
        /// </summary>
        public const uint Times1000 = PipelineId.GateWindowPosition;
    }
}
