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

        /// <summary>Same as <see cref="Depth"/> (the depth group positions, as the default group setup names them).</summary>
        Speed3 = Depth,

        /// <summary>Same as <see cref="Depth"/> (the depth axis, as the scan plan layouts name it).</summary>
        Zplan = Depth,

        /// <summary>Path In User.</summary>
        PathInUser,

        /// <summary>Angle.</summary>
        Angle,

        /// <summary>Same as <see cref="Angle"/> (the angle axis, as the C-scan and envelope layouts name it).</summary>
        ScanVelocityAmplitude = Angle,

        /// <summary>Same as <see cref="Angle"/> (the angle axis of the C-scans, without unit conversion).</summary>
        Cscan = Angle,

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

        /// <summary>Encoder1: the amplitude group positions (the model's Amplitude axis).</summary>
        Encoder1,

        /// <summary>Same as <see cref="Encoder1"/> (the amplitude axis, as the A-scan and envelope layouts name it).</summary>
        VerticalReferenceAmplitude = Encoder1,

        /// <summary>Encoder2: the ultrasound group positions (the model's Ultrasound axis).</summary>
        Encoder2,

        /// <summary>Same as <see cref="Encoder2"/> (the ultrasound axis, as the A-scan, B-scan, S-scan and envelope layouts name it).</summary>
        VerticalAmplitude = Encoder2,

        /// <summary>Encoder3: the scan group positions (the model's Scan axis).</summary>
        Encoder3,

        /// <summary>Same as <see cref="Encoder3"/> (the scan axis, as the scan plan layouts name it).</summary>
        Xplan = Encoder3,

        /// <summary>Same as <see cref="Encoder3"/> (the scan axis, as the B-scan and C-scan layouts name it).</summary>
        ProbeIndex = Encoder3,

        /// <summary>Encoder4: the index group positions (the model's Index axis).</summary>
        Encoder4,

        /// <summary>Same as <see cref="Encoder4"/> (the index axis, as the scan plan layouts name it).</summary>
        Yplan = Encoder4,

        /// <summary>Same as <see cref="Encoder4"/> (the index axis, as the B-scan and C-scan layouts name it).</summary>
        ScanIndex = Encoder4,

        /// <summary>Speed1.</summary>
        Speed1,

        /// <summary>Speed2.</summary>
        Speed2,

        /// <summary>Distance.</summary>
        Distance,

        /// <summary>Time.</summary>
        Time,

        /// <summary>Scan Depth.</summary>
        ScanDepth,

        /// <summary>Column Index.</summary>
        ColumnIndex,

        /// <summary>XCoordinate.</summary>
        XCoordinate,

        /// <summary>YCoordinate.</summary>
        YCoordinate
    }
}
