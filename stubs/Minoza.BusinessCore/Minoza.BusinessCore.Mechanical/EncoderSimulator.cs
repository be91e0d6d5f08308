// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// Keeps the simulation settings and the user defined encoder positions.
    /// </summary>
    public sealed class EncoderSimulator : IEncoderSimulator
    {
        private readonly Dictionary<EncoderIdentifier, double> _positions = new Dictionary<EncoderIdentifier, double>();

        /// <summary>
        /// How the encoder positions are simulated.
        /// </summary>
        public EncoderSimulationType SimulationType { get; private set; }

        /// <summary>
        /// The user defined encoder positions, in millimetres.
        /// </summary>
        public IReadOnlyDictionary<EncoderIdentifier, double> Positions => _positions;

        /// <inheritdoc/>
        public void SetEncoderSimulationType(EncoderSimulationType encoderSimulationType)
        {
            SimulationType = encoderSimulationType;
        }

        /// <inheritdoc/>
        public void SetEncoderPosition(EncoderIdentifier encoderIdentifier, double position)
        {
            _positions[encoderIdentifier] = position;
        }
    }
}
