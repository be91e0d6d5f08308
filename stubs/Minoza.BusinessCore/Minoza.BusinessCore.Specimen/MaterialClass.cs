// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// Keeps the material of a part as settable values.
    /// </summary>
    public sealed class MaterialClass : IMaterialClass, IDisposable
    {
        private const double MaximumVelocity = 20000.0;

        private readonly ObservableValue<string> _key;
        private readonly BoundedValue<double> _longitudinalVelocity;
        private readonly ObservableValue<bool> _hasShearVelocity;
        private readonly BoundedValue<double> _shearWaveVelocity;
        private readonly BoundedValue<double> _density;
        private readonly BoundedValue<double> _longitudinalWaveAttenuationCoefficient;
        private readonly BoundedValue<double> _shearWaveAttenuationCoefficient;

        /// <summary>
        /// Creates the material of <paramref name="material"/>.
        /// </summary>
        public MaterialClass(Material material)
        {
            if (material == null)
            {
                throw new ArgumentNullException(nameof(material));
            }

            _key = SpecimenValues.CreateObservable(material.Key, nameof(Key));
            _longitudinalVelocity = SpecimenValues.Create(material.LongitudinalWaveVelocity, 1.0, MaximumVelocity, 0.01, UnitType.MeterPerSecond,
                nameof(LongitudinalVelocity));
            _hasShearVelocity = SpecimenValues.CreateObservable(material.HasShearVelocity, nameof(HasShearVelocity));
            _shearWaveVelocity = SpecimenValues.Create(material.ShearWaveVelocity, 0.0, MaximumVelocity, 0.01, UnitType.MeterPerSecond,
                nameof(ShearWaveVelocity));
            _density = SpecimenValues.Create(material.Density, 0.0, 100000.0, 0.001, UnitType.Density, nameof(Density));
            _longitudinalWaveAttenuationCoefficient = SpecimenValues.Create(material.LongitudinalWaveAttenuationCoefficient, 0.0, 1000.0, 0.0001,
                UnitType.AttenuationCoefficient, nameof(LongitudinalWaveAttenuationCoefficient));
            _shearWaveAttenuationCoefficient = SpecimenValues.Create(material.ShearWaveAttenuationCoefficient, 0.0, 1000.0, 0.0001,
                UnitType.AttenuationCoefficient, nameof(ShearWaveAttenuationCoefficient));
        }

        /// <summary>
        /// The material the stand-in gives a new part: carbon steel.
        /// </summary>
        public static Material DefaultMaterial => new Material
        {
            Key = "Steel_Mild",
            LongitudinalWaveVelocity = 5890.0,
            HasShearVelocity = true,
            ShearWaveVelocity = 3240.0,
            Density = 7.8,
        };

        /// <inheritdoc/>
        public IObservableValue<string> Key => _key;

        /// <inheritdoc/>
        public IBoundedValue<double> LongitudinalVelocity => _longitudinalVelocity;

        /// <inheritdoc/>
        public IObservableValue<bool> HasShearVelocity => _hasShearVelocity;

        /// <inheritdoc/>
        public IBoundedValue<double> ShearWaveVelocity => _shearWaveVelocity;

        /// <inheritdoc/>
        public IBoundedValue<double> Density => _density;

        /// <inheritdoc/>
        public IBoundedValue<double> LongitudinalWaveAttenuationCoefficient => _longitudinalWaveAttenuationCoefficient;

        /// <inheritdoc/>
        public IBoundedValue<double> ShearWaveAttenuationCoefficient => _shearWaveAttenuationCoefficient;

        /// <summary>
        /// The current values as a database material.
        /// </summary>
        public Material ToMaterial()
        {
            return new Material
            {
                Key = _key.Value,
                LongitudinalWaveVelocity = _longitudinalVelocity.Value,
                HasShearVelocity = _hasShearVelocity.Value,
                ShearWaveVelocity = _shearWaveVelocity.Value,
                Density = _density.Value,
                LongitudinalWaveAttenuationCoefficient = _longitudinalWaveAttenuationCoefficient.Value,
                ShearWaveAttenuationCoefficient = _shearWaveAttenuationCoefficient.Value,
            };
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _key.Dispose();
            _longitudinalVelocity.Dispose();
            _hasShearVelocity.Dispose();
            _shearWaveVelocity.Dispose();
            _density.Dispose();
            _longitudinalWaveAttenuationCoefficient.Dispose();
            _shearWaveAttenuationCoefficient.Dispose();
        }
    }
}
