// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore.InspectionToScan.Converter.Envelope
{
    /// <summary>
    /// Keeps the lowest and highest value of each sample over the cycles, until it is cleared.
    /// </summary>
    public sealed class EnvelopeAccumulator
    {
        private float[] _lower = new float[0];
        private float[] _upper = new float[0];
        private int _clearCount = -1;

        /// <summary>Gets the lowest values.</summary>
        public float[] Lower => _lower;

        /// <summary>Gets the highest values.</summary>
        public float[] Upper => _upper;

        /// <summary>
        /// Adds the values of a cycle.
        /// </summary>
        /// <param name="values">The values.</param>
        /// <param name="clearCount">How many times the envelope was asked to clear; a new count restarts it.</param>
        public void Add(float[] values, int clearCount)
        {
            if (clearCount != _clearCount || values.Length != _lower.Length)
            {
                _clearCount = clearCount;
                _lower = (float[])values.Clone();
                _upper = (float[])values.Clone();
                return;
            }

            for (int index = 0; index < values.Length; index++)
            {
                _lower[index] = Math.Min(_lower[index], values[index]);
                _upper[index] = Math.Max(_upper[index], values[index]);
            }
        }
    }
}
