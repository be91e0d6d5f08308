using System;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The gate measures a thickness is taken from: one measure (from the pulse) or two (between them).
    /// </summary>
    public sealed class ThicknessSource : IThicknessSource, IEquatable<ThicknessSource>, IComparable<ThicknessSource>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ThicknessSource"/> class.
        /// </summary>
        /// <param name="measure1">The first measure.</param>
        /// <param name="measure2">The second measure, or null when the thickness is taken from the first only.</param>
        public ThicknessSource(IThicknessMeasure measure1, IThicknessMeasure measure2)
        {
            Measure1 = measure1;
            Measure2 = measure2;
        }

        /// <summary>
        /// Gets the first measure.
        /// </summary>
        public IThicknessMeasure Measure1 { get; }

        /// <summary>
        /// Gets the second measure, or null.
        /// </summary>
        public IThicknessMeasure Measure2 { get; }

        /// <inheritdoc />
        public bool IsGateInThicknessSource(ushort gateId)
        {
            return (Measure1 != null && (ushort)Measure1.Gate == gateId) || (Measure2 != null && (ushort)Measure2.Gate == gateId);
        }

        /// <summary>
        /// Creates a copy of a thickness source where the measures of a gate detect another event.
        /// </summary>
        public static ThicknessSource CreateNewWithGateEventChanged(IThicknessSource source, GateID gate, GateEventType gateEvent)
        {
            return source == null
                ? null
                : new ThicknessSource(WithEvent(source.Measure1, gate, gateEvent), WithEvent(source.Measure2, gate, gateEvent));
        }

        /// <summary>
        /// Creates a copy of a thickness source where the measures of a gate measure another peak.
        /// </summary>
        public static ThicknessSource CreateNewWithGatePeakTypeChanged(IThicknessSource source, GateID gate, GatePeakType peakType)
        {
            return source == null
                ? null
                : new ThicknessSource(WithPeakType(source.Measure1, gate, peakType), WithPeakType(source.Measure2, gate, peakType));
        }

        /// <summary>
        /// Creates a copy of a thickness source without the measures of a gate that is disabled; null when no measure is left.
        /// </summary>
        public static ThicknessSource CreateNewWithDisabledGate(IThicknessSource source, GateID gate)
        {
            if (source == null)
            {
                return null;
            }

            IThicknessMeasure measure1 = source.Measure1?.Gate == gate ? null : source.Measure1;
            IThicknessMeasure measure2 = source.Measure2?.Gate == gate ? null : source.Measure2;
            if (measure1 == null)
            {
                measure1 = measure2;
                measure2 = null;
            }

            return measure1 == null ? null : new ThicknessSource(measure1, measure2);
        }

        /// <inheritdoc />
        public bool Equals(ThicknessSource other)
        {
            return other != null && Equals(Measure1, other.Measure1) && Equals(Measure2, other.Measure2);
        }

        /// <inheritdoc />
        public override bool Equals(object obj)
        {
            return Equals(obj as ThicknessSource);
        }

        /// <inheritdoc />
        public override int GetHashCode()
        {
            unchecked
            {
                return ((Measure1?.GetHashCode() ?? 0) * 397) ^ (Measure2?.GetHashCode() ?? 0);
            }
        }

        /// <summary>
        /// Orders the sources from one measure before those from two, then by their measures.
        /// </summary>
        public int CompareTo(ThicknessSource other)
        {
            if (other == null)
            {
                return 1;
            }

            int result = (Measure2 == null ? 0 : 1).CompareTo(other.Measure2 == null ? 0 : 1);
            if (result == 0)
            {
                result = Compare(Measure1, other.Measure1);
            }

            return result != 0 ? result : Compare(Measure2, other.Measure2);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Measure2 == null ? $"{Measure1?.Gate}" : $"{Measure1?.Gate} - {Measure2.Gate}";
        }

        private static IThicknessMeasure WithEvent(IThicknessMeasure measure, GateID gate, GateEventType gateEvent)
        {
            return measure != null && measure.Gate == gate ? new ThicknessMeasure(gate, gateEvent, measure.PeakType) : measure;
        }

        private static IThicknessMeasure WithPeakType(IThicknessMeasure measure, GateID gate, GatePeakType peakType)
        {
            return measure != null && measure.Gate == gate ? new ThicknessMeasure(gate, measure.Event, peakType) : measure;
        }

        private static int Compare(IThicknessMeasure first, IThicknessMeasure second)
        {
            if (first == null || second == null)
            {
                return (first == null ? 0 : 1).CompareTo(second == null ? 0 : 1);
            }

            int result = first.Gate.CompareTo(second.Gate);
            if (result == 0)
            {
                result = first.Event.CompareTo(second.Event);
            }

            return result != 0 ? result : first.PeakType.CompareTo(second.PeakType);
        }
    }
}
