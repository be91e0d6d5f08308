using System;
using Minoza.Model.UltrasoundTechnology.SingleElement;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// The phased array technology, with what the model needs inside.
    /// </summary>
    internal interface IInternalPhasedArrayTechnology : IPhasedArrayTechnology
    {
        /// <summary>
        /// Occurs when adapter changed.
        /// </summary>
        event Action AdapterChanged;

        /// <summary>
        /// Gets the business technology.
        /// </summary>
        Minoza.BusinessCore.PhasedArray.IPhasedArrayTechnology BusinessTechnology { get; }

        /// <summary>
        /// Gets the internal multi element connector.
        /// </summary>
        IInternalMultiElementConnector InternalMultiElementConnector { get; }

        /// <summary>
        /// Gets the internal single element connector.
        /// </summary>
        IInternalSingleElementConnector InternalSingleElementConnector { get; }

        /// <summary>
        /// Updates what depends on the number of groups, after it changed.
        /// </summary>
        void OnGroupQuantityChanged();

        /// <summary>
        /// Sets dual linear corrosion availability for current group.
        /// </summary>
        void SetDualLinearCorrosionAvailabilityForCurrentGroup(bool isAvailable);
    }
}
