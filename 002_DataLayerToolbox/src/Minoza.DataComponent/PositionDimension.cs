namespace Minoza.DataComponent
{
    /// <summary>
    /// Number of coordinates of a <see cref="Position"/>.
    /// </summary>
    public enum PositionDimension
    {
        /// <summary>No coordinate.</summary>
        Undefined = 0,

        /// <summary>No coordinate.</summary>
        NotSet = Undefined,

        /// <summary>No coordinate.</summary>
        Unknown = Undefined,

        /// <summary>No coordinate.</summary>
        Dimension0 = Undefined,

        /// <summary>One coordinate: the scan axis.</summary>
        OneD = 1,

        /// <summary>One coordinate.</summary>
        One = OneD,

        /// <summary>One coordinate.</summary>
        OneDim = OneD,

        /// <summary>One coordinate: the cycle index of a historical file.</summary>
        Historical = OneD,

        /// <summary>Two coordinates: scan and index axes.</summary>
        TwoD = 2,

        /// <summary>Two coordinates.</summary>
        Two = TwoD,

        /// <summary>Two coordinates.</summary>
        TwoDim = TwoD,

        /// <summary>Three coordinates.</summary>
        Three = 3
    }
}
