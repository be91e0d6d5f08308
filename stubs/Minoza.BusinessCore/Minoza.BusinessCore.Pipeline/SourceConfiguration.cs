// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// The context group and context a single context configuration reads.
    /// </summary>
    public class SourceConfiguration
    {
        /// <summary>Gets or sets the index of the context group.</summary>
        public uint ContextGroupIndex { get; set; }

        /// <summary>Gets which context of the group is read.</summary>
        public SourceContextConfiguration Context { get; } = new SourceContextConfiguration();
    }
}
