/*
 * Builds boundary-and-resolution pairs, one for the scan axis and one for the volumetric index
 * axis.
 */
namespace Minoza.Model.Position.Boundary
{
    internal interface IAxisBoundaryAndResolutionFactory
    {
        IAxisBoundaryAndResolution CreateForScanAxis();

        IAxisBoundaryAndResolution CreateForVolumetricIndexAxis();
    }
}
