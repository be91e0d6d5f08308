// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// What a restart of the acquisition does with the acquired data.
    /// </summary>
    public enum RestartMode
    {
        /// <summary>The acquired data is cleared.</summary>
        Reset,

        /// <summary>The acquisition continues on the acquired data.</summary>
        Resume
    }
}
