/*
 * Pairs an axis's value boundary with its resolution, both as doubles.
 */
using BaseUtil.Net.Value;

namespace Minoza.Model.Position.Boundary
{
    internal interface IAxisBoundaryAndResolution
    {
        Boundary<double> Boundary { get; }

        Resolution<double> Resolution { get; }
    }
}
