/*
 * Processes encoder data given as a read-only map from encoder identifier to data.
 */
using System.Collections.Generic;

namespace Minoza.Model.Inspection.Encoder
{
    public interface IEncoderDataProcess
    {
        void Process(IReadOnlyDictionary<Minoza.BusinessCore.Mechanical.EncoderIdentifier, EncoderData> encoderDataCollection);
    }
}
