/*
 * Copies one encoder's reading into an observable value. The constructor binds a destination value
 * to a business encoder identifier, and each Process call looks that identifier up in the
 * dictionary of current readings and pushes the matching value into the destination.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.Mechanical;
using BaseUtil.Net.Value;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderPositionProcess : IEncoderDataProcess
    {
        private readonly ObservableValue<double> _scanDestinationValue;
        private readonly BusinessCore.Mechanical.EncoderIdentifier _encoderIdentifier;

        public EncoderPositionProcess(ObservableValue<double> destinationValue, BusinessCore.Mechanical.EncoderIdentifier encoderIdentifier)
        {
            destinationValue.ThrowIfNull(nameof(destinationValue));
            encoderIdentifier.ThrowIfNull(nameof(encoderIdentifier));

            _scanDestinationValue = destinationValue;
            _encoderIdentifier = encoderIdentifier;
        }

        public void Process(IReadOnlyDictionary<BusinessCore.Mechanical.EncoderIdentifier, EncoderData> encoderDataCollection)
        {
            // When this identifier has no entry in the collection, the method returns early, so
            // the destination keeps whatever value it held before.
            if (!encoderDataCollection.TryGetValue(_encoderIdentifier, out var encoderData))
            {
                return;
            }

            var value = encoderData.Value;
            _scanDestinationValue.SetValue(value);
        }
    }
}
