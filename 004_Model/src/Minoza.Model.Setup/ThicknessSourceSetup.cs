using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The gate measures a thickness comes from: a first measure and, for a difference, a second one.
    /// </summary>
    public class ThicknessSourceSetup
    {
        /// <summary>
        /// Gets or sets the gate of the first measure.
        /// </summary>
        public GateID? FirstGateId { get; set; }

        /// <summary>
        /// Gets or sets the peak detection of the first measure.
        /// </summary>
        public GatePeakType? FirstPeakType { get; set; }

        /// <summary>
        /// Gets or sets the event of the first measure.
        /// </summary>
        public GateEventType? FirstEventType { get; set; }

        /// <summary>
        /// Gets or sets the gate of the second measure; null when there is none.
        /// </summary>
        public GateID? SecondGateId { get; set; }

        /// <summary>
        /// Gets or sets the peak detection of the second measure.
        /// </summary>
        public GatePeakType? SecondPeakType { get; set; }

        /// <summary>
        /// Gets or sets the event of the second measure.
        /// </summary>
        public GateEventType? SecondEventType { get; set; }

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
