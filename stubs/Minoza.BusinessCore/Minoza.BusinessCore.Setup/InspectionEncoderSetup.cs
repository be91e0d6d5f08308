// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Mechanical;

namespace Minoza.BusinessCore.Setup
{
    /// <summary>
    /// The encoder that drives one inspection axis.
    /// </summary>
    public class InspectionEncoderSetup
    {
        /// <summary>
        /// Gets or sets the identifier of the encoder (the time encoder when the axis follows time).
        /// </summary>
        public EncoderIdentifier EncoderIdentifier { get; set; }
    }
}
