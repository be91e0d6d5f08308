namespace Minoza.Model.Position
{
    using BaseUtil.Net.Unit;
    using Minoza.Model.UltrasoundTechnology;
    using System;
    using UltrasoundFoundation;
    using UltrasoundFoundation.Unit;

    /// <summary>
    /// Provides unit conversions of a value in an ultrasound context
    /// including PathCorrectionType and AngleCorrectionType
    /// </summary>
    public class UltrasoundUnitConverterRebounded : UltrasoundUnitConverter<double>
    {
        /// <summary>
        /// Rebound division
        /// </summary>
        private readonly double _rebound;

        /// <summary>
        /// Initializes a new instance of the <see cref="UltrasoundUnitConverterRebounded"/> class.
        /// </summary>
        /// <param name="sourceUnit">Source-unit of the value given in the <see cref="Convert"/> function.</param>
        /// <param name="sourcePathCorrection">Source PathCorrectionType.</param>
        /// <param name="sourceAngleCorrection">Source AngleCorrectionType.</param>
        /// <param name="targetUnit">Target-unit of the value returned from the <see cref="Convert"/> function.</param>
        /// <param name="targetPathCorrection">Target PathCorrectionType.</param>
        /// <param name="targetAngleCorrection">Target AngleCorrectionType.</param>
        /// <param name="velocity">Material velocity.</param>
        /// <param name="velocityUnit">Velocity unit</param>
        /// <param name="angle">Wedge angle.</param>
        /// <param name="angleUnit">Angle unit</param>
        /// <param name="rebound">Material rebound.</param>
        /// <param name="reboundUnit">Rebound unit</param>
        public UltrasoundUnitConverterRebounded(
            UnitType sourceUnit, PathCorrectionType sourcePathCorrection, AngleCorrectionType sourceAngleCorrection,
            UnitType targetUnit, PathCorrectionType targetPathCorrection, AngleCorrectionType targetAngleCorrection,
            double velocity, UnitType velocityUnit, double angle, UnitType angleUnit, double rebound, UnitType reboundUnit)
                : base(
                    sourceUnit, sourcePathCorrection, sourceAngleCorrection, targetUnit, targetPathCorrection,
                    targetAngleCorrection, velocity, velocityUnit, angle, angleUnit)
        {
            // Rebound must be converted in target unit to facilitate computation
            this._rebound = UnitUtils.Convert(rebound, reboundUnit, targetUnit);
        }

        /// <summary>
        /// This function converts a value to a target value.
        /// </summary>
        /// <param name="value">Value from source</param>
        /// <returns>Converted to destination unit</returns>
        public new double Convert(double value)
        {
            // Get depth value in the target unit simulating infinite rebound
            var result = base.Convert(value);

            // Odd bounce counts are mirrored back from the rebound surface
            return (int)Math.Floor(result / this._rebound) % 2 != 0 ? (this._rebound - (result % this._rebound)) : result % this._rebound;
        }

        /// <summary>
        /// This function converts back a value from target value.
        /// </summary>
        /// <param name="value">Value from target</param>
        /// <returns>Converted to source unit</returns>
        public new double ConvertBack(double value)
        {
            // When working with rebound, we cannot know what kind of bounce have been provided,
            // so just compute the conversion in the depth direction.
            return base.ConvertBack(value);
        }
    }
}
