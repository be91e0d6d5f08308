// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen.FactorySingle
{
    /// <summary>
    /// Creates specimens of default dimensions in carbon steel.
    /// </summary>
    public sealed class SpecimenFactory : ISpecimenFactory
    {
        /// <inheritdoc/>
        public ISpecimen CreateDefaultPlate()
        {
            return new SpecimenGeometry(new PlatePart(MaterialClass.DefaultMaterial, 1000.0, 300.0, 25.0, false));
        }

        /// <inheritdoc/>
        public ISpecimen CreateDefaultPipe()
        {
            return new SpecimenGeometry(new PipePart(MaterialClass.DefaultMaterial, 1000.0, 161.95, 12.7, ScanOrientation.Circumferential, false));
        }

        /// <inheritdoc/>
        public ISpecimen CreateDefaultBar()
        {
            return new SpecimenGeometry(new BarPart(MaterialClass.DefaultMaterial, 1000.0, 50.0, ScanOrientation.Circumferential));
        }
    }
}
