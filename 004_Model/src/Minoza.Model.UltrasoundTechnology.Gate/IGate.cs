using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// A gate of a group.
    /// </summary>
    public interface IGate
    {
        /// <summary>
        /// Gets the amplitude data size.
        /// </summary>
        uint AmplitudeDataSize { get; }

        /// <summary>
        /// Gets the configuration type.
        /// </summary>
        IChoiceProperty<GateConfigurationType> ConfigurationType { get; }

        /// <summary>
        /// Gets the event type.
        /// </summary>
        IChoiceProperty<GateEventType> EventType { get; }

        /// <summary>
        /// Gets the id.
        /// </summary>
        uint ID { get; }

        /// <summary>
        /// Gets the is editing.
        /// </summary>
        IValueProperty<bool> IsEditing { get; }

        /// <summary>
        /// Gets the is enabled.
        /// </summary>
        IValueProperty<bool> IsEnabled { get; }

        /// <summary>
        /// Gets the peak type.
        /// </summary>
        IChoiceProperty<GatePeakType> PeakType { get; }

        /// <summary>
        /// Gets the start.
        /// </summary>
        INumericProperty<double> Start { get; }

        /// <summary>
        /// Gets the synchronization type.
        /// </summary>
        IChoiceProperty<GateSynchronizationType> SynchronizationType { get; }

        /// <summary>
        /// Gets the threshold.
        /// </summary>
        INumericProperty<double> Threshold { get; }

        /// <summary>
        /// Gets the width.
        /// </summary>
        INumericProperty<double> Width { get; }

        /// <summary>
        /// Gets the signal polarity.
        /// </summary>
        IChoiceProperty<GateSignalPolarity> SignalPolarity { get; }
    }
}
