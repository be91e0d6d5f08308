/*
 * Maps a business-layer volume position to the model's VolumePosition by scaling Depth, Index and
 * Scan through the shared UnitSystemConverter, so the result uses whatever distance unit is
 * current at the time of the call.
 */
using Minoza.Model.Data;

namespace Minoza.Model.Tool.Converter
{
    internal class VolumePositionUnitConverter
    {
        private readonly UnitSystemConverter _unitSystemConverter;

        public VolumePositionUnitConverter(UnitSystemConverter unitSystemConverter)
        {
            _unitSystemConverter = unitSystemConverter;
        }

        /// <summary>
        /// Each call builds a new object, and earlier results are not rescaled when the unit later
        /// changes.
        /// </summary>
        public VolumePosition Convert(BusinessCore.Data.VolumePosition businessVolumePosition)
        {
            return new VolumePosition
            {
                Depth = _unitSystemConverter.ScalePosition(businessVolumePosition.Depth),
                Index = _unitSystemConverter.ScalePosition(businessVolumePosition.Index),
                Scan = _unitSystemConverter.ScalePosition(businessVolumePosition.Scan)
            };
        }
    }
}
