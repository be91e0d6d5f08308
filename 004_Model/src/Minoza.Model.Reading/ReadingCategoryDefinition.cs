using System;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// The definition of a reading category of the reading catalogue: its name; two definitions of the same name are equal.
    /// </summary>
    public sealed class ReadingCategoryDefinition : IEquatable<ReadingCategoryDefinition>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReadingCategoryDefinition"/> class.
        /// </summary>
        public ReadingCategoryDefinition(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Tells whether the other definition has the same name.
        /// </summary>
        public bool Equals(ReadingCategoryDefinition other)
        {
            return other != null && string.Equals(Name, other.Name, StringComparison.Ordinal);
        }

        /// <summary>
        /// Tells whether the object is a definition of the same name.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as ReadingCategoryDefinition);
        }

        /// <summary>
        /// Returns the hash code of the name.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(Name);
        }

        /// <summary>
        /// Returns the name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
