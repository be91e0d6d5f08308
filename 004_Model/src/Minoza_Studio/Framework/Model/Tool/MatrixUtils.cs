/*
 * Builds a uniform scale matrix that converts lengths from the given unit to the current display
 * distance unit in Units.Instance.
 */
using FoundationCLI.Geometry3D;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Tool
{
    public static class MatrixUtils
    {
        public static TransformationMatrix CreateDisplayUnitTransformationMatrix(UnitType unitTypeFrom)
        {
            var scaleFactor = UnitUtils.GetConversionFactor(unitTypeFrom, Units.Instance.DistanceUnitType.Value);
            return TransformationMatrix.CreateScale(new Vector(scaleFactor, scaleFactor, scaleFactor));
        }
    }
}
