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
        /// Same as <see cref="Scan"/>.
        /// </summary>
        ScanAxis = Scan,

        /// <summary>
        /// The index axis.
        /// </summary>
        Index,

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
        /// Same as <see cref="Thickness"/>.
        /// </summary>
        AxisDistance = Thickness,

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
        /// Bottom Scan Plane.
        /// </summary>
        BottomScanPlane,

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
        /// Depth Axis.
        /// </summary>
        DepthAxis,

        /// <summary>
        /// Display Range.
        /// </summary>
        DisplayRange,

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
        /// Gate1 Axis.
        /// </summary>
        Gate1Axis,

        /// <summary>
        /// Gate2 Axis.
        /// </summary>
        Gate2Axis,

        /// <summary>
        /// Gate3 Axis.
        /// </summary>
        Gate3Axis,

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
        /// Horizontal3 D.
        /// </summary>
        Horizontal3D,

        /// <summary>
        /// Index3 Zero Degree Linear.
        /// </summary>
        Index3ZeroDegreeLinear,

        /// <summary>
        /// Index Probe.
        /// </summary>
        IndexProbe,

        /// <summary>
        /// Index Surface Delay.
        /// </summary>
        IndexSurfaceDelay,

        /// <summary>
        /// Intensity.
        /// </summary>
        Intensity,

        /// <summary>
        /// Left Scan Plane.
        /// </summary>
        LeftScanPlane,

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
        /// Other Pipe1.
        /// </summary>
        OtherPipe1,

        /// <summary>
        /// Other Pipe2.
        /// </summary>
        OtherPipe2,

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
        /// Right Scan Plane.
        /// </summary>
        RightScanPlane,

        /// <summary>
        /// Scan Index.
        /// </summary>
        ScanIndex,

        /// <summary>
        /// Scan Probe.
        /// </summary>
        ScanProbe,

        /// <summary>
        /// Scan Surface Delay.
        /// </summary>
        ScanSurfaceDelay,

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
        /// Top Scan Plane.
        /// </summary>
        TopScanPlane,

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
        /// Vertical.
        /// </summary>
        Vertical,

        /// <summary>
        /// Vertical3 D.
        /// </summary>
        Vertical3D,

        /// <summary>
        /// Volumetric Depth.
        /// </summary>
        VolumetricDepth,

        /// <summary>
        /// Volumetric Depth From Skip.
        /// </summary>
        VolumetricDepthFromSkip,

        /// <summary>
        /// Volumetric End.
        /// </summary>
        VolumetricEnd,

        /// <summary>
        /// Volumetric Index.
        /// </summary>
        VolumetricIndex,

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
        /// X Axis.
        /// </summary>
        XAxis,

        /// <summary>
        /// X Custom.
        /// </summary>
        XCustom,

        /// <summary>
        /// X Pipe.
        /// </summary>
        XPipe,

        /// <summary>
        /// X Scan.
        /// </summary>
        XScan,

        /// <summary>
        /// Y Axis.
        /// </summary>
        YAxis,

        /// <summary>
        /// Y Custom.
        /// </summary>
        YCustom,

        /// <summary>
        /// Y Index.
        /// </summary>
        YIndex,

        /// <summary>
        /// Zoom Axis.
        /// </summary>
        ZoomAxis
    }
}
