// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The legacy encoder types.
    /// </summary>
    public enum tagEEncoderType
    {
        eEncoderNone,
        eEncoderX4,
        eEncoderEX2,
        eEncoderEX4,
        eEncoderEX2MOTION,
        eEncoderEX4MOTION,
        eEncoderControlledByIOB,
        eEncoderX2,
        eEncoderTimeBased,
        eEncoderFrequencyBased,
        eEncoderIOB
    }
}
