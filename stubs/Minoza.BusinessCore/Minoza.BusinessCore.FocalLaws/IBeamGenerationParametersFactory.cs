// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// Creates beam generation parameters of phased array formations.
    /// </summary>
    public interface IBeamGenerationParametersFactory
    {
        /// <summary>
        /// Parameters of a sectorial formation.
        /// </summary>
        ISectorialBeamGenerationParameters CreateSectorialBeamGenerationParameters();

        /// <summary>
        /// Parameters of a linear formation of the given type.
        /// </summary>
        ILinearBeamGenerationParameters CreateLinearBeamGenerationParameters(FormationType formationType);

        /// <summary>
        /// Parameters of a compound formation.
        /// </summary>
        ICompoundBeamGenerationParameters CreateCompoundBeamGenerationParameters();
    }
}
