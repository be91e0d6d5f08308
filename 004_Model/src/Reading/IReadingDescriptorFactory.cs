/*
 * Builds a reading descriptor for one reading type.
 */
namespace Minoza.Model.Reading
{
    internal interface IReadingDescriptorFactory
    {
        ReadingDescriptor Create(ReadingType readingType);
    }
}
