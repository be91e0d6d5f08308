/*
 * Converts ultrasound times in seconds to distances. Absolute positions have the wedge delay and a
 * per-context beam delay removed first, while intervals are converted directly.
 */
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using UltrasoundFoundation.Unit;

namespace Minoza.Model.Tool
{
    internal class SecondToDistanceConverter : IPositionConverter
    {
        private readonly UltrasoundUnitConverter<double> _unitConverter;
        private readonly double _wedgeDelay;
        private readonly Dictionary<int, double> _beamDelays;

        public SecondToDistanceConverter(UltrasoundUnitConverter<double> converter, double wedgeDelay, Dictionary<int, double> beamDelays)
        {
            AdjustSourceUnitIfNeeded(converter);
            _unitConverter = converter;
            _wedgeDelay = wedgeDelay;
            _beamDelays = beamDelays;
        }

        /// <summary>
        /// Sets Time as the converter's source unit, leaving it untouched when it already is Time.
        /// </summary>
        private void AdjustSourceUnitIfNeeded(UltrasoundUnitConverter<double> converter)
        {
            if (converter.SourceUnit == UnitType.Time)
            {
                return;
            }

            converter.SourceUnit = UnitType.Time;
        }

        public float TimePositionToDistance(float timePositionInSecond, int contextId)
        {
            // Example: 12e-6 s with a 2e-6 s wedge delay and a 1e-6 s beam delay converts 9e-6 s.
            // A contextId missing from beamDelays throws KeyNotFoundException.
            double virtualBeamDelay = _wedgeDelay + _beamDelays[contextId];
            var result = timePositionInSecond - virtualBeamDelay;
            var transDistance = (float)_unitConverter.Convert(result);

            return transDistance;
        }

        /// <summary>
        /// No delays are removed here, since an interval is a difference of two times and the
        /// delays cancel out.
        /// </summary>
        public float TimeIntervalToLength(float timePositionInSecond)
        {
            var result = (float)_unitConverter.Convert(timePositionInSecond);

            return result;
        }

        /// <summary>
        /// Changes the angle on the held converter, so it applies to every later conversion.
        /// </summary>
        public void SetAngle(double angle)
        {
            _unitConverter.Angle = angle;
        }
    }
}
