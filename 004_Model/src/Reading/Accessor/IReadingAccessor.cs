/*
 * Gives the current reading value on demand and raises an event when its reading source changes.
 */
using System;

namespace Minoza.Model.Reading.Accessor
{
    internal interface IReadingAccessor
    {
        event EventHandler<EventArgs> ReadingSourceChanged;

        ReadingValue GetReadingValue();
    }
}
