namespace Minoza.DataComponent
{
    /// <summary>
    /// Data layout of one group of an acquisition: its A-scans, C-scans and TFM columns.
    /// </summary>
    public class Group
    {
        /// <summary>A-scans (contexts) per cycle.</summary>
        public int AscanCount { get; set; }

        /// <summary>Samples per A-scan.</summary>
        public int AscanPointCount { get; set; }

        /// <summary>C-scans (gates) per A-scan.</summary>
        public int CscanCountPerAscan { get; set; }

        /// <summary>TFM columns per cycle.</summary>
        public int TfmColumnCount { get; set; }

        /// <summary>Points per TFM column.</summary>
        public int TfmPointCountPerColumn { get; set; }
    }
}
