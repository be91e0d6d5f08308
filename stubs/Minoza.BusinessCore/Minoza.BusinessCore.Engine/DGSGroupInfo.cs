// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Calibration;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The DGS settings of a group, as the DGS calibration leaves them.
    /// </summary>
    internal sealed class DGSGroupInfo : IDGSGroupInfo
    {
        /// <inheritdoc />
        public double RegistrationLevel { get; set; } = 0.002;

        /// <inheritdoc />
        public double ReflectorDiameter { get; set; } = 0.003;

        /// <inheritdoc />
        public double DeltaVt { get; set; }

        /// <inheritdoc />
        public DistanceGainSizingReflectorType ReflectorType { get; set; }
    }
}
