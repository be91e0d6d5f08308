// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A plate: keeps its dimensions, its material and its weld, present while <see cref="HasWeld"/> is set.
    /// </summary>
    public sealed class PlatePart : PartBase, IPlate
    {
        private readonly BoundedValue<double> _width;
        private readonly BoundedValue<double> _thickness;
        private readonly ObservableValue<bool> _hasWeld;
        private readonly PartWeld _weld;

        /// <summary>
        /// Creates a plate of the given dimensions, in millimetres.
        /// </summary>
        public PlatePart(Material material, double length, double width, double thickness, bool hasWeld, Func<ScanOrientation?> pipeScanOrientation = null)
            : base(material, length)
        {
            _width = Keep(SpecimenValues.Create(width, 1.0, 100000.0, 0.01, UnitType.Millimeter, nameof(Width)));
            _thickness = Keep(SpecimenValues.Create(thickness, 0.1, 10000.0, 0.01, UnitType.Millimeter, nameof(Thickness)));
            _hasWeld = Keep(SpecimenValues.CreateObservable(hasWeld, nameof(HasWeld)));
            _weld = Keep(new PartWeld(_thickness, Length, pipeScanOrientation));
            Watch(_width);
            Watch(_thickness);
            UpdateShape();
        }

        /// <inheritdoc/>
        public IBoundedValue<double> Width => _width;

        /// <inheritdoc/>
        public IBoundedValue<double> Thickness => _thickness;

        /// <inheritdoc/>
        public IObservableValue<bool> HasWeld => _hasWeld;

        /// <inheritdoc/>
        public IWeld Weld => _hasWeld.Value ? _weld : null;

        /// <summary>
        /// Creates an independent plate with the same dimensions and material.
        /// </summary>
        public PlatePart Clone()
        {
            return new PlatePart(((MaterialClass)MaterialClass).ToMaterial(), Length.Value, _width.Value, _thickness.Value, _hasWeld.Value);
        }

        /// <inheritdoc/>
        protected override ISolid BuildShape()
        {
            return SolidBuilder.Extrude(SolidBuilder.Rectangle(_width.Value, _thickness.Value), Length.Value);
        }
    }
}
