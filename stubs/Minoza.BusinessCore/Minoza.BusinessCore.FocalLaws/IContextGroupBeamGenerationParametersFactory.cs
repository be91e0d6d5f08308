// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// Creates the beam generation parameters of a group: the group's own when they are of the asked formation,
    /// new ones otherwise.
    /// </summary>
    public interface IContextGroupBeamGenerationParametersFactory : IBeamGenerationParametersFactory
    {
        /// <summary>
        /// The group the next parameters are for.
        /// </summary>
        void SetContextGroup(IContextGroup group);

        /// <summary>
        /// A copy of the group's parameters of a phased array formation (defaults when the group has none of that formation).
        /// </summary>
        ICommonBeamGenerationParameters CreatePaBeamGenerationParameters(FormationType formationType);

        /// <summary>
        /// New parameters of the group's formation, from its current ones.
        /// </summary>
        ICommonBeamGenerationParameters RecreateBeamGenerationParameters();

        /// <summary>
        /// Parameters of a custom formation whose beams are read from a focal law file.
        /// </summary>
        ICommonBeamGenerationParameters CreateCustomBeamGenerationParameters(string lawFilePath);
    }
}
