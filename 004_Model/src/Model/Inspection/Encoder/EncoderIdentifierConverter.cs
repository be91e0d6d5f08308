/*
 * Translates encoder identifiers between the model numbering and the business numbering. The model
 * number is the business number plus one, and the Time identifier maps to TimeEncoderIdentifier in
 * both directions. Each direction keeps its own cache keyed by the source number, so converting
 * the same number again through one converter returns the identifier object created the first
 * time. The caches belong to each converter instance and are never cleared.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderIdentifierConverter : IConverter<EncoderIdentifier, BusinessCore.Mechanical.EncoderIdentifier>
    {
        private readonly Dictionary<uint, BusinessCore.Mechanical.EncoderIdentifier> _modelUintToBusinessId;
        private readonly Dictionary<uint, EncoderIdentifier> _businessUintToModelId;

        public BusinessCore.Mechanical.EncoderIdentifier Convert(EncoderIdentifier value)
        {
            // Time is matched before the numeric path, so it never goes through the offset.
            if (value == EncoderIdentifier.Time)
            {
                return BusinessCore.Mechanical.EncoderIdentifier.TimeEncoderIdentifier;
            }

            var valueToConvert = value.ToUint();
            if (_modelUintToBusinessId.TryGetValue(valueToConvert, out var value2))
            {
                return value2;
            }

            // Reverses the model offset, so model 3 becomes business 2.
            value2 = BusinessCore.Mechanical.EncoderIdentifier.Create((valueToConvert - 1));
            // Add cannot meet a duplicate key here, because TryGetValue has just failed for this
            // key.
            _modelUintToBusinessId.Add(valueToConvert, value2);
            return value2;
        }

        public EncoderIdentifier ConvertBack(BusinessCore.Mechanical.EncoderIdentifier value)
        {
            if (value == BusinessCore.Mechanical.EncoderIdentifier.TimeEncoderIdentifier)
            {
                return EncoderIdentifier.Time;
            }

            var valueToConvert = value.ToUint();
            if (_businessUintToModelId.TryGetValue(valueToConvert, out var value2))
            {
                return value2;
            }

            // Applies the model offset, so business 2 becomes model 3, which matches
            // Encoder.CreateEncoderIdentifier.
            value2 = new EncoderIdentifier(valueToConvert + 1);
            _businessUintToModelId.Add(valueToConvert, value2);
            return value2;
        }

        public EncoderIdentifierConverter()
        {
            _modelUintToBusinessId = new Dictionary<uint, BusinessCore.Mechanical.EncoderIdentifier>();
            _businessUintToModelId = new Dictionary<uint, EncoderIdentifier>();
        }
    }
}
