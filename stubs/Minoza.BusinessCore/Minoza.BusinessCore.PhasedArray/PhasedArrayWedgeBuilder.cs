// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits a phased array wedge and builds it.
    /// </summary>
    public sealed class PhasedArrayWedgeBuilder : IPhasedArrayWedgeBuilder
    {
        private readonly ObservableValue<string> _serie = EquipmentValues.Observable(string.Empty, nameof(Serie));
        private readonly ObservableValue<string> _model = EquipmentValues.Observable(string.Empty, nameof(Model));
        private readonly ObservableValue<string> _userDefinedIdentifier = EquipmentValues.Observable(string.Empty, nameof(UserDefinedIdentifier));
        private readonly BoundedValue<double> _angle = EquipmentValues.Bounded(0.0, -90.0, 90.0, UnitType.Degree, nameof(Angle));
        private readonly BoundedValue<double> _velocity = EquipmentValues.Bounded(0.0, 0.0, 20000.0, UnitType.MeterPerSecond, nameof(Velocity));
        private readonly BoundedValue<double> _height = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(Height));
        private readonly BoundedValue<double> _length = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(Length));
        private readonly BoundedValue<double> _width = EquipmentValues.Bounded(0.0, 0.0, 1.0, UnitType.Meter, nameof(Width));
        private double _pocketDepth;

        internal PhasedArrayWedgeBuilder()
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
        /// Offset of the first element.
        /// </summary>
        public PhasedArrayWedgeOffsetBuilder OffsetBuilder { get; } = new PhasedArrayWedgeOffsetBuilder();

        /// <summary>
        /// Takes the values of a wedge (a missing wedge empties the values).
        /// </summary>
        public void Initialize(IPhasedArrayWedge wedge)
        {
            _serie.SetValue(wedge?.Serie ?? string.Empty);
            _model.SetValue(wedge?.Model ?? string.Empty);
            _userDefinedIdentifier.SetValue(wedge?.UserDefinedIdentifier ?? string.Empty);
            _angle.SetValue(wedge?.Angle ?? 0.0);
            _velocity.SetValue(wedge?.Velocity ?? 0.0);
            _height.SetValue(wedge?.Height ?? 0.0);
            _length.SetValue(wedge?.Length ?? 0.0);
            _width.SetValue(wedge?.Width ?? 0.0);
            _pocketDepth = wedge?.PocketDepth ?? 0.0;
            OffsetBuilder.Initialize(wedge?.Offset);
        }

        /// <summary>
        /// Makes the dimensions read-only or editable.
        /// </summary>
        internal void SetReadOnly(bool isReadOnly)
        {
            _angle.IsReadOnly = isReadOnly;
            _velocity.IsReadOnly = isReadOnly;
            _height.IsReadOnly = isReadOnly;
            _length.IsReadOnly = isReadOnly;
            _width.IsReadOnly = isReadOnly;
            OffsetBuilder.SetReadOnly(isReadOnly);
        }

        /// <summary>
        /// The wedge from the current values.
        /// </summary>
        internal PhasedArrayWedge BuildResult()
        {
            return new PhasedArrayWedge
            {
                Serie = _serie.Value,
                Model = _model.Value,
                UserDefinedIdentifier = _userDefinedIdentifier.Value,
                Angle = _angle.Value,
                Velocity = _velocity.Value,
                Height = _height.Value,
                Length = _length.Value,
                Width = _width.Value,
                PocketDepth = _pocketDepth,
                Offset = OffsetBuilder.BuildResult()
            };
        }
    }
}
