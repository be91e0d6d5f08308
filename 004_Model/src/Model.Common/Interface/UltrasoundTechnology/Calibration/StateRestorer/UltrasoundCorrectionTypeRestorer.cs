/*
 * Captures the current value of an ultrasound correction type property and assigns it back on
 * Restore; the constructor throws ArgumentNullException for a null property.
 */
using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    class UltrasoundCorrectionTypePropertyRestorer : IStateRestorer
    {
        private readonly IValueProperty<UltrasoundCorrectionType> _ultrasoundCorrectionTypeProperty;
        private readonly UltrasoundCorrectionType _ultrasoundCorrectionTypePropertyId;

        public UltrasoundCorrectionTypePropertyRestorer(IValueProperty<UltrasoundCorrectionType> ultrasoundCorrectionTypeProperty)
        {
            if (ultrasoundCorrectionTypeProperty == null)
            {
                throw new ArgumentNullException(nameof(ultrasoundCorrectionTypeProperty));
            }

            _ultrasoundCorrectionTypeProperty = ultrasoundCorrectionTypeProperty;
            // The field _ultrasoundCorrectionTypePropertyId receives the property's value at this
            // moment, and Restore assigns exactly that value.
            _ultrasoundCorrectionTypePropertyId = _ultrasoundCorrectionTypeProperty.Value;
        }

        public void Restore()
        {
            // Any change made to the property after construction is overwritten here.
            _ultrasoundCorrectionTypeProperty.Value = _ultrasoundCorrectionTypePropertyId;
        }
    }  
}
