/*
 * Builds the projected A-scan data set. It wraps the business A-scan positions in a read-only
 * list, pairs it with a projected position accessor driven by the formation start, range,
 * correction type and velocity, and passes both to the base class's Initialize.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Data
{
    internal class AScanTwoDimensionalDataSetProjected : AScanTwoDimensionalDataSet
    {
        public AScanTwoDimensionalDataSetProjected(int id,
                                                   Color displayColor,
                                                   IAScan businessAScan,
                                                   float percentageMode,
                                                   INumericProperty<double> formationStart,
                                                   INumericProperty<double> formationRange,
                                                   IChoiceProperty<UltrasoundCorrectionType> correctionType,
                                                   INumericProperty<double> velocity)
            : base(id, displayColor, businessAScan, percentageMode)
        {
            // Shared by the accessor and Initialize, so the accessor's relative values are ratios
            // of exactly these positions.
            var businessAScanPositionReadonlyList = new BusinessAScanPositionReadonlyList(businessAScan);

            // The accessor validates its arguments and throws if start and range units differ, so
            // a mismatched pair fails here during construction.
            var positionAccessor = new AScanPositionAccessorProjected(businessAScanPositionReadonlyList,
                                                                      businessAScan,
                                                                      formationStart,
                                                                      formationRange,
                                                                      correctionType,
                                                                      velocity);

            // Initialize is called only after the base constructor has run, and the accessor needs
            // the A-scan, so it cannot be built in the base call.
            Initialize(businessAScanPositionReadonlyList, positionAccessor);
        }
    }
}
