namespace Minoza.DataLayerToolbox.RawCycleData
{
    /// <summary>
    /// This static class is a object factory class. It creates special implementation of
    /// requested object with properly initialized data. All object of same kind are the SAME
    /// module the size_t type.
    /// </summary>
    /// <remarks>
    /// The actual content of returned object may not reflect the actual physical content of
    /// an inspection. The module type is used to add temporal uniqueness when required and
    /// is NOT part of the API. The implementation may change without affecting its consumers
    /// </remarks>
    internal static partial class Builder
    {
    }
}
