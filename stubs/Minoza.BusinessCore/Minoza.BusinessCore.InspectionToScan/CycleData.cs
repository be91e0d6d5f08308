// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Data;
using Minoza.BusinessCore.Mechanical;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The data the pipeline produces for one cycle and one data configuration.
    /// </summary>
    public sealed class CycleData : IBusinessCycleData, IUltrasoundData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CycleData"/> class.
        /// </summary>
        /// <param name="configurationNumber">The number of the acquisition configuration.</param>
        /// <param name="cycleId">The identifier of the cycle.</param>
        /// <param name="publishedTimeStamps">When the cycle passed the stages of the acquisition.</param>
        public CycleData(ulong configurationNumber, ulong cycleId, TimeStamps publishedTimeStamps)
        {
            ConfigurationNumber = configurationNumber;
            CycleID = cycleId;
            PublishedTimeStamps = publishedTimeStamps;
            GateSynchronization = new GateSynchronizationData(new IGateWindow[0], 0.0, 1.0);
        }

        /// <inheritdoc />
        public ulong ConfigurationNumber { get; }

        /// <inheritdoc />
        public ulong CycleID { get; }

        /// <inheritdoc />
        public TimeStamps PublishedTimeStamps { get; }

        /// <summary>Gets the A-scans of the single context configurations.</summary>
        public List<AScanSamples> AScanSampleList { get; } = new List<AScanSamples>();

        /// <summary>Gets the C-scan data of the single context configurations.</summary>
        public List<ICScanDataCollectionByContext> CScanList { get; } = new List<ICScanDataCollectionByContext>();

        /// <summary>Gets the A-scan formations.</summary>
        public List<IAScanFormation> AScanFormationList { get; } = new List<IAScanFormation>();

        /// <summary>Gets the envelopes over contexts.</summary>
        public List<IMultiContextCScanEnvelopeData> EnvelopeList { get; } = new List<IMultiContextCScanEnvelopeData>();

        /// <summary>Gets the total focusing method end views.</summary>
        public List<IVolumetricPolylineDataCollection> TotalFocusingMethodEndScanList { get; } = new List<IVolumetricPolylineDataCollection>();

        /// <summary>Gets the encoder readings.</summary>
        public Dictionary<EncoderIdentifier, IEncoderData> EncoderReadingDictionary { get; } = new Dictionary<EncoderIdentifier, IEncoderData>();

        /// <inheritdoc />
        public IReadOnlyList<AScanSamples> AScanSamples => AScanSampleList;

        /// <inheritdoc />
        public IGateSynchronization GateSynchronization { get; set; }

        /// <inheritdoc />
        public IReadOnlyList<ICScanDataCollectionByContext> CScans => CScanList;

        /// <inheritdoc />
        public IReadOnlyList<IAScanFormation> AScanFormations => AScanFormationList;

        /// <inheritdoc />
        public IReadOnlyList<IMultiContextCScanEnvelopeData> MultiContextCScanDataEnvelopes => EnvelopeList;

        /// <inheritdoc />
        public IReadOnlyList<IVolumetricPolylineDataCollection> TotalFocusingMethodEndScans => TotalFocusingMethodEndScanList;

        /// <inheritdoc />
        public IReadOnlyDictionary<EncoderIdentifier, IEncoderData> EncoderReadings => EncoderReadingDictionary;
    }
}
