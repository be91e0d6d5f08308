namespace Minoza.DataComponent
{
    /// <summary>
    /// Describes the TFM data held by a display buffer.
    /// </summary>
    public class TfmDescriptor
    {
    }
}
