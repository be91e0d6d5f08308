namespace Minoza.DataComponent
{
    /// <summary>
    /// Header that the display attaches to a buffer it fills.
    /// </summary>
    public interface IGpuBufferHeader
    {
    }
}
