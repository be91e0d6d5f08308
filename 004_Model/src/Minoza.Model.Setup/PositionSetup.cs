using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// A position of a group on one of its axes.
    /// </summary>
    public class PositionSetup
    {
        /// <summary>
        /// Gets or sets the axis of the position.
        /// </summary>
        public AxisType ReferenceAxisType { get; set; }

        /// <summary>
        /// Gets or sets the kind of position.
        /// </summary>
        public PositionType Type { get; set; }

        /// <summary>
        /// Gets or sets the value of the position.
        /// </summary>
        public double Value { get; set; }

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
