// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
namespace UltrasoundFoundation
{
    /// <summary>
    /// Whether a time or distance value lies along the beam, or is projected on the depth axis through the refracted
    /// angle (true depth: the value along the beam times the cosine of the angle). The callers spell the two kinds in
    /// many ways: those spellings are synonyms that share the value of the kind they name.
    /// </summary>
    public enum AngleCorrectionType
    {
        /// <summary>Along the beam, not projected.</summary>
        None = 0,

        /// <summary>Along the beam.</summary>
        No = None,

        /// <summary>Along the beam.</summary>
        NoCorrection = None,

        /// <summary>Along the beam.</summary>
        Off = None,

        /// <summary>Along the beam.</summary>
        Uncorrected = None,

        /// <summary>Along the beam.</summary>
        UNCORRECTED = None,

        /// <summary>Along the beam.</summary>
        Natural = None,

        /// <summary>Along the beam (a gate on the sound path).</summary>
        Helical = None,

        /// <summary>Along the beam.</summary>
        Geometric = None,

        /// <summary>Along the beam (the sound path distance).</summary>
        Distance = None,

        /// <summary>Projected on the depth axis through the refracted angle.</summary>
        RefractedAngle = 1,

        /// <summary>Projected on the depth axis.</summary>
        Refracted = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        Refraction = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        Yes = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        Apply = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        On = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        ONE_WAY = RefractedAngle,

        /// <summary>Projected on the depth axis (a gate in depth).</summary>
        Linear = RefractedAngle,

        /// <summary>Projected on the depth axis, with the angle of the current context.</summary>
        FromContext = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        Axis = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        AxisRefracted = RefractedAngle,

        /// <summary>Projected on the depth axis (a gate following the part's shape).</summary>
        Shape = RefractedAngle,

        /// <summary>Projected on the depth axis.</summary>
        FullPath = RefractedAngle,
    }
}
