namespace Minoza.DataComponent
{
    /// <summary>
    /// Describes the phased array data held by a display buffer.
    /// </summary>
    public class PaDescriptor
    {
    }
}
