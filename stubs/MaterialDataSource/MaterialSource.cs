// Stand-in for MaterialDataSource, the maker's material database, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Specimen;

namespace MaterialDataSource
{
    /// <summary>
    /// The materials of the inspected parts (the keys the legacy setups name), with their sound velocities in metres
    /// per second and their densities in grams per cubic centimetre, from the usual ultrasonic tables; attenuation is
    /// not given (zero).
    /// </summary>
    public class MaterialSource : IMaterialSource
    {
        private static readonly Tuple<Material, string>[] Entries =
        {
            Entry("Aluminium_Oxide", "Aluminium oxide", 10520.0, true, 6320.0, 3.96),
            Entry("Aluminium", "Aluminium", 6320.0, true, 3130.0, 2.70),
            Entry("Berylium", "Beryllium", 12900.0, true, 8880.0, 1.85),
            Entry("Brass", "Brass", 4430.0, true, 2120.0, 8.42),
            Entry("Cadmium", "Cadmium", 2780.0, true, 1500.0, 8.64),
            Entry("Copper", "Copper", 4660.0, true, 2330.0, 8.93),
            Entry("Crown_Glass", "Glass, crown", 5660.0, true, 3420.0, 2.50),
            Entry("Glycerin", "Glycerin", 1920.0, false, 0.0, 1.26),
            Entry("Gold", "Gold", 3240.0, true, 1200.0, 19.32),
            Entry("Ice", "Ice", 3980.0, true, 1990.0, 0.92),
            Entry("Inconel", "Inconel", 5820.0, true, 3020.0, 8.25),
            Entry("Iron", "Iron", 5900.0, true, 3230.0, 7.87),
            Entry("Iron_Cast", "Iron, cast", 4600.0, true, 2160.0, 7.20),
            Entry("Lead", "Lead", 2160.0, true, 700.0, 11.34),
            Entry("Magnesium", "Magnesium", 5770.0, true, 3050.0, 1.74),
            Entry("Mercury", "Mercury", 1450.0, false, 0.0, 13.55),
            Entry("Molybdenum", "Molybdenum", 6250.0, true, 3350.0, 10.20),
            Entry("Monel", "Monel", 6020.0, true, 2720.0, 8.83),
            Entry("Neoprene", "Neoprene", 1600.0, false, 0.0, 1.24),
            Entry("Nickel", "Nickel", 5630.0, true, 2960.0, 8.90),
            Entry("Nylon", "Nylon", 2620.0, true, 1070.0, 1.14),
            Entry("Oil_SAE", "Oil, SAE 30", 1700.0, false, 0.0, 0.88),
            Entry("Platinum", "Platinum", 3960.0, true, 1670.0, 21.40),
            Entry("Plexiglass", "Plexiglass", 2730.0, true, 1430.0, 1.18),
            Entry("Polyethylene", "Polyethylene", 1950.0, true, 540.0, 0.92),
            Entry("Polystyrene", "Polystyrene", 2340.0, true, 1150.0, 1.05),
            Entry("Polyurethane", "Polyurethane", 1900.0, false, 0.0, 1.10),
            Entry("Quartz", "Quartz", 5930.0, true, 3750.0, 2.20),
            Entry("Rubber_Butyl", "Rubber, butyl", 1830.0, false, 0.0, 1.11),
            Entry("Silver", "Silver", 3600.0, true, 1590.0, 10.50),
            Entry("Steel_Mild", "Steel, mild", 5890.0, true, 3240.0, 7.80),
            Entry("Steel_Stainless", "Steel, stainless", 5660.0, true, 3120.0, 7.90),
            Entry("Teflon", "Teflon", 1350.0, false, 0.0, 2.14),
            Entry("Tin", "Tin", 3320.0, true, 1670.0, 7.30),
            Entry("Titanium", "Titanium", 6070.0, true, 3110.0, 4.50),
            Entry("Tungsten", "Tungsten", 5180.0, true, 2870.0, 19.30),
            Entry("Uranium", "Uranium", 3370.0, true, 1980.0, 18.70),
            Entry("Water", "Water", 1480.0, false, 0.0, 1.00),
            Entry("Zinc", "Zinc", 4170.0, true, 2410.0, 7.10),
            Entry("Zirconium", "Zirconium", 4650.0, true, 2250.0, 6.50),
            Entry("Composite", "Composite", 3000.0, true, 1600.0, 1.55),
        };

        /// <inheritdoc/>
        public IEnumerable<string> GetKeys()
        {
            return Entries.Select(entry => entry.Item1.Key);
        }

        /// <inheritdoc/>
        public bool TryGet(string key, out Tuple<Material, string> material, out string errorMessage)
        {
            foreach (Tuple<Material, string> entry in Entries)
            {
                if (entry.Item1.Key == key)
                {
                    material = Tuple.Create(Copy(entry.Item1), entry.Item2);
                    errorMessage = string.Empty;
                    return true;
                }
            }

            material = null;
            errorMessage = $"No material '{key}'.";
            return false;
        }

        private static Tuple<Material, string> Entry(string key, string name, double longitudinalWaveVelocity, bool hasShearVelocity,
                                                     double shearWaveVelocity, double density)
        {
            var material = new Material
            {
                Key = key,
                LongitudinalWaveVelocity = longitudinalWaveVelocity,
                HasShearVelocity = hasShearVelocity,
                ShearWaveVelocity = shearWaveVelocity,
                Density = density,
            };
            return Tuple.Create(material, name);
        }

        private static Material Copy(Material material)
        {
            return new Material
            {
                Key = material.Key,
                LongitudinalWaveVelocity = material.LongitudinalWaveVelocity,
                HasShearVelocity = material.HasShearVelocity,
                ShearWaveVelocity = material.ShearWaveVelocity,
                Density = material.Density,
                LongitudinalWaveAttenuationCoefficient = material.LongitudinalWaveAttenuationCoefficient,
                ShearWaveAttenuationCoefficient = material.ShearWaveAttenuationCoefficient,
            };
        }
    }
}
