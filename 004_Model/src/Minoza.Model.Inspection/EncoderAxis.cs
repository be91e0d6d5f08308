namespace Minoza.Model.Inspection
{
    /// <summary>
    /// The axes of an inspection an encoder can be configured on.
    /// </summary>
    public enum EncoderAxis
    {
        /// <summary>
        /// The scan axis.
        /// </summary>
        Scan,

        /// <summary>
        /// Same as <see cref="Scan"/>.
        /// </summary>
        Primary = Scan,

        /// <summary>
        /// Same as <see cref="Scan"/>.
        /// </summary>
        ScanAxis = Scan,

        /// <summary>
        /// Same as <see cref="Scan"/>.
        /// </summary>
        HorizontalChannel1 = Scan,

        /// <summary>
        /// The index axis.
        /// </summary>
        Index,

        /// <summary>
        /// Same as <see cref="Index"/>.
        /// </summary>
        Secondary = Index
    }
}
