/*
 * Supplies the plain A-scan cycle variant: its curve factory override builds a normal data set
 * from each A-scan, using no formation or velocity settings.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;

namespace Minoza.Model.Layout.Data
{
    internal class AScanCycleNormal : AScanCycle
    {
        public AScanCycleNormal(float percentageMode) : base(percentageMode)
        {
        }

        /// <summary>
        /// The base class declares this factory hook; this override ignores no argument and adds
        /// none, passing all four values straight through.
        /// </summary>
        protected override AScanTwoDimensionalDataSet CreateCurve(int id, 
                                                                  Color displayColor, 
                                                                  IAScan ascan, 
                                                                  float percentageMode)
        {
            return new AScanTwoDimensionalDataSetNormal(id,
                                                        displayColor,
                                                        ascan,
                                                        percentageMode);
        }
    }
}
