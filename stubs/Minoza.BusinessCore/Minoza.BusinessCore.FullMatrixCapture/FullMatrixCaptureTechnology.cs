// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Specimen;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The full matrix capture technology: the total focusing method applies on any specimen at any skew angle.
    /// </summary>
    public sealed class FullMatrixCaptureTechnology : IFullMatrixCaptureTechnology
    {
        /// <summary>
        /// Whether the total focusing method applies on the specimen: it does whenever there is one, at every given angle.
        /// </summary>
        public bool IsTotalFocusingMethodSupported(ISpecimen specimen, IEnumerable<double> angles, out IReadOnlyList<double> supportedAngles)
        {
            supportedAngles = specimen == null ? new List<double>() : angles.ToList();
            return specimen != null;
        }

        /// <summary>
        /// No instrument refuses delays here: there is nothing to handle.
        /// </summary>
        public void HandleInvalidTfmDelays()
        {
        }
    }
}
