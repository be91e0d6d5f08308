// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The acoustic properties of a material, as the material database gives them.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// Gets or sets the key of the material in the database.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the longitudinal wave velocity, in metres per second.
        /// </summary>
        public double LongitudinalWaveVelocity { get; set; }

        /// <summary>
        /// Gets or sets whether the material carries shear waves.
        /// </summary>
        public bool HasShearVelocity { get; set; }

        /// <summary>
        /// Gets or sets the shear wave velocity, in metres per second.
        /// </summary>
        public double ShearWaveVelocity { get; set; }

        /// <summary>
        /// Gets or sets the density.
        /// </summary>
        public double Density { get; set; }

        /// <summary>
        /// Gets or sets the longitudinal wave attenuation coefficient.
        /// </summary>
        public double LongitudinalWaveAttenuationCoefficient { get; set; }

        /// <summary>
        /// Gets or sets the shear wave attenuation coefficient.
        /// </summary>
        public double ShearWaveAttenuationCoefficient { get; set; }
    }
}
