// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Creates specimens with default dimensions and material.
    /// </summary>
    public interface ISpecimenFactory
    {
        /// <summary>
        /// Creates a plate specimen.
        /// </summary>
        ISpecimen CreateDefaultPlate();

        /// <summary>
        /// Creates a pipe specimen.
        /// </summary>
        ISpecimen CreateDefaultPipe();

        /// <summary>
        /// Creates a bar specimen.
        /// </summary>
        ISpecimen CreateDefaultBar();
    }
}
