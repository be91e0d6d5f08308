/*
 * Builds the process that routes encoder readings into observable scan and index values for an
 * inspection. The scan encoder chosen in the identifier map decides the shape. The time encoder
 * gets a single position process that feeds the scan time value. Any other encoder gets a
 * composite holding an out-of-patch adapter and a position process, plus a second such pair for
 * the index encoder in multi-track inspections. Model identifiers are turned into business
 * identifiers by a converter kept for the factory's lifetime.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Inspection.Encoder;
using BusinessEncoderIdentifier = Minoza.BusinessCore.Mechanical.EncoderIdentifier;

namespace Minoza.Model.Inspection.Encoder
{
    internal class EncoderDataProcessFactory : IEncoderDataProcessFactory
    {
        private readonly EncoderIdentifierConverter _encoderIdentifierConverter;

        public EncoderDataProcessFactory()
        {
            _encoderIdentifierConverter = new EncoderIdentifierConverter();
        }

        /// <summary>
        /// The map must hold a Scan entry, and an Index entry for MultiTrack, or these lookups
        /// fail. Example: a MultiTrack inspection whose scan axis is the time encoder still returns
        /// only the time process, so the index and out-of-patch values are never fed.
        /// </summary>
        public IEncoderDataProcess Create(
            InspectionType inspectionType,
            IReadOnlyDictionary<EncoderAxis, IChoiceProperty<EncoderIdentifier>> encoderIdentifierMap,
            ObservableValue<double> scanTimeValue,
            ObservableValue<double> scanEncoderValue,
            ObservableValue<bool> isScanEncoderOutOfPatch,
            ObservableValue<double> indexEncoderValue,
            ObservableValue<bool> isIndexEncoderOutOfPatch)
        {
            EncoderIdentifier modelScanEncoderIdentifier = encoderIdentifierMap[EncoderAxis.Scan].Value;
            BusinessEncoderIdentifier scanEncoderIdentifier = _encoderIdentifierConverter.Convert(modelScanEncoderIdentifier);
            BusinessEncoderIdentifier businessTimeEncoderIdentifier = BusinessEncoderIdentifier.TimeEncoderIdentifier;
            bool isTimeProcess = (scanEncoderIdentifier == businessTimeEncoderIdentifier);
            if (isTimeProcess)
            {
                return CreateTimeProcess(scanEncoderIdentifier, scanTimeValue);
            }

            var encoderDataProcess = new EncoderDataProcessComposite();
            CreateEncoderProcess(encoderDataProcess, scanEncoderIdentifier, scanEncoderValue, isScanEncoderOutOfPatch);

            bool hasIndexEncoderProcess = (inspectionType == InspectionType.MultiTrack);
            if (hasIndexEncoderProcess)
            {
                EncoderIdentifier modelIndexEncoderIdentifer = encoderIdentifierMap[EncoderAxis.Index].Value;
                BusinessEncoderIdentifier businessEncoderIdentifier = _encoderIdentifierConverter.Convert(modelIndexEncoderIdentifer);
                CreateEncoderProcess(encoderDataProcess, businessEncoderIdentifier, indexEncoderValue, isIndexEncoderOutOfPatch);
            }

            return encoderDataProcess;
        }

        private static IEncoderDataProcess CreateTimeProcess(BusinessEncoderIdentifier scanEncoderIdentifier, ObservableValue<double> scanTimeValue)
        {
            var encoderPositionProcess = new EncoderPositionProcess(scanTimeValue, scanEncoderIdentifier);
            return encoderPositionProcess;
        }

        /// <summary>
        /// Adds the out-of-patch adapter before the position process, so on each reading the
        /// composite sets this encoder's patch flag before its position.
        /// </summary>
        private static void CreateEncoderProcess(
            EncoderDataProcessComposite processComposite,
            BusinessEncoderIdentifier encoderIdentifier,
            ObservableValue<double> encoderValue,
            ObservableValue<bool> isEncoderOutOfPatch)
        {
            var isEncoderOutOfPatchProcess = new EncoderDataToOutOfPatchAdapter(isEncoderOutOfPatch, encoderIdentifier);
            var encoderPositionProcess = new EncoderPositionProcess(encoderValue, encoderIdentifier);
            processComposite.Add(isEncoderOutOfPatchProcess);
            processComposite.Add(encoderPositionProcess);
        }
    }
}
