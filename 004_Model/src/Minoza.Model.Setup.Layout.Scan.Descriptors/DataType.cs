namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The kinds of data a scan shows (saved form of the model's Data.DataType).
    /// </summary>
    public enum DataType
    {
        /// <summary>Amplitude.</summary>
        Amplitude,

        /// <summary>Position.</summary>
        Position,

        /// <summary>Pulse.</summary>
        Pulse,

        /// <summary>Same as Amplitude.</summary>
        LinScan = Amplitude
    }
}
