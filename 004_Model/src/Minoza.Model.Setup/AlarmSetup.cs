using System.Collections.Generic;
using Minoza.Model.Setup.Enums;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// The setup of one alarm: its conditions, the groups it watches and its outputs.
    /// </summary>
    public class AlarmSetup
    {
        /// <summary>
        /// Gets or sets the identifier of the alarm.
        /// </summary>
        public uint ID { get; set; }

        /// <summary>
        /// Gets or sets whether the alarm is enabled.
        /// </summary>
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the identifiers of the groups the alarm watches.
        /// </summary>
        public List<uint> SelectedGroupIDs { get; set; } = new List<uint>();

        /// <summary>
        /// Gets or sets the conditions of the alarm (one or two).
        /// </summary>
        public List<AlarmConditionSetup> AlarmConditions { get; set; } = new List<AlarmConditionSetup>();

        /// <summary>
        /// Gets or sets how two conditions combine.
        /// </summary>
        public BooleanOperator Operator { get; set; }

        /// <summary>
        /// Gets or sets how many times the conditions must be met to raise the alarm.
        /// </summary>
        public int CountToRaise { get; set; }

        /// <summary>
        /// Gets or sets the delay before the outputs are raised.
        /// </summary>
        public double Delay { get; set; }

        /// <summary>
        /// Gets or sets how long the outputs stay raised.
        /// </summary>
        public double HoldTime { get; set; }

        /// <summary>
        /// Gets or sets whether the alarm sounds the buzzer.
        /// </summary>
        public bool IsBuzzerEnabled { get; set; }

        /// <summary>
        /// Gets or sets whether the alarm raises the digital output.
        /// </summary>
        public bool IsDigitalOutputEnabled { get; set; }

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
