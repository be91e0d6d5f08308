// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How the pulse width is set.
    /// </summary>
    public enum PulseWidthType
    {
        /// <summary>Computed from the probe frequency.</summary>
        Automatic,

        /// <summary>Set by the user.</summary>
        Manual
    }
}
