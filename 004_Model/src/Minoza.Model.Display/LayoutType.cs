namespace Minoza.Model.Display
{
    /// <summary>
    /// The layouts of the views; the names that the layout settings and the default layouts by technology use are synonyms of the dispositions the layout selector builds.
    /// </summary>
    public enum LayoutType
    {
        /// <summary>
        /// No view.
        /// </summary>
        Empty,

        /// <summary>
        /// An A-scan.
        /// </summary>
        A,

        /// <summary>
        /// Same as <see cref="A"/>.
        /// </summary>
        LayoutBigAscanView = A,

        /// <summary>
        /// A B-scan.
        /// </summary>
        B,

        /// <summary>
        /// Same as <see cref="B"/>.
        /// </summary>
        LayoutBscanView = B,

        /// <summary>
        /// Same as <see cref="B"/>.
        /// </summary>
        SingleTofdC = B,

        /// <summary>
        /// A C-scan.
        /// </summary>
        C,

        /// <summary>
        /// Same as <see cref="C"/>.
        /// </summary>
        LayoutCscanViewOnly = C,

        /// <summary>
        /// A ruler view.
        /// </summary>
        R,

        /// <summary>
        /// An S-scan.
        /// </summary>
        S,

        /// <summary>
        /// An A-scan and a B-scan.
        /// </summary>
        AB,

        /// <summary>
        /// Same as <see cref="AB"/>.
        /// </summary>
        SingleUtCscanPartialTies = AB,

        /// <summary>
        /// An A-scan and a C-scan.
        /// </summary>
        AC,

        /// <summary>
        /// Same as <see cref="AC"/>.
        /// </summary>
        SingleUtCscan = AC,

        /// <summary>
        /// Same as <see cref="AC"/>.
        /// </summary>
        SingleConventionalC = AC,

        /// <summary>
        /// An A-scan and an end view.
        /// </summary>
        AEnd,

        /// <summary>
        /// An A-scan and an S-scan.
        /// </summary>
        AS,

        /// <summary>
        /// Same as <see cref="AS"/>.
        /// </summary>
        LayoutNoZoom = AS,

        /// <summary>
        /// An A-scan, a B-scan and an S-scan.
        /// </summary>
        ABS,

        /// <summary>
        /// An A-scan and two C-scans.
        /// </summary>
        ACC,

        /// <summary>
        /// Same as <see cref="ACC"/>.
        /// </summary>
        BothCscansSingleRecordSync = ACC,

        /// <summary>
        /// An A-scan, a C-scan and an S-scan.
        /// </summary>
        ACS,

        /// <summary>
        /// Same as <see cref="ACS"/>.
        /// </summary>
        AnalysisLayout = ACS,

        /// <summary>
        /// Same as <see cref="ACS"/>.
        /// </summary>
        SinglePhasedArrayC = ACS,

        /// <summary>
        /// An A-scan, a B-scan and a C-scan.
        /// </summary>
        ABC,

        /// <summary>
        /// Same as <see cref="ABC"/>.
        /// </summary>
        SingleUtCscanFullTies = ABC,

        /// <summary>
        /// An A-scan, a B-scan, a C-scan and an S-scan.
        /// </summary>
        ABCS,

        /// <summary>
        /// Same as <see cref="ABCS"/>.
        /// </summary>
        SingleUtCscanFullTiesWithRuler = ABCS,

        /// <summary>
        /// An A-scan, a C-scan, a ruler and an S-scan.
        /// </summary>
        ACRS,

        /// <summary>
        /// Same as <see cref="ACRS"/>.
        /// </summary>
        SingleUtCscanWithRuler = ACRS,

        /// <summary>
        /// The sensitivity calibration view.
        /// </summary>
        SensitivityCalibration,

        /// <summary>
        /// Same as <see cref="SensitivityCalibration"/>.
        /// </summary>
        LayoutCalibAScanView = SensitivityCalibration,

        /// <summary>
        /// A total focusing method end view.
        /// </summary>
        TFMEnd,

        /// <summary>
        /// Same as <see cref="TFMEnd"/>.
        /// </summary>
        CscanAFrontY = TFMEnd,

        /// <summary>
        /// A total focusing method top view.
        /// </summary>
        TFMTop,

        /// <summary>
        /// Same as <see cref="TFMTop"/>.
        /// </summary>
        CscanATopX = TFMTop,

        /// <summary>
        /// A total focusing method side view.
        /// </summary>
        TFMSide,

        /// <summary>
        /// Same as <see cref="TFMSide"/>.
        /// </summary>
        CscanASideZ = TFMSide,

        /// <summary>
        /// An A-scan and a total focusing method end view.
        /// </summary>
        TFMAEnd,

        /// <summary>
        /// Same as <see cref="TFMAEnd"/>.
        /// </summary>
        LayoutAscanViewOnlyWithoutText = TFMAEnd,

        /// <summary>
        /// Total focusing method side and end views.
        /// </summary>
        TFMSideEnd,

        /// <summary>
        /// Same as <see cref="TFMSideEnd"/>.
        /// </summary>
        LayoutAscanViewOnlyWithText = TFMSideEnd,

        /// <summary>
        /// Total focusing method top and end views.
        /// </summary>
        TFMTopEnd,

        /// <summary>
        /// Total focusing method top, side and end views.
        /// </summary>
        TFMTopSideEnd,

        /// <summary>
        /// Same as <see cref="TFMTopSideEnd"/>.
        /// </summary>
        LayoutViewOnlyBothAScans = TFMTopSideEnd,

        /// <summary>
        /// The A-scans and S-scans of several groups.
        /// </summary>
        MultiAS,

        /// <summary>
        /// Same as <see cref="MultiAS"/>.
        /// </summary>
        AnalysisLayoutFullScreenJoined = MultiAS,

        /// <summary>
        /// The A-scans and S-scans of the phased array groups and the B-scans of the conventional ones.
        /// </summary>
        MultiABS,

        /// <summary>
        /// Same as <see cref="MultiABS"/>.
        /// </summary>
        BothCscansSingleRecordSyncFullTiesJoined = MultiABS,

        /// <summary>
        /// The A-scans and B-scans of the conventional groups.
        /// </summary>
        MultiAB,

        /// <summary>
        /// Same as <see cref="MultiAB"/>.
        /// </summary>
        AnalysisLayoutJoinedWithRuler = MultiAB,

        /// <summary>
        /// Same as <see cref="MultiAB"/>.
        /// </summary>
        MultiConventionalC = MultiAB,

        /// <summary>
        /// Same as <see cref="MultiAB"/>.
        /// </summary>
        MultiTofdC = MultiAB,

        /// <summary>
        /// The A-scans, B-scans and C-scans of several groups.
        /// </summary>
        MultiABC,

        /// <summary>
        /// Same as <see cref="MultiABC"/>.
        /// </summary>
        BothCscansSingleRecordSyncJoined = MultiABC,

        /// <summary>
        /// The A-scans, C-scans and S-scans of the phased array groups.
        /// </summary>
        MultiACS,

        /// <summary>
        /// Same as <see cref="MultiACS"/>.
        /// </summary>
        AnalysisLayoutJoined = MultiACS,

        /// <summary>
        /// Same as <see cref="MultiACS"/>.
        /// </summary>
        MultiPhasedArrayC = MultiACS,

        /// <summary>
        /// The total focusing method end views of several groups.
        /// </summary>
        MultiTFMEnd,

        /// <summary>
        /// Same as <see cref="MultiTFMEnd"/>.
        /// </summary>
        CscanAFrontYCW = MultiTFMEnd,

        /// <summary>
        /// The total focusing method side and end views of several groups.
        /// </summary>
        MultiTFMSideEnd,

        /// <summary>
        /// Same as <see cref="MultiTFMSideEnd"/>.
        /// </summary>
        CscanASideZCW = MultiTFMSideEnd,

        /// <summary>
        /// The total focusing method top and end views of several groups.
        /// </summary>
        MultiTFMTopEnd,

        /// <summary>
        /// Same as <see cref="MultiTFMTopEnd"/>.
        /// </summary>
        CscanATopXCW = MultiTFMTopEnd
    }
}
