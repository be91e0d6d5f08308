// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Specimen;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The full matrix capture technology of the engine: where the total focusing method applies.
    /// </summary>
    public interface IFullMatrixCaptureTechnology
    {
        /// <summary>
        /// Whether the total focusing method applies on the specimen, and at which of the given skew angles (degrees).
        /// </summary>
        bool IsTotalFocusingMethodSupported(ISpecimen specimen, IEnumerable<double> angles, out IReadOnlyList<double> supportedAngles);

        /// <summary>
        /// Handles the total focusing method groups whose delays the instrument refused.
        /// </summary>
        void HandleInvalidTfmDelays();
    }
}
