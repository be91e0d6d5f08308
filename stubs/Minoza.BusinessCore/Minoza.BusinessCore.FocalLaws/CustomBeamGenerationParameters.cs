// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The parameters of a custom formation: the focal law file its beams are read from.
    /// </summary>
    public sealed class CustomBeamGenerationParameters : ICommonBeamGenerationParameters
    {
        /// <summary>
        /// Creates the parameters of a law file.
        /// </summary>
        public CustomBeamGenerationParameters(string lawFilePath, ISpecimen specimen)
        {
            LawFilePath = lawFilePath;
            Specimen = specimen;
        }

        /// <summary>
        /// The focal law file (see <see cref="FocalLaw.Read"/>).
        /// </summary>
        public string LawFilePath { get; }

        /// <inheritdoc />
        public FormationType BeamFormationType => FormationType.Custom;

        /// <inheritdoc />
        public ISpecimen Specimen { get; }
    }
}
