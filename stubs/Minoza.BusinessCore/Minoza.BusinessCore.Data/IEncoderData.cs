// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Mechanical;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The reading of an encoder in a cycle.
    /// </summary>
    public interface IEncoderData
    {
        /// <summary>Gets the encoder.</summary>
        EncoderIdentifier Identifier { get; }

        /// <summary>Gets the unit of the position.</summary>
        UnitType Unit { get; }

        /// <summary>Gets the position.</summary>
        double Value { get; }

        /// <summary>Gets the raw position, in encoder steps.</summary>
        int RawEncoderPosition { get; }

        /// <summary>Gets whether the position lies inside the data area.</summary>
        bool IsInsideDataArea { get; }
    }
}
