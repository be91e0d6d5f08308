// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// What the probe sits on, as the host tells the engine stand-in: a block of a sound velocity, seen through a wedge of a
    /// delay, with its reflectors. While it is set, the A-scans of the phased array and conventional groups show the echoes of
    /// its reflectors instead of one echo per gate.
    /// </summary>
    public sealed class CalibrationBlock
    {
        /// <summary>
        /// Creates a block.
        /// </summary>
        /// <param name="velocity">The sound velocity in the block, in metres per second.</param>
        /// <param name="wedgeDelay">The time the sound spends in the wedge, there and back, in seconds.</param>
        /// <param name="reflectors">The reflectors.</param>
        public CalibrationBlock(double velocity, double wedgeDelay, IEnumerable<Reflector> reflectors)
        {
            Velocity = velocity;
            WedgeDelay = wedgeDelay;
            Reflectors = new List<Reflector>(reflectors);
        }

        /// <summary>Gets the sound velocity in the block, in metres per second.</summary>
        public double Velocity { get; }

        /// <summary>Gets the time the sound spends in the wedge, there and back, in seconds.</summary>
        public double WedgeDelay { get; }

        /// <summary>Gets the reflectors.</summary>
        public IReadOnlyList<Reflector> Reflectors { get; }
    }
}
