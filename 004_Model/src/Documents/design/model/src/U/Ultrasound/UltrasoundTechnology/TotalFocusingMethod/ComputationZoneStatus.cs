/*
 * Immutable model-side copy of a business computation zone status, taken once at construction. The
 * zone type is converted through ModelEnumsConverter, while the error message and the partial-zone
 * minimum and maximum indices are copied unchanged.
 */
using Minoza.BusinessCore.FullMatrixCapture;
using BaseUtil.Net.Value.Data;
using Minoza.Model.Tool.Converter;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    internal struct ComputationZoneStatus : IComputationZoneStatus
    {
        /// <inheritdoc />
        public ZoneStatusType Type { get; }

        /// <inheritdoc />
        public string ErrorMessage { get; }

        /// <inheritdoc />
        public NumericValueData<double> PartialZoneMinIndex { get; }

        /// <inheritdoc />
        public NumericValueData<double> PartialZoneMaxIndex { get; }

        /// <summary>
        /// A null business status throws NullReferenceException.
        /// </summary>
        public ComputationZoneStatus(Minoza.BusinessCore.FullMatrixCapture.IComputationZoneStatus businessStatus)
        {
            Type = ModelEnumsConverter.Convert(businessStatus.Type);
            ErrorMessage = businessStatus.ErrorMessage;
            PartialZoneMinIndex = businessStatus.PartialZoneMinIndex;
            PartialZoneMaxIndex = businessStatus.PartialZoneMaxIndex;
        }
    }
}
