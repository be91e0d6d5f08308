using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// A gate of a group, with what the model needs inside.
    /// </summary>
    public interface IInternalGate : IGate
    {
        /// <summary>
        /// Gets the a scan synchronization read only.
        /// </summary>
        IValueProperty<bool> AScanSynchronizationReadOnly { get; }

        /// <summary>
        /// Occurs when configure readings.
        /// </summary>
        event Action ConfigureReadings;

        /// <summary>
        /// Gets the event type.
        /// </summary>
        IChoiceProperty<GateEventType> EventType { get; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// Gets the is enabled.
        /// </summary>
        IValueProperty<bool> IsEnabled { get; }

        /// <summary>
        /// Occurs when is enabled changed.
        /// </summary>
        event Action IsEnabledChanged;

        /// <summary>
        /// Raises update gate cycle handler.
        /// </summary>
        void RaiseUpdateGateCycleHandler();

        /// <summary>
        /// Sets configuration type read only.
        /// </summary>
        void SetConfigurationTypeReadOnly(bool isReadOnly);

        /// <summary>
        /// Sets synchronization type read only.
        /// </summary>
        void SetSynchronizationTypeReadOnly(bool isReadOnly);

        /// <summary>
        /// Gets the synchronization type.
        /// </summary>
        IChoiceProperty<GateSynchronizationType> SynchronizationType { get; }

        /// <summary>
        /// Occurs when synchronization type changed.
        /// </summary>
        event EventHandler SynchronizationTypeChanged;

        /// <summary>
        /// Gets the threshold.
        /// </summary>
        INumericProperty<double> Threshold { get; }

        /// <summary>
        /// Updates available synchronization source.
        /// </summary>
        void UpdateAvailableSynchronizationSource();

        /// <summary>
        /// Occurs when update gate cycle handler.
        /// </summary>
        event Action<IGate> UpdateGateCycleHandler;

        /// <summary>
        /// Sets what the A-scan is synchronized on.
        /// </summary>
        void SetAscanSynchronizationType(AScanSynchronizationType ascanSynchronizationType);
    }
}
