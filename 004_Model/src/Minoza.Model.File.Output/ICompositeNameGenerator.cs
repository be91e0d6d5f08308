using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.File.Output
{
    /// <summary>
    /// Composes the names of the files saved: a prefix the user sets, followed by a date and a number.
    /// </summary>
    public interface ICompositeNameGenerator
    {
        /// <summary>
        /// Gets the prefix of the names.
        /// </summary>
        IValueProperty<string> Prefix { get; }
    }
}
