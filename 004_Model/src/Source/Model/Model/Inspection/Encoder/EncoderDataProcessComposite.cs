/*
 * Runs every contained encoder data process in list order, passing each one the same reading
 * collection; an empty composite does nothing.
 */
using System.Collections.Generic;
using Minoza.BusinessCore.Data;
using BusinessEncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderDataProcessComposite : List<IEncoderDataProcess>, IEncoderDataProcess
    {
        public void Process(IReadOnlyDictionary<BusinessEncoderIdentifier,EncoderData> encoderDataCollection)
        {
            foreach (var encoderDataProcess in this)
            {
                encoderDataProcess.Process(encoderDataCollection);
            }
        }
    }
}
