namespace Minoza.DataComponent
{
    /// <summary>
    /// Describes a data source or serializer.
    /// </summary>
    public interface ISerializableDescription
    {
        /// <summary>Name of what is described.</summary>
        string Name { get; }
    }
}
