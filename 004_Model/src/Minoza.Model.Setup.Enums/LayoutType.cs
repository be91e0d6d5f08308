namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The layouts (saved form of the model's Display.LayoutType).
    /// </summary>
    public enum LayoutType
    {
        /// <summary>Empty.</summary>
        Empty,

        /// <summary>A.</summary>
        A,

        /// <summary>B.</summary>
        B,

        /// <summary>C.</summary>
        C,

        /// <summary>R.</summary>
        R,

        /// <summary>S.</summary>
        S,

        /// <summary>AB.</summary>
        AB,

        /// <summary>AC.</summary>
        AC,

        /// <summary>AEnd.</summary>
        AEnd,

        /// <summary>AS.</summary>
        AS,

        /// <summary>ABS.</summary>
        ABS,

        /// <summary>ACC.</summary>
        ACC,

        /// <summary>ACS.</summary>
        ACS,

        /// <summary>ABC.</summary>
        ABC,

        /// <summary>ABCS.</summary>
        ABCS,

        /// <summary>ACRS.</summary>
        ACRS,

        /// <summary>Sensitivity Calibration.</summary>
        SensitivityCalibration,

        /// <summary>TFMEnd.</summary>
        TFMEnd,

        /// <summary>TFMTop.</summary>
        TFMTop,

        /// <summary>TFMSide.</summary>
        TFMSide,

        /// <summary>TFMAEnd.</summary>
        TFMAEnd,

        /// <summary>TFMSide End.</summary>
        TFMSideEnd,

        /// <summary>TFMTop End.</summary>
        TFMTopEnd,

        /// <summary>TFMTop Side End.</summary>
        TFMTopSideEnd,

        /// <summary>Multi AS.</summary>
        MultiAS,

        /// <summary>Multi ABS.</summary>
        MultiABS,

        /// <summary>Multi AB.</summary>
        MultiAB,

        /// <summary>Multi ABC.</summary>
        MultiABC,

        /// <summary>Multi ACS.</summary>
        MultiACS,

        /// <summary>Multi TFMEnd.</summary>
        MultiTFMEnd,

        /// <summary>Multi TFMSide End.</summary>
        MultiTFMSideEnd,

        /// <summary>Multi TFMTop End.</summary>
        MultiTFMTopEnd,

        /// <summary>A-scan, from legacy setup files.</summary>
        UTAscan,

        /// <summary>A-scan and C-scan, from legacy setup files.</summary>
        UTAscan_Cscan,

        /// <summary>A-scan and sized C-scan, from legacy setup files.</summary>
        UTAscan_CscanSized,

        /// <summary>A-scan and text, from legacy setup files.</summary>
        UTAscan_Text,

        /// <summary>C-scan, from legacy setup files.</summary>
        UTCscan,

        /// <summary>A-scan, C-scan and text, from legacy setup files.</summary>
        UTAscan_CscanText,

        /// <summary>A-scan, C-scan X and C-scan Y, from legacy setup files.</summary>
        UTAscan_CscanXCscanY,

        /// <summary>A-scan and 16 C-scans, from legacy setup files.</summary>
        UTAscan_Cscan16,

        /// <summary>4 ultrasonic channels, from legacy setup files.</summary>
        Ultrasonic4,

        /// <summary>Dual ultrasonic channels, from legacy setup files.</summary>
        DualUltrasonic,

        /// <summary>8 ultrasonic channels, from legacy setup files.</summary>
        Ultrasonic8,

        /// <summary>A-scan, C-scan and text, second form, from legacy setup files.</summary>
        UTAscan_CscanText2,

        /// <summary>Hybrid single, from legacy setup files.</summary>
        HybridSingleH,

        /// <summary>Compound ARF, from legacy setup files.</summary>
        CompoundARF,

        /// <summary>Time C-scan times A-scan, from legacy setup files.</summary>
        TimeCscanTimesAscan
    }
}
