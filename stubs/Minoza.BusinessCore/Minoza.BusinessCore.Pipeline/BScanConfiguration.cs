// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for the A-scans of one context along the scan axis (a B-scan buffer).
    /// </summary>
    public class BScanConfiguration
    {
        /// <summary>Gets or sets the context group read.</summary>
        public uint ContextGroupId { get; set; }

        /// <summary>Gets or sets the correction applied to the A-scan positions.</summary>
        public UltrasoundPositionCorrectionLevel PositionCorrectionLevel { get; set; }

        /// <summary>Gets the context read.</summary>
        public ContextConfiguration Context { get; } = new ContextConfiguration();

        /// <summary>Gets the index position read.</summary>
        public IndexPositionConfiguration IndexPosition { get; } = new IndexPositionConfiguration();

        /// <summary>
        /// Gets or sets the GPU destination of the data, if any (an IGpuDestination of the display); the stand-in has no GPU and
        /// only keeps it.
        /// </summary>
        public Minoza.DataComponent.IGpuDestination Gpu { get; set; }
    }
}
