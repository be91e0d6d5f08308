// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Asks the pipeline for a C-scan buffer of all the contexts of groups (one or more data sources).
    /// </summary>
    public class MultiContextCScanDataConfiguration
    {
        private readonly Dictionary<int, CScanDataConfiguration> _dataSources = new Dictionary<int, CScanDataConfiguration>();

        /// <summary>Gets the context groups read.</summary>
        public List<uint> SourceContextGroupsIds { get; } = new List<uint>();

        /// <summary>Gets or sets the number of scan positions the buffer keeps.</summary>
        public int BufferSize { get; set; }

        /// <summary>Gets or sets the identifier that tags the produced data.</summary>
        public uint GroupDataID { get; set; }

        /// <summary>Gets or sets whether the data goes directly to the GPU destination.</summary>
        public bool UseDirectToGpu { get; set; }

        /// <summary>
        /// Gets or sets the GPU destination of the data, if any (an IGpuDestination of the display); the stand-in has no GPU and
        /// only keeps it.
        /// </summary>
        public Minoza.DataComponent.IGpuDestination Gpu { get; set; }

        /// <summary>Gets the data sources, by index.</summary>
        public IReadOnlyDictionary<int, CScanDataConfiguration> DataSources => _dataSources;

        /// <summary>
        /// Makes a data source the peak amplitude in a gate.
        /// </summary>
        /// <param name="dataSourceIndex">The index of the data source.</param>
        /// <param name="gateId">The gate.</param>
        public void SetCScanAmplitudeConfiguration(int dataSourceIndex, ushort gateId)
        {
            _dataSources[dataSourceIndex] = new CScanDataConfiguration { Kind = CScanDataKind.GateAmplitude, GateId = gateId };
        }

        /// <summary>
        /// Makes a data source the position of a gate event.
        /// </summary>
        /// <param name="dataSourceIndex">The index of the data source.</param>
        /// <param name="gateId">The gate.</param>
        /// <param name="eventType">The gate event.</param>
        /// <param name="correctionType">The correction applied to the position.</param>
        /// <param name="minimumThicknessInMillimeters">The smallest valid position.</param>
        /// <param name="maximumThicknessInMillimeters">The largest valid position.</param>
        public void SetCScanTimeConfiguration(int dataSourceIndex, ushort gateId, GateEventType eventType, UltrasoundPositionCorrectionType correctionType,
            double minimumThicknessInMillimeters, double maximumThicknessInMillimeters)
        {
            _dataSources[dataSourceIndex] = new CScanDataConfiguration
            {
                Kind = CScanDataKind.GatePosition,
                GateId = gateId,
                GateEventType = eventType,
                CorrectionType = correctionType
            };
        }

        /// <summary>
        /// Makes a data source the distance between the events of two gates.
        /// </summary>
        /// <param name="dataSourceIndex">The index of the data source.</param>
        /// <param name="beginGateId">The gate the span begins at.</param>
        /// <param name="beginEventType">The event the span begins at.</param>
        /// <param name="endGateId">The gate the span ends at.</param>
        /// <param name="endEventType">The event the span ends at.</param>
        /// <param name="correctionType">The correction applied to the positions.</param>
        /// <param name="minimumThicknessInMillimeters">The smallest valid thickness.</param>
        /// <param name="maximumThicknessInMillimeters">The largest valid thickness.</param>
        public void SetCScanSpanConfiguration(int dataSourceIndex, ushort beginGateId, GateEventType beginEventType, ushort endGateId,
            GateEventType endEventType, UltrasoundPositionCorrectionType correctionType, double minimumThicknessInMillimeters,
            double maximumThicknessInMillimeters)
        {
            _dataSources[dataSourceIndex] = new CScanDataConfiguration
            {
                Kind = CScanDataKind.Thickness,
                FirstGateId = beginGateId,
                FirstGateEventType = beginEventType,
                GateId = endGateId,
                GateEventType = endEventType,
                CorrectionType = correctionType
            };
        }
    }
}
