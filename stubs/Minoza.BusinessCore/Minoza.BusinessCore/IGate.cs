// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using GateSignalPolarity = Minoza.Model.UltrasoundTechnology.Gate.GateSignalPolarity;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// A gate of a group.
    /// </summary>
    public interface IGate
    {
        /// <summary>Gets the gate identifier.</summary>
        uint ID { get; }

        /// <summary>Gets the size of an amplitude of the gate, in bytes.</summary>
        uint AmplitudeDataSize { get; }

        /// <summary>Gets whether the gate is enabled.</summary>
        IObservableValue<bool> IsEnabled { get; }

        /// <summary>Gets the start of the gate.</summary>
        IBoundedValue<double> Start { get; }

        /// <summary>Gets the width of the gate.</summary>
        IBoundedValue<double> Width { get; }

        /// <summary>Gets the threshold of the gate.</summary>
        IBoundedValue<double> Threshold { get; }

        /// <summary>Gets how the gate is positioned.</summary>
        IChoiceValue<GateConfigurationType> ConfigurationType { get; }

        /// <summary>Gets what the gate detects.</summary>
        IChoiceValue<GateEventType> EventType { get; }

        /// <summary>Gets which peak the gate keeps.</summary>
        IChoiceValue<GatePeakType> PeakType { get; }

        /// <summary>Gets the polarity of the signal the gate looks at.</summary>
        IChoiceValue<GateSignalPolarity> SignalPolarity { get; }

        /// <summary>Gets what the gate is synchronized on.</summary>
        IChoiceValue<SynchronizationSource> SynchronizationSource { get; }

        /// <summary>Gets the C-scan window of the gate.</summary>
        ICScanWindow CscanWindow { get; }
    }
}
