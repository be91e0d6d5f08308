// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The material of a part, as settable values.
    /// </summary>
    public interface IMaterialClass
    {
        /// <summary>
        /// The key of the material in the database.
        /// </summary>
        IObservableValue<string> Key { get; }

        /// <summary>
        /// The longitudinal wave velocity.
        /// </summary>
        IBoundedValue<double> LongitudinalVelocity { get; }

        /// <summary>
        /// Whether the material carries shear waves.
        /// </summary>
        IObservableValue<bool> HasShearVelocity { get; }

        /// <summary>
        /// The shear wave velocity.
        /// </summary>
        IBoundedValue<double> ShearWaveVelocity { get; }

        /// <summary>
        /// The density.
        /// </summary>
        IBoundedValue<double> Density { get; }

        /// <summary>
        /// The longitudinal wave attenuation coefficient.
        /// </summary>
        IBoundedValue<double> LongitudinalWaveAttenuationCoefficient { get; }

        /// <summary>
        /// The shear wave attenuation coefficient.
        /// </summary>
        IBoundedValue<double> ShearWaveAttenuationCoefficient { get; }
    }
}
