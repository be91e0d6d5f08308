using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Reads the A-scan window of the current context.
    /// </summary>
    public interface IAscanWindowReader
    {
        /// <summary>
        /// Gets the range.
        /// </summary>
        INumericProperty<double> Range { get; }

        /// <summary>
        /// Gets the start.
        /// </summary>
        INumericProperty<double> Start { get; }
    }
}
