using System;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// The indications recorded.
    /// </summary>
    public interface IIndicationTable
    {
        /// <summary>
        /// Occurs when a new indication needs a picture of the screen.
        /// </summary>
        event EventHandler<ScreenShotEventArgs> ScreenShotRequested;

        /// <summary>
        /// Gets the indications.
        /// </summary>
        IObservableReadOnlyDictionary<IndicationIdentifier, IIndication> Indications { get; }

        /// <summary>
        /// Gets the selected indication.
        /// </summary>
        IChoiceProperty<IIndication> IndicationSelector { get; }

        /// <summary>
        /// Gets whether an indication can be added.
        /// </summary>
        IValueProperty<bool> CanAddIndication { get; }

        /// <summary>
        /// Records a new indication on the current group.
        /// </summary>
        /// <returns>The indication.</returns>
        IIndication Add();

        /// <summary>
        /// Removes an indication.
        /// </summary>
        /// <param name="identifier">The identifier of the indication.</param>
        /// <returns>True when it was removed.</returns>
        bool Remove(IndicationIdentifier identifier);

        /// <summary>
        /// Sets how many indication identifiers the table can give (no more indications can be added past them).
        /// </summary>
        /// <param name="maximumCapacity">The number of identifiers.</param>
        void SetMaximumIdSupported(uint maximumCapacity);
    }
}
