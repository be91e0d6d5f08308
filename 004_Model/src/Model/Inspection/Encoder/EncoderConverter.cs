/*
 * Converts only from business to model, wrapping a business encoder in a new model Encoder. The
 * model-to-business direction throws NotSupportedException.
 */
using BaseUtil.Net;
using BaseUtil.Net.Utilities;
using Minoza.Model.Tool;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderConverter : IConverter<IEncoder, BusinessCore.Mechanical.IEncoder>
    {
        public BusinessCore.Mechanical.IEncoder Convert(IEncoder value)
        {
            throw new System.NotSupportedException("Cannot convert IEncoder from model to business.");
        }

        public IEncoder ConvertBack(BusinessCore.Mechanical.IEncoder value)
        {
            // Each call creates a fresh wrapper with its own properties, even for the same
            // business encoder.
            return new Encoder(value);
        }
    }
}
