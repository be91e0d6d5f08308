/*
 * Creates a reading accessor for one reading type, returning the concrete ReadingAccessor class.
 */
namespace Minoza.Model.Reading.Accessor
{
    internal interface IReadingAccessorFactory
    {
        ReadingAccessor CreateReadingAccessor(ReadingType readingType);
    }
}
