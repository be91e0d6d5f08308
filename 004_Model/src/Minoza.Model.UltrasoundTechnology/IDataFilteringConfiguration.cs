using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The digital filtering of the data of a group.
    /// </summary>
    public interface IDataFilteringConfiguration
    {
        /// <summary>
        /// Gets the averaging factors.
        /// </summary>
        IChoiceProperty<uint> AveragingFactors { get; }

        /// <summary>
        /// Gets the band-pass filters.
        /// </summary>
        IChoiceValue<Filter.FilterInfo> Filters { get; }

        /// <summary>
        /// Gets whether the video filter is enabled.
        /// </summary>
        IValueProperty<bool> IsVideoFilterEnabled { get; }

        /// <summary>
        /// Gets the pulser frequency.
        /// </summary>
        INumericProperty<double> PulserFrequency { get; }

        /// <summary>
        /// Gets the pulse width.
        /// </summary>
        INumericProperty<double> PulseWidth { get; }

        /// <summary>
        /// Gets the rejection level.
        /// </summary>
        INumericProperty<double> RejectionLevel { get; }
    }
}
