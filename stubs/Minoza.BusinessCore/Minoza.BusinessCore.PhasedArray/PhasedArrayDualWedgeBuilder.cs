// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using ProbeConfigurationType = Minoza.Model.Probe.ProbeConfigurationType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits a phased array dual wedge and builds it.
    /// </summary>
    public sealed class PhasedArrayDualWedgeBuilder : IPhasedArrayDualWedgeBuilder
    {
        private readonly ObservableValue<string> _serie = EquipmentValues.Observable(string.Empty, nameof(Serie));
        private readonly ObservableValue<string> _model = EquipmentValues.Observable(string.Empty, nameof(Model));
        private readonly ObservableValue<string> _userDefinedIdentifier = EquipmentValues.Observable(string.Empty, nameof(UserDefinedIdentifier));
        private readonly BoundedValue<double> _angle = EquipmentValues.Bounded(0.0, -90.0, 90.0, UnitType.Degree, nameof(Angle));
        private readonly BoundedValue<double> _roofAngle = EquipmentValues.Bounded(0.0, -90.0, 90.0, UnitType.Degree, nameof(RoofAngle));
        private readonly BoundedValue<double> _squintAngle = EquipmentValues.Bounded(0.0, -90.0, 90.0, UnitType.Degree, nameof(SquintAngle));
        private readonly BoundedValue<double> _velocity = EquipmentValues.Bounded(0.0, 0.0, 20000.0, UnitType.MeterPerSecond, nameof(Velocity));
        private readonly BoundedValue<double> _height = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(Height));
        private readonly BoundedValue<double> _length = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(Length));
        private readonly BoundedValue<double> _width = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(Width));
        private readonly BoundedValue<double> _transducerSeparation = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(TransducerSeparation));
        private readonly ObservableValue<bool> _damping = EquipmentValues.Observable(false, nameof(Damping));
        private ProbeConfigurationType _configurationType;

        internal PhasedArrayDualWedgeBuilder()
        {
        }

        /// <summary>
        /// Serie of the wedge.
        /// </summary>
        public IObservableValue<string> Serie => _serie;

        /// <summary>
        /// Model of the wedge.
        /// </summary>
        public IObservableValue<string> Model => _model;

        /// <summary>
        /// Identifier the user gives to the wedge (its serial number).
        /// </summary>
        public IObservableValue<string> UserDefinedIdentifier => _userDefinedIdentifier;

        /// <summary>
        /// Angle of the wedge.
        /// </summary>
        public IBoundedValue<double> Angle => _angle;

        /// <summary>
        /// Roof angle.
        /// </summary>
        public IBoundedValue<double> RoofAngle => _roofAngle;

        /// <summary>
        /// Squint angle.
        /// </summary>
        public IBoundedValue<double> SquintAngle => _squintAngle;

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        public IBoundedValue<double> Velocity => _velocity;

        /// <summary>
        /// Height of the wedge.
        /// </summary>
        public IBoundedValue<double> Height => _height;

        /// <summary>
        /// Length of the wedge.
        /// </summary>
        public IBoundedValue<double> Length => _length;

        /// <summary>
        /// Width of the wedge.
        /// </summary>
        public IBoundedValue<double> Width => _width;

        /// <summary>
        /// Distance between the pulser and the receiver.
        /// </summary>
        public IBoundedValue<double> TransducerSeparation => _transducerSeparation;

        /// <summary>
        /// Whether the wedge is damped.
        /// </summary>
        public IObservableValue<bool> Damping => _damping;

        /// <summary>
        /// Offset of the first element.
        /// </summary>
        public PhasedArrayWedgeOffsetBuilder OffsetBuilder { get; } = new PhasedArrayWedgeOffsetBuilder();

        /// <summary>
        /// Takes the values of a dual wedge (a missing wedge empties the values).
        /// </summary>
        public void Initialize(IPhasedArrayDualWedge dualWedge)
        {
            _serie.SetValue(dualWedge?.Serie ?? string.Empty);
            _model.SetValue(dualWedge?.Model ?? string.Empty);
            _userDefinedIdentifier.SetValue(dualWedge?.UserDefinedIdentifier ?? string.Empty);
            _angle.SetValue(dualWedge?.Angle ?? 0.0);
            _roofAngle.SetValue(dualWedge?.RoofAngle ?? 0.0);
            _squintAngle.SetValue(dualWedge?.SquintAngle ?? 0.0);
            _velocity.SetValue(dualWedge?.Velocity ?? 0.0);
            _height.SetValue(dualWedge?.Height ?? 0.0);
            _length.SetValue(dualWedge?.Length ?? 0.0);
            _width.SetValue(dualWedge?.Width ?? 0.0);
            _transducerSeparation.SetValue(dualWedge?.TransducerSeparation ?? 0.0);
            _damping.SetValue(dualWedge?.Damping ?? false);
            _configurationType = dualWedge?.ConfigurationType ?? default(ProbeConfigurationType);
            OffsetBuilder.Initialize(dualWedge?.Offset);
        }

        /// <summary>
        /// Makes the dimensions read-only or editable.
        /// </summary>
        internal void SetReadOnly(bool isReadOnly)
        {
            _angle.IsReadOnly = isReadOnly;
            _roofAngle.IsReadOnly = isReadOnly;
            _squintAngle.IsReadOnly = isReadOnly;
            _velocity.IsReadOnly = isReadOnly;
            _height.IsReadOnly = isReadOnly;
            _length.IsReadOnly = isReadOnly;
            _width.IsReadOnly = isReadOnly;
            _transducerSeparation.IsReadOnly = isReadOnly;
            OffsetBuilder.SetReadOnly(isReadOnly);
        }

        /// <summary>
        /// The dual wedge from the current values.
        /// </summary>
        internal PhasedArrayDualWedge BuildResult()
        {
            return new PhasedArrayDualWedge
            {
                Serie = _serie.Value,
                Model = _model.Value,
                UserDefinedIdentifier = _userDefinedIdentifier.Value,
                ConfigurationType = _configurationType,
                Angle = _angle.Value,
                RoofAngle = _roofAngle.Value,
                SquintAngle = _squintAngle.Value,
                Velocity = _velocity.Value,
                Height = _height.Value,
                Length = _length.Value,
                Width = _width.Value,
                TransducerSeparation = _transducerSeparation.Value,
                Damping = _damping.Value,
                Offset = OffsetBuilder.BuildResult()
            };
        }
    }
}
