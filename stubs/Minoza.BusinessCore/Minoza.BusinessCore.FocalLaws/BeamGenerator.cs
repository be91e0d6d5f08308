// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Exceptions;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// Generates the focal laws of a group from its beam generation parameters and keeps the last ones calculated.
    /// </summary>
    public sealed class BeamGenerator : IBeamGenerator
    {
        /// <summary>
        /// Largest number of focal laws the instrument takes.
        /// </summary>
        public const int MaximumLawQuantity = 1024;

        /// <summary>
        /// The focal laws last calculated.
        /// </summary>
        public IReadOnlyList<FocalLaw> FocalLaws { get; private set; } = new FocalLaw[0];

        /// <summary>
        /// Calculates the focal laws of the parameters; with <paramref name="checkLawQuantity"/>, more laws than the
        /// instrument takes throw a <see cref="TooMuchLawsException"/>.
        /// </summary>
        public void Calculate(ICommonBeamGenerationParameters parameters, bool checkLawQuantity)
        {
            IReadOnlyList<FocalLaw> laws = FocalLaw.Calculate(parameters);
            if (checkLawQuantity && laws.Count > MaximumLawQuantity)
            {
                throw new TooMuchLawsException($"{laws.Count} focal laws, the instrument takes {MaximumLawQuantity}.");
            }

            FocalLaws = laws;
        }

        /// <summary>
        /// Configures a group with the parameters; the group generates its beams from them.
        /// </summary>
        public void Configure(ICommonBeamGenerationParameters parameters, IPhasedArrayConventionalContextGroup group)
        {
            group?.ConfigureBeamParameters(parameters, true);
        }
    }
}
