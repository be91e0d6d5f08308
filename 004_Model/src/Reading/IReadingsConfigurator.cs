/*
 * Disposable reading selection for a group. It holds a test-execution flag and exposes active
 * readings as an observable list of lists, with calls to configure current readings and to change
 * the group.
 */
using System;
using BaseUtil.Net.Collections;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Reading
{
    internal interface IReadingsConfigurator : IReadingSelection, IDisposable
    {
        bool IsExecutingTests { get; set; }

        IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> ActiveReadings { get; }

        void ConfigureCurrentReadings();

        void SetGroup(IInternalGroup group);
    }
}
