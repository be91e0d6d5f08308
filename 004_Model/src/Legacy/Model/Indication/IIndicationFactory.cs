using System;

namespace Minoza.Model.Indication
{
    /// <summary>
    /// Interface for Indication Factory.
    /// </summary>
    internal interface IIndicationFactory
    {
        /// <summary>
        /// Occurs when [screen shot event].
        /// </summary>
        event EventHandler<ScreenShotEventArgs> ScreenShotEvent;

        /// <summary>
        /// Creates the specified indication identifier.
        /// </summary>
        /// <param name="id">The indication identifier.</param>
        /// <returns></returns>
        Indication Create(IndicationIdentifier id);

        /// <summary>
        /// Creates the specified indication identifier.
        /// </summary>
        /// <param name="id">The indication identifier.</param>
        /// <param name="groupIdentifier">The group identifier.</param>
        /// <returns></returns>
        Indication Create(IndicationIdentifier id, uint groupIdentifier);
    }
}
