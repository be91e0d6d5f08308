namespace Minoza.Model.Layout
{
    /// <summary>
    /// The kind of scan an area of a layout shows.
    /// </summary>
    public enum ScanType
    {
        /// <summary>
        /// An A-scan.
        /// </summary>
        AScan = 0,

        /// <summary>
        /// A B-scan.
        /// </summary>
        BScan = 1,

        /// <summary>
        /// A C-scan.
        /// </summary>
        CScan = 2,

        /// <summary>
        /// A sectorial scan.
        /// </summary>
        SScan = 3,

        /// <summary>
        /// An end view scan.
        /// </summary>
        EndScan = 4,

        /// <summary>
        /// An envelope scan.
        /// </summary>
        EnvelopeScan = 5,

        /// <summary>
        /// The scan plan.
        /// </summary>
        ScanPlan = 6,

        /// <summary>
        /// A total focusing method A-scan.
        /// </summary>
        TFMScan = 7,

        /// <summary>
        /// A total focusing method end view.
        /// </summary>
        TFMEndScan = 8,

        /// <summary>
        /// A total focusing method scrolling scan.
        /// </summary>
        TFMScrollingScan = 9,

        /// <summary>
        /// A total focusing method scrolling scan seen from the side.
        /// </summary>
        TFMParallelScrollingScan = 10,

        /// <summary>
        /// A custom text area (readings table).
        /// </summary>
        Text = 11,

        /// <summary>
        /// A custom image area.
        /// </summary>
        CScanImage = 12,

        /// <summary>
        /// A scan of a sectorial formation.
        /// </summary>
        Sector = 13,

        /// <summary>
        /// A scan of a linear formation.
        /// </summary>
        Raw = 14,

        /// <summary>
        /// A scan of a total focusing method formation.
        /// </summary>
        TotalFocusingMethod = 15,

        /// <summary>
        /// A scan of a 0 degree formation.
        /// </summary>
        Depth0 = 16,

        /// <summary>
        /// Same as <see cref="BScan"/>.
        /// </summary>
        LFMBScan = BScan,

        /// <summary>
        /// Same as <see cref="CScan"/>.
        /// </summary>
        LFMCScan = CScan,

        /// <summary>
        /// Same as <see cref="EndScan"/>.
        /// </summary>
        LFMEndScan = EndScan,

        /// <summary>
        /// Same as <see cref="EnvelopeScan"/>.
        /// </summary>
        Envelope = EnvelopeScan,

        /// <summary>
        /// Same as <see cref="TFMScan"/>.
        /// </summary>
        TotalFocusingMethodAscan = TFMScan,

        /// <summary>
        /// Same as <see cref="TFMEndScan"/>.
        /// </summary>
        TotalFocusingMethodEnd = TFMEndScan,

        /// <summary>
        /// Same as <see cref="TFMScrollingScan"/>.
        /// </summary>
        TotalFocusingMethodScrollingTop = TFMScrollingScan,

        /// <summary>
        /// Same as <see cref="TFMScrollingScan"/>.
        /// </summary>
        TotalFocusingMethodHalfSkipFullMatrixScrolling = TFMScrollingScan,

        /// <summary>
        /// Same as <see cref="TFMParallelScrollingScan"/>.
        /// </summary>
        TotalFocusingMethodScrollingBottom = TFMParallelScrollingScan,

        /// <summary>
        /// Same as <see cref="TFMParallelScrollingScan"/>.
        /// </summary>
        TotalFocusingMethodHalfSkipFullMatrixSide = TFMParallelScrollingScan,

        /// <summary>
        /// Same as <see cref="Text"/>.
        /// </summary>
        MainNumerical = Text,

        /// <summary>
        /// Same as <see cref="Text"/>.
        /// </summary>
        DataTable = Text,

        /// <summary>
        /// Same as <see cref="CScanImage"/>.
        /// </summary>
        Main = CScanImage,

        /// <summary>
        /// Same as <see cref="CScanImage"/>.
        /// </summary>
        CustomScan = CScanImage,

        /// <summary>
        /// Same as <see cref="CScanImage"/>.
        /// </summary>
        Custom = CScanImage
    }
}
