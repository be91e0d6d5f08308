using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The contexts (beams) of a formation and their selector.
    /// </summary>
    public interface IContextCollection : IObservableReadOnlyList<IContext>
    {
        /// <summary>
        /// Gets the context selector.
        /// </summary>
        IContextSelector ContextSelector { get; }
    }
}
