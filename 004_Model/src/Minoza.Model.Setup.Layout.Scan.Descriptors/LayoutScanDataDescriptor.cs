namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The data a scan of a layout shows.
    /// </summary>
    public class LayoutScanDataDescriptor
    {
        /// <summary>
        /// Gets or sets the patch of the data; int.MaxValue for any.
        /// </summary>
        public int PatchId { get; set; }

        /// <summary>
        /// Gets or sets the group of the data.
        /// </summary>
        public int GroupId { get; set; }

        /// <summary>
        /// Gets or sets the context of the data; int.MaxValue for any.
        /// </summary>
        public int ContextId { get; set; }

        /// <summary>
        /// Gets or sets the gate of the data; int.MaxValue for any.
        /// </summary>
        public int GateId { get; set; }

        /// <summary>
        /// Gets or sets the kind of data.
        /// </summary>
        public DataType DataType { get; set; }

        /// <summary>
        /// Gets or sets whether the scan shows the group selected rather than GroupId.
        /// </summary>
        public bool UseCurrentGroup { get; set; }

        /// <summary>
        /// Gets or sets whether the scan is one of a series of scans of several groups.
        /// </summary>
        public bool IsMultiGroup { get; set; }
    }
}
