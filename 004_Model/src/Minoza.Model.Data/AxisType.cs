namespace Minoza.Model.Data
{
    /// <summary>
    /// The axes of the model's data: the displays' axes, the cursors' and the positions'.
    /// </summary>
    public enum AxisType
    {
        /// <summary>
        /// The ultrasound axis (time or path along the beam).
        /// </summary>
        Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/> (the S-scan's ultrasound axis: its layout axis is VerticalAmplitude, the A-scan's and the B-scan's ultrasound axis).
        /// </summary>
        ScanIndex = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/> (the vertical axis of the B-scan and of the beam positioning, which scales the A-scan's
        /// ultrasound axis).
        /// </summary>
        Vertical = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>: the palette axis of distances (positions along the beam) of the position C-scans.
        /// </summary>
        AxisDistance = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/> (the ultrasound positions, in seconds).
        /// </summary>
        XScan = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/> (the ultrasound positions of a group: at a third and two thirds of the A-scan range).
        /// </summary>
        YAxis = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>.
        /// </summary>
        ULTRASOUND = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>.
        /// </summary>
        UT = Ultrasound,

        /// <summary>
        /// Same as <see cref="Ultrasound"/>.
        /// </summary>
        DISTANCE = Ultrasound,

        /// <summary>
        /// The amplitude axis.
        /// </summary>
        Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/> (the envelope scan's amplitude axis, with its reference amplitude indicators: its layout axis is VerticalReferenceAmplitude, the A-scan's amplitude axis).
        /// </summary>
        DisplayRange = Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/> (the amplitude positions, in percent).
        /// </summary>
        YIndex = Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/> (the amplitude positions of a group: measure at 100 %).
        /// </summary>
        XAxis = Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/>.
        /// </summary>
        AMPLITUDE = Amplitude,

        /// <summary>
        /// Same as <see cref="Amplitude"/>.
        /// </summary>
        AxisAmplitude = Amplitude,

        /// <summary>
        /// The scan axis.
        /// </summary>
        Scan,

        /// <summary>
        /// Same as <see cref="Scan"/> (the positions of the S-scan's cursors on its probe axis when the probe is scan-aligned).
        /// </summary>
        ScanSurfaceDelay = Scan,

        /// <summary>
        /// Same as <see cref="Scan"/> (the scan bounds of the cursors zone).
        /// </summary>
        LeftScanPlane = Scan,

        /// <summary>
        /// Same as <see cref="Scan"/> (the scan positions, in millimetres).
        /// </summary>
        XPipe = Scan,

        /// <summary>
        /// Same as <see cref="Scan"/> (the scan positions of a group, with their data position).
        /// </summary>
        Gate1Axis = Scan,

        /// <summary>
        /// Same as <see cref="Scan"/>.
        /// </summary>
        ScanAxis = Scan,

        /// <summary>
        /// The index axis.
        /// </summary>
        Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the S-scan's probe axis when the probe is index-aligned: its layout axis is ScanDepth, as the index axis of the end views).
        /// </summary>
        IndexProbe = Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the positions of the S-scan's cursors on its probe axis when the probe is index-aligned).
        /// </summary>
        IndexSurfaceDelay = Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the end scan's index axis, with its cursors: its layout axis is ScanDepth).
        /// </summary>
        VolumetricIndex = Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the TFM end scan's index axis, with its cursors: its layout axis is ScanDepth).
        /// </summary>
        Horizontal3D = Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the index bounds of the cursors zone).
        /// </summary>
        TopScanPlane = Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the index positions, in millimetres).
        /// </summary>
        YCustom = Index,

        /// <summary>
        /// Same as <see cref="Index"/> (the index positions of a group, with their data position).
        /// </summary>
        Gate2Axis = Index,

        /// <summary>
        /// Same as <see cref="Index"/>.
        /// </summary>
        INDEX = Index,

        /// <summary>
        /// Same as <see cref="Index"/>: the index axis as the views orient it.
        /// </summary>
        OrientedIndex = Index,

        /// <summary>
        /// The refracted angle of the beams.
        /// </summary>
        Angle,

        /// <summary>
        /// Same as <see cref="Angle"/>.
        /// </summary>
        ProbeContextAngle = Angle,

        /// <summary>
        /// The virtual probe aperture (the beams of a linear formation).
        /// </summary>
        VirtualProbeAppertureAxisType,

        /// <summary>
        /// Same as <see cref="VirtualProbeAppertureAxisType"/>.
        /// </summary>
        Contexts = VirtualProbeAppertureAxisType,

        /// <summary>
        /// The thickness axis.
        /// </summary>
        Thickness,

        /// <summary>
        /// ACQUISITION COUNTER ARRAY.
        /// </summary>
        ACQUISITION_COUNTER_ARRAY,

        /// <summary>
        /// ACQUISITION COUNTER FMC.
        /// </summary>
        ACQUISITION_COUNTER_FMC,

        /// <summary>
        /// ACQUISITION ORDER INDEX.
        /// </summary>
        ACQUISITION_ORDER_INDEX,

        /// <summary>
        /// Alt View Index.
        /// </summary>
        altViewIndex,

        /// <summary>
        /// Axis Type Abscissa.
        /// </summary>
        AxisTypeAbscissa,

        /// <summary>
        /// Bscan View Depth.
        /// </summary>
        bscanViewDepth,

        /// <summary>
        /// Bscan View Index.
        /// </summary>
        bscanViewIndex,

        /// <summary>
        /// Cscan View Depth.
        /// </summary>
        cscanViewDepth,

        /// <summary>
        /// Cscan View Index.
        /// </summary>
        cscanViewIndex,

        /// <summary>
        /// Cscan View Scan.
        /// </summary>
        cscanViewScan,

        /// <summary>
        /// Depth.
        /// </summary>
        Depth,

        /// <summary>
        /// Same as <see cref="Depth"/> (the depth in the part, as the scan plan and the end views show it: its ruler's colour).
        /// </summary>
        VolumetricDepth = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/> (the end scan's depth axis, with its cursors: its layout axis is XCoordinate).
        /// </summary>
        VolumetricDepthFromSkip = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/> (the TFM end scan's depth axis, with its cursors: its layout axis is XCoordinate).
        /// </summary>
        Vertical3D = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/> (the depth positions, in millimetres).
        /// </summary>
        OtherPipe1 = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/> (the depth positions of a group, with their data position).
        /// </summary>
        DepthAxis = Depth,

        /// <summary>
        /// Display X.
        /// </summary>
        DisplayX,

        /// <summary>
        /// Display Y.
        /// </summary>
        DisplayY,

        /// <summary>
        /// ELEMENT INDEX.
        /// </summary>
        ELEMENT_INDEX,

        /// <summary>
        /// ENCODER TIMING.
        /// </summary>
        ENCODER_TIMING,

        /// <summary>
        /// FMC ARRAY.
        /// </summary>
        FMC_ARRAY,

        /// <summary>
        /// FMC SCANLINE.
        /// </summary>
        FMC_SCANLINE,

        /// <summary>
        /// Focused Volumetric Depth.
        /// </summary>
        FocusedVolumetricDepth,

        /// <summary>
        /// Frame.
        /// </summary>
        Frame,

        /// <summary>
        /// Full Path Ultrasound Delay.
        /// </summary>
        FullPathUltrasoundDelay,

        /// <summary>
        /// Gate3 Axis.
        /// </summary>
        Gate3Axis,

        /// <summary>
        /// Same as <see cref="Gate3Axis"/> (its positions, in millimetres).
        /// </summary>
        XCustom = Gate3Axis,

        /// <summary>
        /// Same as <see cref="Gate3Axis"/> (the third bounds of the cursors zone, on the third group position axis).
        /// </summary>
        BottomScanPlane = Gate3Axis,

        /// <summary>
        /// Half Path Ultrasound Delay.
        /// </summary>
        HalfPathUltrasoundDelay,

        /// <summary>
        /// Hardness.
        /// </summary>
        Hardness,

        /// <summary>
        /// Height.
        /// </summary>
        Height,

        /// <summary>
        /// Horizontal.
        /// </summary>
        Horizontal,

        /// <summary>
        /// Index3 Zero Degree Linear.
        /// </summary>
        Index3ZeroDegreeLinear,

        /// <summary>
        /// Intensity.
        /// </summary>
        Intensity,

        /// <summary>
        /// Linear Primary.
        /// </summary>
        LinearPrimary,

        /// <summary>
        /// Linear Quaternary.
        /// </summary>
        LinearQuaternary,

        /// <summary>
        /// Linear Sec.
        /// </summary>
        LinearSec,

        /// <summary>
        /// Linear Tertiary.
        /// </summary>
        LinearTertiary,

        /// <summary>
        /// Lower Limit Depth.
        /// </summary>
        LowerLimitDepth,

        /// <summary>
        /// MECHANICAL CODER.
        /// </summary>
        MECHANICAL_CODER,

        /// <summary>
        /// Other Pipe3.
        /// </summary>
        OtherPipe3,

        /// <summary>
        /// Path In.
        /// </summary>
        PathIn,

        /// <summary>
        /// Path In User.
        /// </summary>
        PathInUser,

        /// <summary>
        /// Path Out.
        /// </summary>
        PathOut,

        /// <summary>
        /// Real Volumetric Depth.
        /// </summary>
        RealVolumetricDepth,

        /// <summary>
        /// RECEIVER INDEX.
        /// </summary>
        RECEIVER_INDEX,

        /// <summary>
        /// Scan Probe.
        /// </summary>
        ScanProbe,

        /// <summary>
        /// Skew Angle.
        /// </summary>
        SkewAngle,

        /// <summary>
        /// Skip.
        /// </summary>
        Skip,

        /// <summary>
        /// Slice.
        /// </summary>
        Slice,

        /// <summary>
        /// Sscan View Depth.
        /// </summary>
        sscanViewDepth,

        /// <summary>
        /// Sscan View Index.
        /// </summary>
        sscanViewIndex,

        /// <summary>
        /// Sscan View Scan.
        /// </summary>
        sscanViewScan,

        /// <summary>
        /// Surface.
        /// </summary>
        Surface,

        /// <summary>
        /// Tfm Index.
        /// </summary>
        TfmIndex,

        /// <summary>
        /// Time.
        /// </summary>
        Time,

        /// <summary>
        /// Time Of Flight.
        /// </summary>
        TimeOfFlight,

        /// <summary>
        /// Tofd.
        /// </summary>
        Tofd,

        /// <summary>
        /// TRANSMITTER INDEX.
        /// </summary>
        TRANSMITTER_INDEX,

        /// <summary>
        /// Upper Limit Depth.
        /// </summary>
        UpperLimitDepth,

        /// <summary>
        /// Velocity Path Angle.
        /// </summary>
        VelocityPathAngle,

        /// <summary>
        /// Volumetric End.
        /// </summary>
        VolumetricEnd,

        /// <summary>
        /// Volumetric Index End.
        /// </summary>
        VolumetricIndexEnd,

        /// <summary>
        /// Volumetric Index Offset.
        /// </summary>
        VolumetricIndexOffset,

        /// <summary>
        /// Volumetric Scan End.
        /// </summary>
        VolumetricScanEnd,

        /// <summary>
        /// Volumetric Scan Offset.
        /// </summary>
        VolumetricScanOffset,

        /// <summary>
        /// X1 Index.
        /// </summary>
        X1Index,

        /// <summary>
        /// X2 Index.
        /// </summary>
        X2Index,

        /// <summary>
        /// Zoom Axis.
        /// </summary>
        ZoomAxis,

        /// <summary>
        /// Same as <see cref="ZoomAxis"/> (the fourth bounds of the cursors zone, on the fourth group position axis).
        /// </summary>
        RightScanPlane = ZoomAxis,

        /// <summary>
        /// Same as <see cref="ZoomAxis"/> (its positions, in millimetres).
        /// </summary>
        OtherPipe2 = ZoomAxis
    }
}
