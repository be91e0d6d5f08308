namespace Minoza.DataComponent
{
    /// <summary>
    /// Display buffer of C-scan amplitudes.
    /// </summary>
    public class CscanBuffer
    {
        /// <summary>The amplitudes.</summary>
        public byte[] Amplitudes;

        /// <summary>Rows filled.</summary>
        public int Height;
    }
}
