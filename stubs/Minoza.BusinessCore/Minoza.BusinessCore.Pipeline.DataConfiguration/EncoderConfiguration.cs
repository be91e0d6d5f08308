// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Mechanical;

namespace Minoza.BusinessCore.Pipeline.DataConfiguration
{
    /// <summary>
    /// Which encoder readings a data configuration produces.
    /// </summary>
    public class EncoderConfiguration
    {
        private readonly List<EncoderIdentifier> _identifiers = new List<EncoderIdentifier>();

        /// <summary>Gets or sets the encoding the encoders belong to.</summary>
        public IEncoding Encoding { get; set; }

        /// <summary>Gets or sets the data area the readings are checked against.</summary>
        public IDataArea DataArea { get; set; }

        /// <summary>Gets or sets whether the readings are for an encoder calibration.</summary>
        public bool IsCalibrationEncoder { get; set; }

        /// <summary>Gets whether the encoders of the inspection axes are read.</summary>
        public bool IncludesInspectionEncoders { get; private set; }

        /// <summary>Gets the encoders read besides those of the inspection axes.</summary>
        public IReadOnlyList<EncoderIdentifier> Identifiers => _identifiers;

        /// <summary>
        /// Reads the encoders of the inspection axes.
        /// </summary>
        public void AddInspectionEncoders()
        {
            IncludesInspectionEncoders = true;
        }

        /// <summary>
        /// Reads an encoder.
        /// </summary>
        /// <param name="identifier">The encoder.</param>
        public void AddIdentifier(EncoderIdentifier identifier)
        {
            if (!_identifiers.Contains(identifier))
            {
                _identifiers.Add(identifier);
            }
        }
    }
}
