// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// The index position a B-scan reads.
    /// </summary>
    public class IndexPositionConfiguration
    {
        /// <summary>Gets or sets the index position, in index cells.</summary>
        public long IndexPosition { get; set; }
    }
}
