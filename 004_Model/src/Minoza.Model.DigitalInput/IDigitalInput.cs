using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.DigitalInput
{
    /// <summary>
    /// A digital input of the instrument and the command it triggers.
    /// </summary>
    public interface IDigitalInput
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        DigitalInputIdentifier ID { get; }

        /// <summary>
        /// Gets the command the input triggers.
        /// </summary>
        IChoiceProperty<DigitalInputCommand> InputCommand { get; }

        /// <summary>
        /// Gets whether the input is enabled.
        /// </summary>
        IValueProperty<bool> IsEnabled { get; }
    }
}
