// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using GateSignalPolarity = Minoza.Model.UltrasoundTechnology.Gate.GateSignalPolarity;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A gate of a group: position in depth (metres), threshold (percent of full screen height), detection settings.
    /// </summary>
    internal sealed class Gate : IGate
    {
        /// <summary>
        /// Creates a gate, synchronized on the main bang or on one of the gates before it.
        /// </summary>
        internal Gate(uint id, double start, double width, double threshold)
        {
            ID = id;
            IsEnabled = ValueFactory.Observable(id == 1);
            Start = ValueFactory.Bounded(start, 0.0, 10.0, 1e-6, UnitType.Meter);
            Width = ValueFactory.Bounded(width, 1e-6, 10.0, 1e-6, UnitType.Meter);
            Threshold = ValueFactory.Bounded(threshold, 0.0, 100.0, 1.0, UnitType.Percent);
            ConfigurationType = ValueFactory.Choice(GateConfigurationType.SoundPath, (GateConfigurationType[])Enum.GetValues(typeof(GateConfigurationType)));
            EventType = ValueFactory.Choice(GateEventType.Peak, new[] { GateEventType.Crossing, GateEventType.Peak });
            PeakType = ValueFactory.Choice(GatePeakType.StrongestPeak, (GatePeakType[])Enum.GetValues(typeof(GatePeakType)));
            SignalPolarity = ValueFactory.Choice(GateSignalPolarity.PositiveEdge, (GateSignalPolarity[])Enum.GetValues(typeof(GateSignalPolarity)));
            var sources = new List<SynchronizationSource> { BusinessCore.SynchronizationSource.CreateMainBang() };
            for (uint gateId = 0; gateId < id; gateId++)
            {
                sources.Add(BusinessCore.SynchronizationSource.CreateGate(gateId, GateEventType.Crossing));
                sources.Add(BusinessCore.SynchronizationSource.CreateGate(gateId, GateEventType.Peak));
            }

            SynchronizationSource = ValueFactory.Choice(sources[0], sources);
            CscanWindow = new CScanWindow(Start, Width);
        }

        /// <inheritdoc />
        public uint ID { get; }

        /// <inheritdoc />
        public uint AmplitudeDataSize => sizeof(short);

        /// <inheritdoc />
        public IObservableValue<bool> IsEnabled { get; }

        /// <inheritdoc />
        public IBoundedValue<double> Start { get; }

        /// <inheritdoc />
        public IBoundedValue<double> Width { get; }

        /// <inheritdoc />
        public IBoundedValue<double> Threshold { get; }

        /// <inheritdoc />
        public IChoiceValue<GateConfigurationType> ConfigurationType { get; }

        /// <inheritdoc />
        public IChoiceValue<GateEventType> EventType { get; }

        /// <inheritdoc />
        public IChoiceValue<GatePeakType> PeakType { get; }

        /// <inheritdoc />
        public IChoiceValue<GateSignalPolarity> SignalPolarity { get; }

        /// <inheritdoc />
        public IChoiceValue<SynchronizationSource> SynchronizationSource { get; }

        /// <inheritdoc />
        public ICScanWindow CscanWindow { get; }
    }
}
