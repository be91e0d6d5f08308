namespace Minoza.DataComponent
{
    /// <summary>
    /// Display buffer of TFM amplitudes.
    /// </summary>
    public class TfmBuffer
    {
        /// <summary>The amplitudes.</summary>
        public ushort[] Amplitudes;

        /// <summary>Rows filled.</summary>
        public int Height;
    }
}
