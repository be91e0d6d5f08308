/*
 * Creates an encoder data process for an inspection type. It takes the encoder chosen for each
 * axis, plus observable values for scan time, for scan and index encoder positions, and for their
 * out-of-patch flags.
 */
using System.Collections.Generic;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Inspection.Encoder
{
    public interface IEncoderDataProcessFactory
    {
        IEncoderDataProcess Create(InspectionType inspectionType, IReadOnlyDictionary<EncoderAxis, IChoiceProperty<EncoderIdentifier>> encoderIdentifierMap, ObservableValue<double> scanTimeValue, ObservableValue<double> scanEncoderValue, ObservableValue<bool> isScanEncoderOutOfPatch, ObservableValue<double> indexEncoderValue, ObservableValue<bool> isIndexEncoderOutOfPatch);
    }
}
