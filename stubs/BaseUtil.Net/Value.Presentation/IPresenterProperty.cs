// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Value.Presentation
{
    /// <summary>
    /// A presented property that carries diagnostics about what it is.
    /// </summary>
    public interface IPresenterProperty : IReadOnlyPresenterProperty
    {
        /// <summary>
        /// What the property is, for diagnostics.
        /// </summary>
        DebugInformation DebugInformation { get; set; }
    }
}
