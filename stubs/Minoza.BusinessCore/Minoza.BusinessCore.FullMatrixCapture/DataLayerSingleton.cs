// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The wave type sets the total focusing method computes.
    /// </summary>
    public static class DataLayerSingleton
    {
        /// <summary>
        /// The wave type sets of a pulse-echo inspection.
        /// </summary>
        public static WaveTypeSets[] GetSupportedPulseEchoWaveTypes()
        {
            return new[] { WaveTypeSets.Ll, WaveTypeSets.Tt, WaveTypeSets.LlL, WaveTypeSets.TtT, WaveTypeSets.TlT, WaveTypeSets.LtT, WaveTypeSets.TlL, WaveTypeSets.TtL, WaveTypeSets.TtTt };
        }

        /// <summary>
        /// The wave type sets of a tandem inspection.
        /// </summary>
        public static WaveTypeSets[] GetSupportedTandemWaveTypes()
        {
            return new[] { WaveTypeSets.Ll, WaveTypeSets.Tt, WaveTypeSets.TtT, WaveTypeSets.TtTt, WaveTypeSets.TtTtt };
        }
    }
}
