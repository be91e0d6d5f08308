using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Reading;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// A value recorded by an indication: a position or a reading.
    /// </summary>
    public interface IIndicationEntry : INumericProperty<double>
    {
        /// <summary>
        /// Gets what the value is.
        /// </summary>
        EntryType Type { get; }

        /// <summary>
        /// Gets the status of the value.
        /// </summary>
        ReadingStatus Status { get; }

        /// <summary>
        /// Gets whether the value is a key information (a position).
        /// </summary>
        bool IsKeyInformation { get; }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        IValueProperty<string> Caption { get; }
    }
}
