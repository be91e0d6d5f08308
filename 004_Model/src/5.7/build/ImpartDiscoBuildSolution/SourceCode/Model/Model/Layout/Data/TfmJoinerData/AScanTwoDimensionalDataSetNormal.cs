/*
 * Builds the normal A-scan data set. It wraps the business A-scan's positions in a read-only list,
 * pairs it with a normal position accessor, and passes both to the base class's Initialize.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    internal class AScanTwoDimensionalDataSetNormal : AScanTwoDimensionalDataSet
    {
        public AScanTwoDimensionalDataSetNormal(int id,
                                                Color displayColor,
                                                IAScan businessAScan,
                                                float percentageMode)
            : base(id, displayColor, businessAScan, percentageMode)
        {
            // The same list object becomes both the accessor's absolute values and the data passed
            // to Initialize, so both read the same source.
            var businessAScanPositionReadonlyList = new BusinessAScanPositionReadonlyList(businessAScan);
            var positionAccessor = new AScanPositionAccessorNormal(businessAScanPositionReadonlyList, businessAScan);

            Initialize(businessAScanPositionReadonlyList, positionAccessor);
        }
    }
}
