/*
 * Saves the encoder identifier chosen for each axis and, on Restore, sets each saved axis back
 * through its live choice value.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    class InspectionEncodersIdentifierRestorer : IStateRestorer
    {
        private readonly IObservableReadOnlyDictionary<EncoderAxis, IChoiceValue<EncoderIdentifier>> _inspectionEncoders;
        private readonly Dictionary<EncoderAxis, EncoderIdentifier> _inspectionEncodersToRestore = new Dictionary<EncoderAxis, EncoderIdentifier>();

        public InspectionEncodersIdentifierRestorer(IObservableReadOnlyDictionary<EncoderAxis, IChoiceValue<EncoderIdentifier>> inspectionEncoders)
        {
            if (inspectionEncoders == null)
            {
                throw new ArgumentNullException(nameof(inspectionEncoders));
            }

            _inspectionEncoders = inspectionEncoders;
            foreach (var item in inspectionEncoders)
            {
                // item.Value is the choice object and its Value the identifier, so the snapshot
                // holds identifiers, not the choice objects.
                _inspectionEncodersToRestore.Add(item.Key, item.Value.Value);
            }
        }

        public void Restore()
        {
            // Each saved axis is looked up in the live dictionary; an entry that is not a
            // ChoiceValue<EncoderIdentifier> is skipped silently by the null-conditional.
            foreach (var item in _inspectionEncodersToRestore)
            {
                (_inspectionEncoders[item.Key] as ChoiceValue<EncoderIdentifier>)?.SetValue(item.Value);
            }
        }
    }
}
