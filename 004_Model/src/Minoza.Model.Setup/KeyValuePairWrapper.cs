namespace Minoza.Model.Setup
{
    /// <summary>
    /// A key and its value, as plain data that can be serialized (unlike <see cref="System.Collections.Generic.KeyValuePair{TKey,TValue}"/>).
    /// </summary>
    public class KeyValuePairWrapper
    {
        /// <summary>
        /// Initializes an empty pair.
        /// </summary>
        public KeyValuePairWrapper()
        {
        }

        /// <summary>
        /// Initializes a pair.
        /// </summary>
        public KeyValuePairWrapper(string key, string value)
        {
            Key = key;
            Value = value;
        }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public string Value { get; set; }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return SetupEquality.AreEqual(this, obj);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return SetupEquality.GetHashCode(this);
        }
    }
}
