namespace Minoza.Model.Indication
{
    using System;

    using BaseUtil.Net.Utilities;
    using BaseUtil.Net.Value.Presentation;

    /// <summary>
    /// Defines the <see cref="DefectType" />
    /// </summary>
    internal sealed class DefectType : IDefectType
    {
        /// <summary>
        /// Defines the _key
        /// </summary>
        private readonly string _key;

        /// <summary>
        /// Defines the _name
        /// </summary>
        private readonly ValueProperty<string> _name;

        /// <summary>
        /// Initialises a new instance of the <see cref="DefectType"/> class.
        /// </summary>
        /// <param name="keyValue">Defines the key value.</param>
        /// <param name="name">Defines the name.</param>
        public DefectType(string keyValue, string name)
        {
            this._key = keyValue;
            this._name = PropertyBuilderPool.Instance
                .GetLocalValuePropertyBuilderInstance<string>()
                .SetValue(name)
                .BuildResult();
        }

        /// <summary>
        /// Gets the key
        /// </summary>
        public string Key => this._key;

        /// <summary>
        /// Gets the Name
        /// </summary>
        public IValueProperty<string> Name => this._name;

        /// <summary>
        /// Checks if objects are the same instance.
        /// </summary>
        private bool Equals(DefectType other)
        {
            // Forwards to the interface overload, so equality here also compares key and current
            // name value, not references.
            return this.Equals((IDefectType)other);
        }

        /// <summary>
        /// Checks structural equality, enabling to use distinct instances of same structural value.
        /// </summary>
        public bool Equals(IDefectType other)
        {
            if (other == null)
            {
                return false;
            }

            // Structural equality: two distinct instances built from the same key and the same
            // name value compare equal. A null name property on either side is dereferenced, so
            // both names must be set.
            return this.Key == other.Key && this.Name.Value == other.Name.Value;
        }

        /// <summary>
        /// The Equals
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // The runtime types must match exactly. Through object.Equals, an IDefectType of
            // another class is never equal, even when Equals(IDefectType) would accept it.
            return obj.GetType() == this.GetType() && this.Equals((DefectType)obj);
        }

        /// <summary>
        /// The GetHashCode
        /// </summary>
        public override int GetHashCode()
        {
            // Only Key feeds the hash, so instances equal by key and name always share a hash. A
            // null key hashes to 0.
            if (this.Key == null)
            {
                return 0;
            }

            return this.Key.GetHashCode();
        }

        /// <summary>
        /// The Dispose
        /// </summary>
        public void Dispose()
        {
            // Releases the name property that the constructor built; the key needs no cleanup.
            this._name?.Dispose();
        }
    }
}
