using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The amplitude settings of a group: gain, rectification, reference amplitude.
    /// </summary>
    public interface IAmplitudeSettings
    {
        /// <summary>
        /// Gets the adjustment gain.
        /// </summary>
        INumericProperty<double> AdjustmentGain { get; }

        /// <summary>
        /// Gets the is reference gain activated.
        /// </summary>
        IValueProperty<bool> IsReferenceGainActivated { get; }

        /// <summary>
        /// Gets the rectification type.
        /// </summary>
        IChoiceProperty<RectificationType> RectificationType { get; }

        /// <summary>
        /// Gets the reference amplitude.
        /// </summary>
        INumericProperty<double> ReferenceAmplitude { get; }

        /// <summary>
        /// Gets the total gain.
        /// </summary>
        INumericProperty<double> TotalGain { get; }

        /// <summary>
        /// Gets the reference gain.
        /// </summary>
        INumericProperty<double> ReferenceGain { get; }

        /// <summary>
        /// Gets the soft gain.
        /// </summary>
        INumericProperty<double> SoftGain { get; }
    }
}
