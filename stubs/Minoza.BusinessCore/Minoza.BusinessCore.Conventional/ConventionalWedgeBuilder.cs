// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Edits a conventional wedge and builds it.
    /// </summary>
    public sealed class ConventionalWedgeBuilder : IConventionalWedgeBuilder
    {
        private readonly ObservableValue<string> _serie = EquipmentValues.Observable(string.Empty, nameof(Serie));
        private readonly ObservableValue<string> _model = EquipmentValues.Observable(string.Empty, nameof(Model));
        private readonly ObservableValue<string> _userDefinedIdentifier = EquipmentValues.Observable(string.Empty, nameof(UserDefinedIdentifier));
        private readonly BoundedValue<double> _angle = EquipmentValues.Bounded(0.0, -90.0, 90.0, UnitType.Degree, nameof(Angle));
        private readonly BoundedValue<double> _wedgeAngle = EquipmentValues.Bounded(0.0, -90.0, 90.0, UnitType.Degree, nameof(WedgeAngle));
        private readonly BoundedValue<double> _delay = EquipmentValues.Bounded(0.0, 0.0, 0.001, UnitType.Second, nameof(Delay));
        private readonly BoundedValue<double> _velocity = EquipmentValues.Bounded(0.0, 0.0, 20000.0, UnitType.MeterPerSecond, nameof(Velocity));
        private readonly ObservableValue<WaveType> _waveType = EquipmentValues.Observable(BusinessCore.WaveType.Longitudinal, nameof(WaveType));
        private ConventionalWedge _source = new ConventionalWedge();

        internal ConventionalWedgeBuilder()
        {
            EventHandler onChanged = (sender, e) => Changed?.Invoke();
            _serie.ValueChanged += onChanged;
            _model.ValueChanged += onChanged;
            _userDefinedIdentifier.ValueChanged += onChanged;
            _angle.ValueChanged += onChanged;
            _wedgeAngle.ValueChanged += onChanged;
            _delay.ValueChanged += onChanged;
            _velocity.ValueChanged += onChanged;
            _waveType.ValueChanged += onChanged;
            OffsetBuilder.Primary.ValueChanged += onChanged;
            OffsetBuilder.Secondary.ValueChanged += onChanged;
            OffsetBuilder.Tertiary.ValueChanged += onChanged;
        }

        /// <summary>
        /// Raised when a value of the wedge changes.
        /// </summary>
        public event Action Changed;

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
        /// Refracted angle in the part.
        /// </summary>
        public IBoundedValue<double> Angle => _angle;

        /// <summary>
        /// Angle of the wedge itself.
        /// </summary>
        public IBoundedValue<double> WedgeAngle => _wedgeAngle;

        /// <summary>
        /// Time of flight through the wedge.
        /// </summary>
        public IBoundedValue<double> Delay => _delay;

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        public IBoundedValue<double> Velocity => _velocity;

        /// <summary>
        /// Wave type in the part.
        /// </summary>
        public IObservableValue<WaveType> WaveType => _waveType;

        /// <summary>
        /// Offset of the exit point.
        /// </summary>
        public ConventionalWedgeOffsetBuilder OffsetBuilder { get; } = new ConventionalWedgeOffsetBuilder();

        /// <summary>
        /// Takes the values of a wedge (a missing wedge empties the values).
        /// </summary>
        public void Initialize(IConventionalWedge wedge)
        {
            _source = wedge == null ? new ConventionalWedge() : new ConventionalWedge(wedge);
            _serie.SetValue(_source.Serie ?? string.Empty);
            _model.SetValue(_source.Model ?? string.Empty);
            _userDefinedIdentifier.SetValue(_source.UserDefinedIdentifier ?? string.Empty);
            _angle.SetValue(_source.Angle);
            _wedgeAngle.SetValue(_source.WedgeAngle);
            _delay.SetValue(_source.Delay);
            _velocity.SetValue(_source.Velocity);
            _waveType.SetValue(_source.WaveType);
            OffsetBuilder.Initialize(_source.Offset);
        }

        /// <summary>
        /// The wedge from the current values (its size is the one it was initialized with).
        /// </summary>
        public ConventionalWedge BuildResult()
        {
            return new ConventionalWedge(_source)
            {
                Serie = _serie.Value,
                Model = _model.Value,
                UserDefinedIdentifier = _userDefinedIdentifier.Value,
                Angle = _angle.Value,
                WedgeAngle = _wedgeAngle.Value,
                Delay = _delay.Value,
                Velocity = _velocity.Value,
                WaveType = _waveType.Value,
                Offset = OffsetBuilder.BuildResult()
            };
        }
    }
}
