using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Playback;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// A reading shown to the user: its value (as a presented numeric property), its caption, status and color.
    /// </summary>
    public interface IReading : ISkinnyNumericProperty<double>
    {
        /// <summary>
        /// Gets the reading.
        /// </summary>
        ReadingType Type { get; }

        /// <summary>
        /// Gets the caption.
        /// </summary>
        IValueProperty<string> Caption { get; }

        /// <summary>
        /// Gets the status of the value.
        /// </summary>
        IValueProperty<ReadingStatus> Status { get; }

        /// <summary>
        /// Gets the background color.
        /// </summary>
        IValueProperty<Color> BackgroundColor { get; }

        /// <summary>
        /// Gets a value indicating whether the reading is available for the group.
        /// </summary>
        bool IsReadingAvailable { get; }

        /// <summary>
        /// Gets the playback the reading needs.
        /// </summary>
        PlaybackType PlaybackType { get; }
    }
}
