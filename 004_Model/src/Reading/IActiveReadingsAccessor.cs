/*
 * Exposes a choice among observable reading lists. Current readings are given as an observable
 * list of lists of internal readings.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Reading
{
    internal interface IActiveReadingsAccessor
    {
        IChoiceProperty<IObservableReadOnlyList<IReading>> Selection { get; }

        IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> CurrentReadings { get; }
    }
}
