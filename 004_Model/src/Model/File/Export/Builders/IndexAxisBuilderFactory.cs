/*
 * Picks the index axis builder that matches a group's formation type. Sectorial and compound
 * groups get angle axes, linear groups get a count of their contexts, and every other type gets
 * the patch's index axis.
 */
namespace Minoza.Model.File.Export
{
    using Minoza.Model.UltrasoundTechnology;

    /// <summary>
    /// This class creates the index axis builder for a formation type
    /// </summary>
    internal class IndexAxisBuilderFactory : IIndexAxisBuilderFactory
    {
        /// <inheritdoc />
        public IIndexAxisBuilder CreateBuilder(FormationType formationType)
        {
            switch (formationType)
            {
                case FormationType.Sectorial:
                    return new SectorialIndexAxisBuilder();
                case FormationType.Compound:
                    return new CompoundIndexAxisBuilder();
                case FormationType.Linear:
                    return new LinearIndexAxisBuilder();
                // Any formation type not listed above uses the patch's index start, end and
                // resolution, in the unit of the index start.
                default:
                    return new DefaultIndexAxisBuilder();
            }
        }
    }
}
