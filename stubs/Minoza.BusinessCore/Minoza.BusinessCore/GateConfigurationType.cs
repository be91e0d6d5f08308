// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How a gate is positioned.
    /// </summary>
    public enum GateConfigurationType
    {
        /// <summary>Along the sound path.</summary>
        SoundPath,

        /// <summary>In true depth.</summary>
        TrueDepth
    }
}
