// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The beam generation parameters common to every formation.
    /// </summary>
    public interface ICommonBeamGenerationParameters
    {
        /// <summary>
        /// The formation the parameters generate.
        /// </summary>
        FormationType BeamFormationType { get; }

        /// <summary>
        /// The specimen the beams go into.
        /// </summary>
        ISpecimen Specimen { get; }
    }
}
