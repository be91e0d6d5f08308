/*
 * Turns a business choice of encoder identifiers into a model choice property, translating each
 * option through an EncoderIdentifierConverter. Only ConvertBack works; Convert always throws
 * NotSupportedException.
 */
using Minoza.Model.Tool;
using BaseUtil.Net;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderIdentifierChoiceConverter : BaseUtil.Net.IConverter<IChoiceProperty<EncoderIdentifier>, IChoiceValue<BusinessCore.Mechanical.EncoderIdentifier>>
    {
        public IChoiceValue<BusinessCore.Mechanical.EncoderIdentifier> Convert(IChoiceProperty<EncoderIdentifier> value)
        {
            throw new System.NotSupportedException("Cannot convert IChoiceproperty to IChoiceValue.");
        }

        public IChoiceProperty<EncoderIdentifier> ConvertBack(IChoiceValue<BusinessCore.Mechanical.EncoderIdentifier> value)
        {
            // A new converter per call gives each built property its own identifier cache.
            var converter = new EncoderIdentifierConverter();
            // Like the encoder settings, the choice becomes externally read-only while the state
            // machine is in the analysis state.
            return PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Mechanical.EncoderIdentifier, EncoderIdentifier>(null, "ConvertBack")
                                               .SetSourceValue(value)
                                               .SetConverter(converter)
                                               .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                                               .BuildResult();
        }
    }
}
