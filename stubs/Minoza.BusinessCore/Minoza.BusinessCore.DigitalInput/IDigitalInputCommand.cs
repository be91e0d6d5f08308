// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// A command a digital input runs when it triggers.
    /// </summary>
    public interface IDigitalInputCommand
    {
        /// <summary>
        /// Runs the command.
        /// </summary>
        void Execute();
    }
}
