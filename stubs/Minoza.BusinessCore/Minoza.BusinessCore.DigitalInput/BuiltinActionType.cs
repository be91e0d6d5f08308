// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.DigitalInput
{
    /// <summary>
    /// The actions the engine itself performs when a digital input triggers.
    /// </summary>
    public enum BuiltinActionType
    {
        /// <summary>
        /// Freezes the acquisition.
        /// </summary>
        TriggerFreeze,

        /// <summary>
        /// Freezes the gate value outputs.
        /// </summary>
        FreezeGateValueOutputs,

        /// <summary>
        /// Releases the gate value outputs.
        /// </summary>
        UnfreezeGateValueOutputs
    }
}
