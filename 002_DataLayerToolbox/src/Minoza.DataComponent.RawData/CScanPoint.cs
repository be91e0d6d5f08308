namespace Minoza.DataComponent.RawData
{
    /// <summary>
    /// One normalized C-scan point of a context.
    /// </summary>
    public struct CScanPoint
    {
    }
}
