// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A pipe: keeps its radii (the inner radius follows the outer radius and the thickness), its scan orientation,
    /// its material, its weld and the plate its wall unrolls into.
    /// </summary>
    public sealed class PipePart : PartBase, IPipe
    {
        private readonly BoundedValue<double> _outerRadius;
        private readonly BoundedValue<double> _thickness;
        private readonly BoundedValue<double> _innerRadius;
        private readonly BoundedValue<double> _angularOpening;
        private readonly ChoiceValue<ScanOrientation> _scanOrientation;
        private readonly ObservableValue<bool> _hasWeld;
        private readonly PartWeld _weld;
        private readonly PlatePart _plate;
        private double _outerRadiusValue;
        private double _thicknessValue;

        /// <summary>
        /// Creates a pipe of the given dimensions, in millimetres.
        /// </summary>
        public PipePart(Material material, double length, double outerRadius, double thickness, ScanOrientation scanOrientation, bool hasWeld)
            : base(material, length)
        {
            _outerRadiusValue = outerRadius;
            _thicknessValue = thickness;
            _outerRadius = Keep(SpecimenValues.CreateDelegated(() => _outerRadiusValue, SetOuterRadius, 1.0, 100000.0, UnitType.Millimeter, nameof(OuterRadius)));
            _thickness = Keep(SpecimenValues.CreateDelegated(() => _thicknessValue, SetThickness, 0.1, 100000.0, UnitType.Millimeter, nameof(Thickness)));
            _innerRadius = Keep(SpecimenValues.CreateDelegated(() => _outerRadiusValue - _thicknessValue, SetInnerRadius, 0.0, 100000.0,
                UnitType.Millimeter, nameof(InnerRadius)));
            _angularOpening = Keep(SpecimenValues.Create(360.0, 1.0, 360.0, 0.1, UnitType.Degree, nameof(AngularOpening)));
            _scanOrientation = Keep(SpecimenValues.CreateChoice(new[] { Specimen.ScanOrientation.Axial, Specimen.ScanOrientation.Circumferential },
                scanOrientation, nameof(ScanOrientation)));
            _hasWeld = Keep(SpecimenValues.CreateObservable(hasWeld, nameof(HasWeld)));
            _weld = Keep(new PartWeld(_thickness, Length, () => _scanOrientation.Value));
            _plate = Keep(new PlatePart(material, length, 2.0 * Math.PI * outerRadius, thickness, false));
            Watch(_outerRadius);
            Watch(_thickness);
            Watch(_angularOpening);
            Length.ValueChanged += (sender, e) => _plate.Length.Value = Length.Value;
            UpdateShape();
        }

        /// <inheritdoc/>
        public IBoundedValue<double> OuterRadius => _outerRadius;

        /// <inheritdoc/>
        public IBoundedValue<double> InnerRadius => _innerRadius;

        /// <inheritdoc/>
        public IBoundedValue<double> Thickness => _thickness;

        /// <inheritdoc/>
        public IBoundedValue<double> AngularOpening => _angularOpening;

        /// <inheritdoc/>
        public IChoiceValue<ScanOrientation> ScanOrientation => _scanOrientation;

        /// <inheritdoc/>
        public IObservableValue<bool> HasWeld => _hasWeld;

        /// <inheritdoc/>
        public IWeld Weld => _hasWeld.Value ? _weld : null;

        /// <inheritdoc/>
        public IPlate Plate => _plate;

        /// <summary>
        /// Creates an independent pipe with the same dimensions and material.
        /// </summary>
        public PipePart Clone()
        {
            return new PipePart(((MaterialClass)MaterialClass).ToMaterial(), Length.Value, _outerRadiusValue, _thicknessValue, _scanOrientation.Value,
                _hasWeld.Value);
        }

        /// <inheritdoc/>
        protected override ISolid BuildShape()
        {
            return SolidBuilder.Extrude(SolidBuilder.RingSector(_outerRadiusValue, _outerRadiusValue - _thicknessValue, _angularOpening.Value),
                Length.Value);
        }

        private void SetOuterRadius(double value)
        {
            _outerRadiusValue = Math.Max(value, _thicknessValue);
            _innerRadius.NotifyValuePropertyChanged();
            _plate.Width.Value = 2.0 * Math.PI * _outerRadiusValue;
        }

        private void SetThickness(double value)
        {
            _thicknessValue = Math.Min(value, _outerRadiusValue);
            _innerRadius.NotifyValuePropertyChanged();
            _plate.Thickness.Value = _thicknessValue;
        }

        private void SetInnerRadius(double value)
        {
            _thickness.Value = _outerRadiusValue - Math.Max(0.0, Math.Min(value, _outerRadiusValue));
        }
    }
}
