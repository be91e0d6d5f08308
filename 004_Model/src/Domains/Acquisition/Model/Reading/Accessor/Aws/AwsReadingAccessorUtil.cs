/*
 * Forces a reading's status to "not relevant" whenever reference gain is off, and otherwise keeps
 * the given status.
 */
namespace Minoza.Model.Reading.Accessor.Aws
{
    internal static class AwsReadingAccessorUtil
    {
        public static ReadingStatus GetStatus(ReadingStatus status, bool isReferenceGainActivated)
        {
            return isReferenceGainActivated ? status : ReadingStatus.ValueIsNotRelevant;
        }
    }
}
