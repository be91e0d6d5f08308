// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Converts positions between the part surface (scan, index, depth) and the part volume, in metres.
    /// </summary>
    public interface IVolumetricPositionConverter
    {
        /// <summary>
        /// The volume position of a surface position.
        /// </summary>
        Point ConvertToVolumetricPoint(Point point);

        /// <summary>
        /// The surface position of a volume position.
        /// </summary>
        Point ConvertToSurfacePoint(Point volumetricPoint);
    }
}
