// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// The signal change of a digital input that triggers a command.
    /// </summary>
    public enum TriggerEventType
    {
        /// <summary>
        /// The input going high.
        /// </summary>
        RisingEdge
    }
}
