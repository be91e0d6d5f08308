/*
 * Remembers the inspection type held by the given choice value at construction and writes it back
 * on Restore; a null argument throws ArgumentNullException.
 */
using System;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    class InspectionTypeRestorer : IStateRestorer
    {
        private readonly IChoiceValue<InspectionType> _inspectionTypeProperty;
        private readonly InspectionType _inspectionTypeToRestore;

        public InspectionTypeRestorer(IChoiceValue<InspectionType> inspectionTypeProperty)
        {
            if (inspectionTypeProperty == null)
            {
                throw new ArgumentNullException(nameof(inspectionTypeProperty));
            }

            _inspectionTypeProperty = inspectionTypeProperty;
            _inspectionTypeToRestore = inspectionTypeProperty.Value;
        }

        public void Restore()
        {
            // Restore can be called more than once; every call writes the same captured type.
            _inspectionTypeProperty.Value = _inspectionTypeToRestore;
        }
    }
}
