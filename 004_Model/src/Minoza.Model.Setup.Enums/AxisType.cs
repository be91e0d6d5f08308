namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The axes of the layouts and of the group positions (saved form of the model's Data.AxisType).
    /// </summary>
    public enum AxisType
    {
        /// <summary>Time Of Flight.</summary>
        TimeOfFlight,

        /// <summary>Path In.</summary>
        PathIn,

        /// <summary>Path Out.</summary>
        PathOut,

        /// <summary>Depth.</summary>
        Depth,

        /// <summary>Path In User.</summary>
        PathInUser,

        /// <summary>Angle.</summary>
        Angle,

        /// <summary>Skip.</summary>
        Skip,

        /// <summary>Surface.</summary>
        Surface,

        /// <summary>Skew Angle.</summary>
        SkewAngle,

        /// <summary>Slice.</summary>
        Slice,

        /// <summary>Intensity.</summary>
        Intensity,

        /// <summary>Hardness.</summary>
        Hardness,

        /// <summary>Encoder1.</summary>
        Encoder1,

        /// <summary>Encoder2.</summary>
        Encoder2,

        /// <summary>Encoder3.</summary>
        Encoder3,

        /// <summary>Encoder4.</summary>
        Encoder4,

        /// <summary>Speed1.</summary>
        Speed1,

        /// <summary>Speed2.</summary>
        Speed2,

        /// <summary>Speed3.</summary>
        Speed3,

        /// <summary>Distance.</summary>
        Distance,

        /// <summary>Time.</summary>
        Time,

        /// <summary>Cscan.</summary>
        Cscan,

        /// <summary>Vertical Amplitude.</summary>
        VerticalAmplitude,

        /// <summary>Vertical Reference Amplitude.</summary>
        VerticalReferenceAmplitude,

        /// <summary>Scan Velocity Amplitude.</summary>
        ScanVelocityAmplitude,

        /// <summary>Scan Depth.</summary>
        ScanDepth,

        /// <summary>Scan Index.</summary>
        ScanIndex,

        /// <summary>Probe Index.</summary>
        ProbeIndex,

        /// <summary>Column Index.</summary>
        ColumnIndex,

        /// <summary>XCoordinate.</summary>
        XCoordinate,

        /// <summary>YCoordinate.</summary>
        YCoordinate,

        /// <summary>Xplan.</summary>
        Xplan,

        /// <summary>Yplan.</summary>
        Yplan,

        /// <summary>Zplan.</summary>
        Zplan
    }
}
