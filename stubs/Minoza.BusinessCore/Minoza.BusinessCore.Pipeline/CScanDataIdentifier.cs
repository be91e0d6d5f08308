// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// Identifies one C-scan datum produced per cycle (a reading).
    /// </summary>
    public struct CScanDataIdentifier : IEquatable<CScanDataIdentifier>
    {
        /// <summary>The minimum thickness of the first gate of group A.</summary>
        public static readonly CScanDataIdentifier MinimumThicknessGroupAGate1 = new CScanDataIdentifier(0x10001, nameof(MinimumThicknessGroupAGate1));

        /// <summary>The minimum thickness in the zone of the second gate of group A.</summary>
        public static readonly CScanDataIdentifier MinimumThicknessGroupAGate2 = new CScanDataIdentifier(0x10002, nameof(MinimumThicknessGroupAGate2));

        /// <summary>The minimum thickness of the first gate of group B.</summary>
        public static readonly CScanDataIdentifier MinimumThicknessGroupBGate1 = new CScanDataIdentifier(0x10003, nameof(MinimumThicknessGroupBGate1));

        /// <summary>The minimum thickness in the zone of the second gate of group B.</summary>
        public static readonly CScanDataIdentifier MinimumThicknessGroupBGate2 = new CScanDataIdentifier(0x10004, nameof(MinimumThicknessGroupBGate2));

        /// <summary>The minimum thickness of the first gate of group C.</summary>
        public static readonly CScanDataIdentifier MinimumThicknessGroupCGate1 = new CScanDataIdentifier(0x10005, nameof(MinimumThicknessGroupCGate1));

        /// <summary>The minimum thickness in the zone of the second gate of group C.</summary>
        public static readonly CScanDataIdentifier MinimumThicknessGroupCGate2 = new CScanDataIdentifier(0x10006, nameof(MinimumThicknessGroupCGate2));

        private readonly uint _id;

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanDataIdentifier"/> struct.
        /// </summary>
        /// <param name="id">The identifier value.</param>
        public CScanDataIdentifier(uint id)
            : this(id, null)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanDataIdentifier"/> struct with a name.
        /// </summary>
        /// <param name="id">The identifier value.</param>
        /// <param name="name">The name of the datum, for diagnostics.</param>
        public CScanDataIdentifier(uint id, string name)
        {
            _id = id;
            Name = name;
        }

        /// <summary>Gets the name of the datum, for diagnostics; null when it has none.</summary>
        public string Name { get; }

        /// <summary>
        /// Gets the identifier value.
        /// </summary>
        /// <returns>The value.</returns>
        public uint ToUint()
        {
            return _id;
        }

        /// <inheritdoc />
        public bool Equals(CScanDataIdentifier other)
        {
            return _id == other._id;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is CScanDataIdentifier other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            return (int)_id;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return string.IsNullOrEmpty(Name) ? _id.ToString() : $"{_id} ({Name})";
        }
    }
}
