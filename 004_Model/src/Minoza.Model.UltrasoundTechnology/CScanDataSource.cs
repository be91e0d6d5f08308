using System;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The source of a C-scan: the thickness, or the amplitude or position of a gate.
    /// </summary>
    public struct CScanDataSource : IEquatable<CScanDataSource>
    {
        private CScanDataSource(GateID? gate, bool isAmplitude, bool isPosition, bool isThickness)
        {
            Gate = gate;
            IsAmplitude = isAmplitude;
            IsPosition = isPosition;
            IsThickness = isThickness;
        }

        /// <summary>
        /// Gets the gate, for an amplitude or position source.
        /// </summary>
        public GateID? Gate { get; }

        /// <summary>
        /// Gets whether the source is the amplitude of a gate.
        /// </summary>
        public bool IsAmplitude { get; }

        /// <summary>
        /// Gets whether the source is the position of a gate.
        /// </summary>
        public bool IsPosition { get; }

        /// <summary>
        /// Gets whether the source is the thickness.
        /// </summary>
        public bool IsThickness { get; }

        /// <summary>
        /// Creates the thickness source.
        /// </summary>
        public static CScanDataSource CreateThicknessDataSource()
        {
            return new CScanDataSource(null, false, false, true);
        }

        /// <summary>
        /// Creates the source of the amplitude of a gate.
        /// </summary>
        public static CScanDataSource CreateAmplitudeDataSource(GateID gate)
        {
            return new CScanDataSource(gate, true, false, false);
        }

        /// <summary>
        /// Creates the source of the position of a gate.
        /// </summary>
        public static CScanDataSource CreatePositionDataSource(GateID gate)
        {
            return new CScanDataSource(gate, false, true, false);
        }

        /// <inheritdoc />
        public bool Equals(CScanDataSource other)
        {
            return Gate == other.Gate && IsAmplitude == other.IsAmplitude && IsPosition == other.IsPosition && IsThickness == other.IsThickness;
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return obj is CScanDataSource other && Equals(other);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                int hash = Gate.HasValue ? (int)Gate.Value + 1 : 0;
                hash = (hash * 397) ^ (IsAmplitude ? 1 : 0);
                hash = (hash * 397) ^ (IsPosition ? 2 : 0);
                return (hash * 397) ^ (IsThickness ? 4 : 0);
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            if (IsThickness)
            {
                return "Thickness";
            }

            return $"{Gate} {(IsAmplitude ? "Amplitude" : "Position")}";
        }
    }
}
