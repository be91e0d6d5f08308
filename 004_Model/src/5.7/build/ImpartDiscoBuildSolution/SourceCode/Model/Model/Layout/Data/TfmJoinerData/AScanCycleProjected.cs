/*
 * Supplies the projected A-scan cycle variant, which carries four formation and ultrasound
 * settings so that every curve it creates can project positions. The constructor stores the
 * properties; the curve factory hands the same instances to each new projected data set. All
 * curves from one cycle therefore share these settings and follow their changes together.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Data
{
    internal class AScanCycleProjected : AScanCycle
    {
        /// <summary>
        /// These four properties are only held and passed on here; they are stored as given,
        /// without null checks, which happen later in the position accessor.
        /// </summary>
        private readonly INumericProperty<double> _formationStart;
        private readonly INumericProperty<double> _formationRange;
        private readonly IChoiceProperty<UltrasoundCorrectionType> _correctionType;
        private readonly INumericProperty<double> _velocity;

        public AScanCycleProjected(float percentageMode,
                                   INumericProperty<double> formationStart,
                                   INumericProperty<double> formationRange,
                                   IChoiceProperty<UltrasoundCorrectionType> correctionType,
                                   INumericProperty<double> velocity) : base(percentageMode)
        {
            _formationStart = formationStart;
            _formationRange = formationRange;
            _correctionType = correctionType;
            _velocity = velocity;
        }

        /// <summary>
        /// Unlike the normal variant, each curve built here also receives the cycle's formation
        /// start, range, correction type and velocity.
        /// </summary>
        protected override AScanTwoDimensionalDataSet CreateCurve(int id, 
                                                                  Color displayColor, 
                                                                  IAScan ascan, 
                                                                  float percentageMode)
        {
            return new AScanTwoDimensionalDataSetProjected(id,
                                                           displayColor,
                                                           ascan,
                                                           percentageMode,
                                                           _formationStart,
                                                           _formationRange,
                                                           _correctionType,
                                                           _velocity);
        }
    }
}
