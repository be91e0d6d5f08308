using System;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// A gate measure: the gate, the event it detects and the peak it measures.
    /// </summary>
    public sealed class ThicknessMeasure : IThicknessMeasure, IEquatable<ThicknessMeasure>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThicknessMeasure"/> class.
        /// </summary>
        public ThicknessMeasure(GateID gate, GateEventType gateEvent, GatePeakType peakType)
        {
            Gate = gate;
            Event = gateEvent;
            PeakType = peakType;
        }

        /// <summary>
        /// Gets the gate.
        /// </summary>
        public GateID Gate { get; }

        /// <summary>
        /// Gets the event the gate detects.
        /// </summary>
        public GateEventType Event { get; }

        /// <summary>
        /// Gets the peak the gate measures.
        /// </summary>
        public GatePeakType PeakType { get; }

        /// <inheritdoc />
        public bool Equals(ThicknessMeasure other)
        {
            return other != null && Gate == other.Gate && Event == other.Event && PeakType == other.PeakType;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as ThicknessMeasure);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                return ((((int)Gate * 397) ^ (int)Event) * 397) ^ (int)PeakType;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return $"{Gate} {Event} {PeakType}";
        }
    }
}
