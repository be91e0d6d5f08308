using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// An encoder of the instrument.
    /// </summary>
    public interface IEncoder
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        EncoderIdentifier Identifier { get; }

        /// <summary>
        /// Gets the kind of encoder.
        /// </summary>
        IChoiceProperty<EncoderType> Type { get; }

        /// <summary>
        /// Gets the resolution.
        /// </summary>
        INumericProperty<double> Resolution { get; }

        /// <summary>
        /// Gets the resolution per step.
        /// </summary>
        INumericProperty<double> ResolutionPerStep { get; }

        /// <summary>
        /// Gets the tolerance.
        /// </summary>
        INumericProperty<double> Tolerance { get; }

        /// <summary>
        /// Gets the counting direction.
        /// </summary>
        IChoiceProperty<Polarity> Polarity { get; }

        /// <summary>
        /// Gets how the signals are decoded.
        /// </summary>
        IChoiceProperty<DirectionMode> Direction { get; }

        /// <summary>
        /// Gets whether a count presets the other encoder.
        /// </summary>
        IValueProperty<bool> DoesPresetOnOtherEncoder { get; }
    }
}
