// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// Generates the beams (focal laws) of a group from its beam generation parameters.
    /// </summary>
    public interface IBeamGenerator
    {
        /// <summary>
        /// Calculates the focal laws of the parameters; checks their number against the instrument's when asked.
        /// </summary>
        void Calculate(ICommonBeamGenerationParameters parameters, bool checkLawQuantity);

        /// <summary>
        /// Configures a group with the parameters and the beams they generate.
        /// </summary>
        void Configure(ICommonBeamGenerationParameters parameters, IPhasedArrayConventionalContextGroup group);
    }
}
