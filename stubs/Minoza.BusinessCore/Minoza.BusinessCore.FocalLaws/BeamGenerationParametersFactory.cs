// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// Creates default beam generation parameters of phased array formations.
    /// </summary>
    public sealed class BeamGenerationParametersFactory : IBeamGenerationParametersFactory
    {
        private readonly ISpecimen _specimen;

        /// <summary>
        /// Creates a factory of parameters into the given specimen.
        /// </summary>
        public BeamGenerationParametersFactory(ISpecimen specimen)
        {
            _specimen = specimen;
        }

        /// <summary>
        /// Default parameters of a sectorial formation.
        /// </summary>
        public ISectorialBeamGenerationParameters CreateSectorialBeamGenerationParameters()
        {
            return new SectorialBeamGenerationParameters(_specimen);
        }

        /// <summary>
        /// Default parameters of a linear formation of the given type.
        /// </summary>
        public ILinearBeamGenerationParameters CreateLinearBeamGenerationParameters(FormationType formationType)
        {
            return new LinearBeamGenerationParameters(formationType, _specimen);
        }

        /// <summary>
        /// Default parameters of a compound formation.
        /// </summary>
        public ICompoundBeamGenerationParameters CreateCompoundBeamGenerationParameters()
        {
            return new CompoundBeamGenerationParameters(_specimen);
        }
    }
}
