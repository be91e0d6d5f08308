// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How the sum gain of a context is set.
    /// </summary>
    public enum SumGainMode
    {
        /// <summary>Computed by the engine.</summary>
        Automatic,

        /// <summary>Set by the user.</summary>
        Fixed
    }
}
