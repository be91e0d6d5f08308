// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A solid bar: keeps its radius, its scan orientation and its material.
    /// </summary>
    public sealed class BarPart : PartBase, IBar
    {
        private readonly BoundedValue<double> _radius;
        private readonly ChoiceValue<ScanOrientation> _scanOrientation;

        /// <summary>
        /// Creates a bar of the given dimensions, in millimetres.
        /// </summary>
        public BarPart(Material material, double length, double radius, ScanOrientation scanOrientation)
            : base(material, length)
        {
            _radius = Keep(SpecimenValues.Create(radius, 0.5, 100000.0, 0.01, UnitType.Millimeter, nameof(Radius)));
            _scanOrientation = Keep(SpecimenValues.CreateChoice(new[] { Specimen.ScanOrientation.Axial, Specimen.ScanOrientation.Circumferential },
                scanOrientation, nameof(ScanOrientation)));
            Watch(_radius);
            UpdateShape();
        }

        /// <inheritdoc/>
        public IBoundedValue<double> Radius => _radius;

        /// <inheritdoc/>
        public IChoiceValue<ScanOrientation> ScanOrientation => _scanOrientation;

        /// <summary>
        /// Creates an independent bar with the same dimensions and material.
        /// </summary>
        public BarPart Clone()
        {
            return new BarPart(((MaterialClass)MaterialClass).ToMaterial(), Length.Value, _radius.Value, _scanOrientation.Value);
        }

        /// <inheritdoc/>
        protected override ISolid BuildShape()
        {
            return SolidBuilder.Extrude(SolidBuilder.RingSector(_radius.Value, 0.0, 360.0), Length.Value);
        }
    }
}
