/*
 * Mirrors one encoder's data-area flag into an observable out-of-patch value, which is true when
 * the reading lies outside the data area.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Data;
using BusinessEncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderDataToOutOfPatchAdapter : IEncoderDataProcess
    {
        private readonly ObservableValue<bool> _outOfPatch;
        private readonly BusinessEncoderIdentifier _encoderIdentifier;

        public EncoderDataToOutOfPatchAdapter(ObservableValue<bool> outOfPatch, BusinessEncoderIdentifier encoderIdentifier)
        {
            outOfPatch.ThrowIfNull(nameof(outOfPatch));
            encoderIdentifier.ThrowIfNull(nameof(encoderIdentifier));

            _outOfPatch = outOfPatch;
            _encoderIdentifier = encoderIdentifier;
        }

        /// <summary>
        /// A collection without this encoder's entry leaves the value untouched. Otherwise an
        /// inside-area value of true becomes out-of-patch false, and the reverse.
        /// </summary>
        public void Process(IReadOnlyDictionary<BusinessEncoderIdentifier, EncoderData> encoderDataCollection)
        {

            if (!encoderDataCollection.TryGetValue(_encoderIdentifier, out EncoderData encoderData))
            {
                return;
            }

            bool isInsideDataArea = encoderData.IsInsideDataArea;
            _outOfPatch.SetValue(!isInsideDataArea);
        }
    }
}
