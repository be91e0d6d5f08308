using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A material: its velocities, attenuations and density.
    /// </summary>
    public interface IMaterial : IEquatable<IMaterial>, IDisposable
    {
        /// <summary>
        /// Gets the key in the material database.
        /// </summary>
        IValueProperty<string> Key { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        IValueProperty<string> Name { get; }

        /// <summary>
        /// Gets the velocity of the longitudinal waves.
        /// </summary>
        INumericProperty<double> LongitudinalWaveVelocity { get; }

        /// <summary>
        /// Gets the velocity of the shear waves.
        /// </summary>
        INumericProperty<double> ShearWaveVelocity { get; }

        /// <summary>
        /// Gets the attenuation of the longitudinal waves.
        /// </summary>
        INumericProperty<double> LongitudinalWaveAttenuationCoefficient { get; }

        /// <summary>
        /// Gets the attenuation of the shear waves.
        /// </summary>
        INumericProperty<double> ShearWaveAttenuationCoefficient { get; }

        /// <summary>
        /// Gets whether the material carries shear waves.
        /// </summary>
        IValueProperty<bool> HasShearVelocity { get; }

        /// <summary>
        /// Gets the density.
        /// </summary>
        INumericProperty<double> Density { get; }

        /// <summary>
        /// Occurs when the values of the material changed.
        /// </summary>
        event Action MaterialChanged;
    }
}
