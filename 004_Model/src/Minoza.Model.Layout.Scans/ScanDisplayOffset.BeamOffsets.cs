namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// What the scan display offset does when the scan offsets of the beams change.
    /// </summary>
    internal partial class ScanDisplayOffset
    {
        /// <summary>
        /// The beams moved along the scan axis: the ratios are computed again and the listeners told, so that the
        /// view places the beam cells anew.
        /// </summary>
        private void OnBeamOffsetsChanged()
        {
            UpdateHorizontalRatios();
            RatiosChanged?.Invoke();
        }
    }
}
