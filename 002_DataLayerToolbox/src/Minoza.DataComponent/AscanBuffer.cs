namespace Minoza.DataComponent
{
    /// <summary>
    /// Display buffer of A-scan amplitudes (B-scan or S-scan).
    /// </summary>
    public class AscanBuffer
    {
        /// <summary>The amplitudes.</summary>
        public short[] Amplitudes;

        /// <summary>Rows filled.</summary>
        public int Height;
    }
}
