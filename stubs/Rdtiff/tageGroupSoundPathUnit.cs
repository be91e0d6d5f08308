// Stand-in for the legacy RDTIFF file library (device side), which can't be had: an enumeration of its native header,
// with only the values 003 names. Their numbers in the native header are unknown: here they follow one another from 0.
namespace Rdtiff
{
    /// <summary>
    /// The unit of the legacy sound paths.
    /// </summary>
    public enum tageGroupSoundPathUnit
    {
        SOUND_PATH_UNIT_MM,
        SOUND_PATH_UNIT_INCH
    }
}
