// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// The unit of a value. The callers spell the same unit in many ways: those spellings are synonyms that share
    /// the value of the unit they name (see <see cref="UnitUtils"/> for the category and factor of each unit).
    /// </summary>
    public enum UnitType
    {
        /// <summary>No unit: a plain number, never converted.</summary>
        None = 0,
        /// <summary>No unit.</summary>
        NONE = None,
        /// <summary>No unit.</summary>
        NoUnit = None,
        /// <summary>No unit.</summary>
        No_unit = None,
        /// <summary>No unit.</summary>
        No = None,
        /// <summary>No unit.</summary>
        Null = None,
        /// <summary>No unit.</summary>
        Unitless = None,
        /// <summary>No unit.</summary>
        UNITLESS = None,
        /// <summary>No unit.</summary>
        Units = None,
        /// <summary>No unit.</summary>
        Scalar = None,
        /// <summary>No unit.</summary>
        Dimensionless = None,
        /// <summary>No unit.</summary>
        NonDimensiona = None,
        /// <summary>No unit: the value is not converted.</summary>
        NoConversion = None,
        /// <summary>No unit.</summary>
        NotAvailable = None,
        /// <summary>No unit.</summary>
        Undefined = None,
        /// <summary>No unit.</summary>
        Unknown = None,

        /// <summary>Metre.</summary>
        Meter = 100,
        /// <summary>Metre.</summary>
        Metre = Meter,
        /// <summary>Metre.</summary>
        METER = Meter,
        /// <summary>Metre.</summary>
        meter = Meter,
        /// <summary>Metre.</summary>
        DistanceM = Meter,
        /// <summary>Metre.</summary>
        DistanceMeter = Meter,
        /// <summary>Metre, the distance unit of the engine.</summary>
        CommonMetric = Meter,
        /// <summary>Metre.</summary>
        DepthInM = Meter,
        /// <summary>Metre, the distance unit of the engine's data positions.</summary>
        Both = Meter,
        /// <summary>Metre, the unit of the engine's linear scan and index axes.</summary>
        IndexLinear = Meter,
        /// <summary>Metre, the unit of the engine's flaw positions.</summary>
        UsPoint = Meter,

        /// <summary>Millimetre.</summary>
        Millimeter = 101,
        /// <summary>Millimetre.</summary>
        Millimetre = Millimeter,
        /// <summary>Millimetre.</summary>
        MilliMetre = Millimeter,
        /// <summary>Millimetre.</summary>
        MilliMeter = Millimeter,
        /// <summary>Millimetre.</summary>
        MILLIMETER = Millimeter,
        /// <summary>Millimetre.</summary>
        millimeter = Millimeter,
        /// <summary>Millimetre.</summary>
        mm = Millimeter,
        /// <summary>Millimetre.</summary>
        Mm = Millimeter,
        /// <summary>Millimetre.</summary>
        mmUnit = Millimeter,
        /// <summary>Millimetre.</summary>
        Millimeters = Millimeter,
        /// <summary>Millimetre.</summary>
        DistanceMm = Millimeter,
        /// <summary>Millimetre.</summary>
        DistanceMillimeter = Millimeter,
        /// <summary>Millimetre.</summary>
        Distance_Millimeter = Millimeter,
        /// <summary>Millimetre.</summary>
        Distance_mm = Millimeter,
        /// <summary>Millimetre.</summary>
        DISTANCE_MM = Millimeter,
        /// <summary>Millimetre, the model's default distance unit.</summary>
        Distance = Millimeter,
        /// <summary>Millimetre, the model's default distance unit.</summary>
        Length = Millimeter,
        /// <summary>Millimetre, the metric distance unit.</summary>
        Metric = Millimeter,
        /// <summary>Millimetre, the metric distance unit.</summary>
        MetricDistance = Millimeter,
        /// <summary>Millimetre, the metric distance unit.</summary>
        CommonMetricShort = Millimeter,
        /// <summary>Millimetre, the small metric distance unit.</summary>
        MetricSmall = Millimeter,
        /// <summary>Millimetre (focus depth).</summary>
        Focus = Millimeter,
        /// <summary>Millimetre (true depth).</summary>
        Depth = Millimeter,
        /// <summary>Millimetre.</summary>
        CoordinateDistanceDeflection = Millimeter,
        /// <summary>Millimetre (water path).</summary>
        MillimeterWater = Millimeter,
        /// <summary>Millimetre (its one caller converts a distance of millimetres with it).</summary>
        MillimeterPerMeter = Millimeter,

        /// <summary>Micrometre.</summary>
        Micrometer = 102,
        /// <summary>Micrometre.</summary>
        Micrometers = Micrometer,

        /// <summary>Centimetre.</summary>
        Centimeter = 103,
        /// <summary>Centimetre.</summary>
        Metric_Cm = Centimeter,

        /// <summary>Inch.</summary>
        Inch = 104,
        /// <summary>Inch.</summary>
        inch = Inch,
        /// <summary>Inch.</summary>
        INCH = Inch,
        /// <summary>Inch.</summary>
        DistanceInch = Inch,
        /// <summary>Inch.</summary>
        Distance_Inch = Inch,
        /// <summary>Inch.</summary>
        Distance_inch = Inch,
        /// <summary>Inch.</summary>
        DISTANCE_INCH = Inch,
        /// <summary>Inch.</summary>
        LENGTH_in = Inch,
        /// <summary>Inch.</summary>
        InUnit = Inch,
        /// <summary>Inch.</summary>
        Inch_2001 = Inch,
        /// <summary>Inch, the imperial distance unit.</summary>
        Imperial = Inch,
        /// <summary>Inch, the imperial distance unit.</summary>
        Imperial_Inch = Inch,
        /// <summary>Inch, the English distance unit.</summary>
        EnglishDistance = Inch,
        /// <summary>Inch, the US distance unit.</summary>
        US = Inch,
        /// <summary>Inch, the imperial counterpart of the metric distance.</summary>
        NominalDistance = Inch,
        /// <summary>Inch, the imperial counterpart of the metric distance.</summary>
        RelativeDistance = Inch,
        /// <summary>Inch, the fine (imperial) counterpart of the metric distance.</summary>
        DistanceFine = Inch,
        /// <summary>Inch, the imperial counterpart of the metric distance.</summary>
        CoordinateDistanceWire = Inch,
        /// <summary>Inch, the imperial counterpart of the metric distance.</summary>
        PrfParameter = Inch,

        /// <summary>Mil (a thousandth of an inch).</summary>
        Mil = 105,

        /// <summary>Second.</summary>
        Second = 200,
        /// <summary>Second.</summary>
        second = Second,
        /// <summary>Second.</summary>
        TimeSecond = Second,
        /// <summary>Second, the default time unit.</summary>
        Time = Second,
        /// <summary>Second: an encoder position given by the time encoder, which takes no probe offset.</summary>
        DistanceFromFeedbackDevice = Second,

        /// <summary>Millisecond.</summary>
        Millisecond = 201,
        /// <summary>Millisecond.</summary>
        Milliseconds = Millisecond,

        /// <summary>Microsecond.</summary>
        Microsecond = 202,
        /// <summary>Microsecond.</summary>
        Microseconds = Microsecond,
        /// <summary>Microsecond.</summary>
        MicroSecond = Microsecond,
        /// <summary>Microsecond.</summary>
        MicroSeconds = Microsecond,
        /// <summary>Microsecond.</summary>
        microsecond = Microsecond,
        /// <summary>Microsecond.</summary>
        micros = Microsecond,
        /// <summary>Microsecond.</summary>
        TimeUs = Microsecond,
        /// <summary>Microsecond.</summary>
        DELAY_TIME_uS = Microsecond,

        /// <summary>Nanosecond.</summary>
        Nanosecond = 203,
        /// <summary>Nanosecond.</summary>
        Nanoseconds = Nanosecond,
        /// <summary>Nanosecond.</summary>
        TimeNs = Nanosecond,

        /// <summary>Tenth of a nanosecond, the instrument's time unit (AScanWindow programs a full sound path in it).</summary>
        Full = 204,

        /// <summary>Metre per second.</summary>
        MeterPerSecond = 300,
        /// <summary>Metre per second.</summary>
        MetersPerSecond = MeterPerSecond,
        /// <summary>Metre per second.</summary>
        VelocityInMetersPerSeconds = MeterPerSecond,
        /// <summary>Metre per second.</summary>
        VELOCITY_METERSECOND = MeterPerSecond,
        /// <summary>Metre per second.</summary>
        m_per_s = MeterPerSecond,
        /// <summary>Metre per second.</summary>
        Speed_mps = MeterPerSecond,
        /// <summary>Metre per second, the default velocity unit.</summary>
        Velocity = MeterPerSecond,
        /// <summary>Metre per second, the metric velocity unit.</summary>
        MetricVelocity = MeterPerSecond,
        /// <summary>Metre per second.</summary>
        MetricSpeed = MeterPerSecond,

        /// <summary>Millimetre per second.</summary>
        MillimeterPerSecond = 301,
        /// <summary>Millimetre per second.</summary>
        MillimetersPerSecond = MillimeterPerSecond,
        /// <summary>Millimetre per second, the metric scan speed unit.</summary>
        MetricScanSpeed = MillimeterPerSecond,
        /// <summary>Millimetre per second, the default scan speed unit.</summary>
        Speed = MillimeterPerSecond,
        /// <summary>Millimetre per second.</summary>
        MetricSmallSpeed = MillimeterPerSecond,

        /// <summary>Millimetre per microsecond.</summary>
        MillimeterPerMicrosecond = 302,
        /// <summary>Millimetre per microsecond.</summary>
        MilliMetrePerMicroSecond = MillimeterPerMicrosecond,
        /// <summary>Millimetre per microsecond.</summary>
        Velocity_MillimeterPerMicrosecond = MillimeterPerMicrosecond,

        /// <summary>Inch per microsecond.</summary>
        InchPerMicrosecond = 303,
        /// <summary>Inch per microsecond.</summary>
        VELOCITY_INCHPERUSEC = InchPerMicrosecond,
        /// <summary>Inch per microsecond.</summary>
        inch_per_micros = InchPerMicrosecond,
        /// <summary>Inch per microsecond (the imperial velocity beside <see cref="Speed_mps"/>).</summary>
        Speed_inchps = InchPerMicrosecond,
        /// <summary>Inch per microsecond (the imperial velocity beside <see cref="Velocity"/>).</summary>
        SlownessRatio = InchPerMicrosecond,
        /// <summary>Inch per microsecond, the English velocity unit.</summary>
        EnglishVelocity = InchPerMicrosecond,

        /// <summary>Inch per second.</summary>
        InchPerSecond = 304,
        /// <summary>Inch per second.</summary>
        SpeedInch = InchPerSecond,
        /// <summary>Inch per second, the English scan speed unit.</summary>
        EnglishScanSpeed = InchPerSecond,

        /// <summary>Degree of angle.</summary>
        Degree = 400,
        /// <summary>Degree of angle.</summary>
        Degrees = Degree,
        /// <summary>Degree of angle.</summary>
        deg = Degree,
        /// <summary>Degree of angle.</summary>
        ANGLE_DEGREE = Degree,
        /// <summary>Degree of angle.</summary>
        ANGLE_deg = Degree,
        /// <summary>Degree of angle.</summary>
        Angle_Degree = Degree,
        /// <summary>Degree of angle.</summary>
        AngleDegree = Degree,
        /// <summary>Degree of angle, the default angle unit.</summary>
        Angle = Degree,
        /// <summary>Degree of angle (the unit of the refracted angle in the material).</summary>
        Material = Degree,
        /// <summary>Degree of angle (the unit of the beam angles a C-scan's angle axis spans).</summary>
        TimeInMicroseconds = Degree,

        /// <summary>Radian.</summary>
        Radian = 401,

        /// <summary>Hertz.</summary>
        Hertz = 500,
        /// <summary>Hertz.</summary>
        FrequencyHz = Hertz,

        /// <summary>Kilohertz.</summary>
        Kilohertz = 501,
        /// <summary>Kilohertz.</summary>
        FrequencyKHz = Kilohertz,

        /// <summary>Megahertz.</summary>
        Megahertz = 502,
        /// <summary>Megahertz.</summary>
        MegaHertz = Megahertz,
        /// <summary>Megahertz.</summary>
        MHz = Megahertz,
        /// <summary>Megahertz, the default frequency unit (probe and digitizing frequencies).</summary>
        Frequency = Megahertz,
        /// <summary>Megahertz.</summary>
        FREQUENCY = Megahertz,

        /// <summary>Amplitude ratio (1 is the reference).</summary>
        Ratio = 600,
        /// <summary>Amplitude ratio.</summary>
        Unity = Ratio,
        /// <summary>Amplitude ratio.</summary>
        Relative = Ratio,
        /// <summary>Amplitude ratio (graphical scale).</summary>
        graphical = Ratio,

        /// <summary>Percent of the reference (100 is the reference).</summary>
        Percent = 601,
        /// <summary>Percent.</summary>
        Percentage = Percent,
        /// <summary>Percent.</summary>
        AMPLITUDE_PERCENT = Percent,
        /// <summary>Percent of screen height.</summary>
        PercentScreenHeight = Percent,
        /// <summary>Percent, the default amplitude unit.</summary>
        Amplitude = Percent,
        /// <summary>Percent of the DAC curve.</summary>
        SizingDAC = Percent,
        /// <summary>Percent of the TCG reference.</summary>
        SizingTcg = Percent,

        /// <summary>Decibel (20·log10 of an amplitude ratio).</summary>
        Decibel = 602,
        /// <summary>Decibel.</summary>
        decibel = Decibel,
        /// <summary>Decibel.</summary>
        dB = Decibel,
        /// <summary>Decibel.</summary>
        DbUnits = Decibel,
        /// <summary>Decibel, the gain unit.</summary>
        Gain = Decibel,
        /// <summary>Decibel.</summary>
        Gain_Decibel = Decibel,
        /// <summary>Decibel.</summary>
        LevelDecibel = Decibel,

        /// <summary>Steps (pulses) per metre.</summary>
        PulsePerMeter = 700,

        /// <summary>Steps per millimetre.</summary>
        StepPerMillimeter = 701,
        /// <summary>Steps per millimetre.</summary>
        PulsePerMilliMeter = StepPerMillimeter,
        /// <summary>Steps per millimetre, the metric encoder resolution unit.</summary>
        MetricStepsPerDistance = StepPerMillimeter,

        /// <summary>Steps per inch.</summary>
        StepPerInch = 702,
        /// <summary>Steps per inch, the English encoder resolution unit.</summary>
        EnglishStepsPerDistance = StepPerInch,

        /// <summary>Micrometre per step.</summary>
        MicroMeterPerStep = 800,
        /// <summary>Centimetre per step.</summary>
        CentiMeterPerStep = 801,
        /// <summary>Millimetre per million steps.</summary>
        MillimeterPerMegapulse = 802,

        /// <summary>Decibel per metre.</summary>
        AttenuationDecibelPerMeter = 900,
        /// <summary>Decibel per metre, the metric attenuation unit.</summary>
        MetricAttenuationPerDistance = AttenuationDecibelPerMeter,

        /// <summary>Decibel per inch.</summary>
        AttenuationDecibelPerInch = 901,
        /// <summary>Decibel per inch, the English attenuation unit.</summary>
        EnglishAttenuationPerDistance = AttenuationDecibelPerInch,

        /// <summary>Decibel per millimetre (material attenuation coefficient).</summary>
        AttenuationCoefficient = 902,

        /// <summary>Decibel per microsecond.</summary>
        DecibelPerMicrosecond = 1000,

        /// <summary>Radian per millimetre of revolution.</summary>
        RadianPerMillimeterRev = 1100,

        /// <summary>Gram per cubic centimetre.</summary>
        Density = 1200,

        /// <summary>A count (encoder counts, samples, indexes).</summary>
        Count = 1300,
        /// <summary>Encoder counts.</summary>
        Counts = Count,
        /// <summary>Samples.</summary>
        Sample = Count,
        /// <summary>Cell or context index.</summary>
        Index = Count,
    }
}
