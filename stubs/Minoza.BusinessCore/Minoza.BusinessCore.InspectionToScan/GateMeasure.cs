// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// What a gate reads in an A-scan: the peak amplitude and where it is.
    /// </summary>
    public struct GateMeasure
    {
        /// <summary>Gets whether the gate exists in the group.</summary>
        public bool IsPresent { get; private set; }

        /// <summary>Gets whether the peak crossed the gate threshold.</summary>
        public bool IsDetected { get; private set; }

        /// <summary>Gets the peak amplitude, in percent.</summary>
        public float Peak { get; private set; }

        /// <summary>Gets the half path distance of the peak, in metres.</summary>
        public double HalfPath { get; private set; }

        /// <summary>
        /// Reads a gate in an A-scan.
        /// </summary>
        /// <param name="amplitudes">The amplitudes of the A-scan, in percent.</param>
        /// <param name="layout">The layout of the group.</param>
        /// <param name="gate">The gate; null when the group has no such gate.</param>
        /// <returns>The measure.</returns>
        public static GateMeasure Read(float[] amplitudes, GroupLayout layout, GateLayout gate)
        {
            if (gate == null || amplitudes.Length == 0)
            {
                return new GateMeasure();
            }

            double period = Math.Max(layout.GetSamplePeriod(), double.Epsilon);
            int first = Math.Max(0, (int)Math.Ceiling((gate.Start - layout.AScanStart) / period));
            int last = Math.Min(amplitudes.Length - 1, (int)Math.Floor((gate.Start + gate.Range - layout.AScanStart) / period));
            var measure = new GateMeasure { IsPresent = true };
            int peakIndex = -1;
            for (int index = first; index <= last; index++)
            {
                if (peakIndex < 0 || amplitudes[index] > measure.Peak)
                {
                    peakIndex = index;
                    measure.Peak = amplitudes[index];
                }
            }

            measure.IsDetected = peakIndex >= 0 && measure.Peak >= gate.Threshold;
            measure.HalfPath = peakIndex < 0 ? 0.0 : layout.ToHalfPath(layout.AScanStart + peakIndex * layout.GetSamplePeriod());
            return measure;
        }
    }
}
