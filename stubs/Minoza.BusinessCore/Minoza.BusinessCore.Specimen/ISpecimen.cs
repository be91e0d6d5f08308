// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The inspected part: its type and the part of that type.
    /// </summary>
    public interface ISpecimen
    {
        /// <summary>
        /// The type of the part.
        /// </summary>
        IChoiceValue<PartType> PartType { get; }

        /// <summary>
        /// The plate, or null when the part is not a plate.
        /// </summary>
        IPlate Plate { get; }

        /// <summary>
        /// The pipe, or null when the part is not a pipe.
        /// </summary>
        IPipe Pipe { get; }

        /// <summary>
        /// The bar, or null when the part is not a bar.
        /// </summary>
        IBar Bar { get; }

        /// <summary>
        /// Gets or sets whether a pipe is shown unrolled as a plate.
        /// </summary>
        bool IsPlateForPipe { get; set; }

        /// <summary>
        /// Converts positions between the surface and the volume of the part.
        /// </summary>
        IVolumetricPositionConverter VolumetricPositionConverter { get; }

        /// <summary>
        /// Builds materials for the parts.
        /// </summary>
        IMaterialClassBuilder MaterialClassBuilder { get; }

        /// <summary>
        /// Whether a round part is scanned along its axis.
        /// </summary>
        bool IsAxial();

        /// <summary>
        /// The surface length a defect at <paramref name="depth"/> spans between two scan positions, all in metres.
        /// </summary>
        double GetDefectSurfaceAtDepthBetweenPoints(float depth, double scanReference, double scanMeasure);

        /// <summary>
        /// Creates an independent copy of the specimen.
        /// </summary>
        ISpecimen Clone();
    }
}
