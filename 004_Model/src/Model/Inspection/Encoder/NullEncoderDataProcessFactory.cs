/*
 * Supplies an encoder data process that does nothing. Create ignores every argument, including the
 * inspection type, identifier map and observable values, and returns one shared process whose
 * Process method leaves every value untouched.
 */
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Mechanical;
using System.Collections.Generic;

namespace Minoza.Model.Inspection.Encoder
{
    internal class NullEncoderDataProcessFactory : IEncoderDataProcessFactory
    {
        /// <summary>
        /// The no-op process has no state, so a single static instance is shared by all callers.
        /// </summary>
        private static readonly NullEncoderDataProcess NullProcess = new NullEncoderDataProcess();

        private class NullEncoderDataProcess : IEncoderDataProcess
        {
            public void Process(IReadOnlyDictionary<BusinessCore.Mechanical.EncoderIdentifier, Model.Inspection.Encoder.EncoderData> encoderDataCollection)
            {
            }
        }

        public IEncoderDataProcess Create(
            InspectionType inspectionType,
            IReadOnlyDictionary<EncoderAxis, IChoiceProperty<EncoderIdentifier>> encoderIdentifierMap,
            ObservableValue<double> scanTimeValue,
            ObservableValue<double> scanEncoderValue,
            ObservableValue<bool> isScanEncoderOutOfPatch,
            ObservableValue<double> indexEncoderValue,
            ObservableValue<bool> isIndexEncoderOutOfPatch)
        {
            // Returns the same instance for every inspection type and argument set, so callers see
            // no difference between calls.
            return NullProcess;
        }
    }
}
