// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Mechanical;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The data the pipeline produces for one cycle and one data configuration.
    /// </summary>
    public interface IBusinessCycleData
    {
        /// <summary>Gets the A-scans of the single context configurations.</summary>
        IReadOnlyList<AScanSamples> AScanSamples { get; }

        /// <summary>Gets the gate windows.</summary>
        IGateSynchronization GateSynchronization { get; }

        /// <summary>Gets the C-scan data of the single context configurations.</summary>
        IReadOnlyList<ICScanDataCollectionByContext> CScans { get; }

        /// <summary>Gets the A-scan formations.</summary>
        IReadOnlyList<IAScanFormation> AScanFormations { get; }

        /// <summary>Gets the envelopes over contexts.</summary>
        IReadOnlyList<IMultiContextCScanEnvelopeData> MultiContextCScanDataEnvelopes { get; }

        /// <summary>Gets the total focusing method end views.</summary>
        IReadOnlyList<IVolumetricPolylineDataCollection> TotalFocusingMethodEndScans { get; }

        /// <summary>Gets the encoder readings.</summary>
        IReadOnlyDictionary<EncoderIdentifier, IEncoderData> EncoderReadings { get; }
    }
}
