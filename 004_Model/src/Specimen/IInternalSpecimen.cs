/*
 * Internal specimen. It converts points between surface and volumetric coordinates, with one
 * volumetric form in meters. It also applies and extracts a specimen setup, and gives a defect
 * surface at one depth between two scan cursors.
 */
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;
using Minoza.Model.Setup;

namespace Minoza.Model.Specimen
{
    public interface IInternalSpecimen : ISpecimen
    {
        IInternalPlate InternalPlate { get; }

        Point ConvertToVolumetricPoint(Point point);

        Point ConvertToVolumetricPointInMeters(Point point);

        Point ConvertToSurfacePoint(Point volumetricPoint);

        void ApplySetup(SpecimenSetup setup);

        SpecimenSetup ExtractSetup();

        /// <summary>
        /// Depth is a float in meters, while the two cursors are passed as double numeric
        /// properties.
        /// </summary>
        double GetDefectSurfaceAtDepthBetweenCursors(float depthInMeters, INumericProperty<double> scanReference, INumericProperty<double> scanMeasure);
    }
}
