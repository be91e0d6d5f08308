// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// A digital input of the instrument and the command it runs.
    /// </summary>
    public interface IDigitalInputConfig
    {
        /// <summary>
        /// The number of the input (1 for the first).
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// The command the input runs, or null when it runs none.
        /// </summary>
        IObservableValue<IDigitalInputCommand> Command { get; }
    }
}
