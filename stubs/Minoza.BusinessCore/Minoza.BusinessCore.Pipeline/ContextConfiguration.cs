// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// The context a B-scan reads.
    /// </summary>
    public class ContextConfiguration
    {
        /// <summary>Gets or sets the context.</summary>
        public ushort ContextId { get; set; }
    }
}
