// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// Gains in decibels between amplitudes.
    /// </summary>
    public static class Decibel
    {
        /// <summary>
        /// The gain, in decibels, that brings <paramref name="referenceAmplitude"/> to <paramref name="amplitude"/>:
        /// 20 log10(amplitude / reference), positive when the amplitude is above the reference.
        /// </summary>
        public static double CalculateGain(double amplitude, double referenceAmplitude)
        {
            return 20.0 * System.Math.Log10(amplitude / referenceAmplitude);
        }
    }
}
