// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Pipeline;

namespace Minoza.BusinessCore.Pipeline.DataConfiguration
{
    /// <summary>
    /// What the pipeline produces at one cycle frequency, and who receives it.
    /// </summary>
    public class DataConfiguration
    {
        /// <summary>Gets or sets the frequency at which the data is published, in hertz.</summary>
        public uint CycleFrequencyInHertz { get; set; }

        /// <summary>Gets the A-scan formations.</summary>
        public List<AScanFormationConfiguration> AScanFormations { get; } = new List<AScanFormationConfiguration>();

        /// <summary>Gets the multi context C-scan buffers.</summary>
        public List<MultiContextCScanDataConfiguration> MultiContextCScanDatas { get; } = new List<MultiContextCScanDataConfiguration>();

        /// <summary>Gets the envelopes over contexts.</summary>
        public List<MultiContextCScanEnvelopeConfiguration> MultiContextEnvelopeCScanDatas { get; } = new List<MultiContextCScanEnvelopeConfiguration>();

        /// <summary>Gets the single context A-scans.</summary>
        public List<SingleContextAScanConfiguration> SingleContextAScans { get; } = new List<SingleContextAScanConfiguration>();

        /// <summary>Gets the single context C-scan data.</summary>
        public List<SingleContextCScanDataConfiguration> SingleContextCScanDatas { get; } = new List<SingleContextCScanDataConfiguration>();

        /// <summary>Gets the total focusing method end views.</summary>
        public List<TotalFocusingMethodEndScanDataConfiguration> TotalFocusingMethodEndScanDatas { get; } =
            new List<TotalFocusingMethodEndScanDataConfiguration>();

        /// <summary>Gets the total focusing method side view buffers.</summary>
        public List<TotalFocusingMethodSideScanDataConfiguration> TotalFocusingMethodSideScanDatas { get; } =
            new List<TotalFocusingMethodSideScanDataConfiguration>();

        /// <summary>Gets the total focusing method top view buffers.</summary>
        public List<TotalFocusingMethodTopScanDataConfiguration> TotalFocusingMethodTopScanDatas { get; } =
            new List<TotalFocusingMethodTopScanDataConfiguration>();

        /// <summary>Gets the B-scan buffers.</summary>
        public List<BScanConfiguration> BScans { get; } = new List<BScanConfiguration>();

        /// <summary>Gets the gate windows.</summary>
        public List<GateWindowConfiguration> GateWindows { get; } = new List<GateWindowConfiguration>();

        /// <summary>Gets the encoder readings.</summary>
        public EncoderConfiguration EncoderConfiguration { get; } = new EncoderConfiguration();

        /// <summary>Gets or sets who receives the data of each cycle.</summary>
        public BusinessCycleDataHandler CycleHandler { get; set; }

        /// <summary>Gets or sets who receives the buffers after each cycle.</summary>
        public BufferDataHandler BufferHandler { get; set; }
    }
}
