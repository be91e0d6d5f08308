namespace Minoza.DataComponent
{
    /// <summary>
    /// A description made of a name.
    /// </summary>
    public class SerializableDescription : ISerializableDescription
    {
        /// <summary>Describes <paramref name="name"/>.</summary>
        public SerializableDescription(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
