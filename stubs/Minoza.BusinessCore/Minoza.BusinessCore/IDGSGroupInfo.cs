// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.Calibration;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The DGS settings of a group.
    /// </summary>
    public interface IDGSGroupInfo
    {
        /// <summary>Gets the registration level, in metres.</summary>
        double RegistrationLevel { get; }

        /// <summary>Gets the reflector diameter, in metres.</summary>
        double ReflectorDiameter { get; }

        /// <summary>Gets the delta Vt, in dB.</summary>
        double DeltaVt { get; }

        /// <summary>Gets the reflector type.</summary>
        DistanceGainSizingReflectorType ReflectorType { get; }
    }
}
