/*
 * Exposes the settings of a conventional wedge as editable presentation properties bound to an
 * IConventionalWedgeBuilder. These are the angle and wedge angle in degrees, the delay in
 * microseconds, the reference point taken from the primary offset, a read-only identifier, the
 * velocity and the wave type. Travel wraps the same Delay value as the probe delay, but shows it
 * as a distance through a TimeToDistanceConverter that uses the wedge velocity. Editing either
 * property therefore changes the delay. The builder's Changed event is forwarded as this object's
 * Changed.
 */
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using B = BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Conventional;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Probe.Conventional.Wedge
{
    public class SingleElementWedge: ISingleElementWedge
    {
        private readonly NumericProperty<double> _angle;
        private readonly NumericProperty<double> _probeDelay;
        private readonly NumericProperty<double> _referencePoint;
        private readonly ValueProperty<string> _serialNumber;
        private readonly NumericProperty<double> _velocity;
        private readonly ChoiceProperty<WaveType> _waveType;
        private readonly NumericProperty<double> _travel;
        private readonly IConventionalWedgeBuilder _conventionalWedgeBuilder;

        public event Action Changed;

        /// <summary>
        /// A get-only auto-property assigned in the constructor, unlike the other properties here,
        /// which use backing fields.
        /// </summary>
        public INumericProperty<double> WedgeAngle { get; }

        public INumericProperty<double> Angle
        {
            get { return _angle; }
        }

        public INumericProperty<double> ProbeDelay
        {
            get { return _probeDelay; }
        }

        public INumericProperty<double> ReferencePoint
        {
            get { return _referencePoint; }
        }

        public IValueProperty<string> SerialNumber
        {
            get { return _serialNumber; }
        }

        public INumericProperty<double> Velocity
        {
            get { return _velocity; }
        }

        public IChoiceProperty<WaveType> WaveType
        {
            get { return _waveType; }
        }

        public INumericProperty<double> Travel
        {
            get { return _travel; }
        }

        public SingleElementWedge(IConventionalWedgeBuilder conventionalWedgeBuilder, bool isReadOnly)
        {
            _conventionalWedgeBuilder = conventionalWedgeBuilder;

            // Millimetre step sizes for the distance-valued properties, the reference point and
            // travel.
            var spinnerValues = new[] { 0.01, 0.1, 1, 10 };
            var spinnerValuesMmInch = new[] { 0.001, 0.05, 0.5, 1 };
            // Fixed increments shared by angle, wedge angle and probe delay.
            var deltaspinnerValues = new PredefinedStrategy<double>(new[] { 1d, 10, 20 });

            // Shared builder. Each chain begins with Reset so that settings from the previous
            // property do not leak into the next.
            var numericValueBuilder = new B.NumericPropertyBuilder<double>();

            _angle = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalWedgeBuilder.Angle)
                .SetIncrementPreDefined(deltaspinnerValues)
                .SetReadonly(isReadOnly)
                .SetUnit(UnitType.deg)
                .BuildResult();

            // Bound to the builder's WedgeAngle, which is a separate value from Angle.
            WedgeAngle = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalWedgeBuilder.WedgeAngle)
                .SetIncrementPreDefined(deltaspinnerValues)
                .SetReadonly(isReadOnly)
                .SetUnit(UnitType.deg)
                .BuildResult();
            
            // The delay is shown in microseconds.
            _probeDelay = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalWedgeBuilder.Delay)
                .SetIncrementPreDefined(deltaspinnerValues)
                .SetReadonly(isReadOnly)
                .SetUnit(UnitType.micros)
                .BuildResult();

            // The reference point is the primary value of the builder's offset.
            _referencePoint = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalWedgeBuilder.OffsetBuilder.Primary)
                .SetReadonly(isReadOnly)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.mm, spinnerValues, 1, 2)
                .AddUnitParameters(UnitType.inch, spinnerValuesMmInch, 0.5, 3)
                .BuildResult();

            // The serial number is always read-only, whatever isReadOnly says.
            _serialNumber = new B.ValuePropertyBuilder<string>()
                .SetSourceValue(_conventionalWedgeBuilder.UserDefinedIdentifier)
                .SetReadOnly(true)
                .BuildResult();
            
            // The unit follows the application-wide velocity choice. It has parameters for m/s and
            // for inch per microsecond.
            _velocity = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalWedgeBuilder.Velocity)
                .SetReadonly(isReadOnly)
                .AddUnitParameters(UnitType.m_per_s, new[] { 0.1, 1, 10, 100 }, 1, 1)
                .AddUnitParameters(UnitType.inch_per_micros, new[] { 0.0001, 0.001, 0.01, 0.1 }, 0.01, 4)
                .SetUnit(Units.Instance.VelocityUnitType.ChoiceValue)
                .BuildResult();

            // Only Longitudinal and Shear are offered. The values are namespace-qualified because,
            // inside this class, WaveType in an expression binds to the property, not the enum.
            ChoiceValue<WaveType> wave = new ChoiceValueBuilder<WaveType>()
                .SetValue(() => ModelEnumsConverter.Convert(_conventionalWedgeBuilder.WaveType.Value), SetWaveType)
                .SetAvailableItemsLocal(new[] {UltrasoundTechnology.WaveType.Longitudinal, UltrasoundTechnology.WaveType.Shear})
                .BuildResult(); 

            _waveType = new B.ChoicePropertyBuilder<WaveType>()
                .SetSourceValue(wave)
                .SetReadOnly(isReadOnly)
                .BuildResult();
            
            // Takes the distance unit's current Value at construction, the delay's unit and the
            // builder's velocity value. Travel is computed from these.
            var timeToDistanceConverter = new TimeToDistanceConverter(
                Units.Instance.DistanceUnitType.ChoiceValue.Value,
                _conventionalWedgeBuilder.Delay.Unit,
                _conventionalWedgeBuilder.Velocity);

            // The source is Delay, not a separate travel value. The converter turns the time into
            // the selected distance unit. Unlike angle and delay, travel has no predefined
            // increment list.
            _travel = numericValueBuilder
                .Reset()
                .SetSourceValue(_conventionalWedgeBuilder.Delay)
                .AddUnitParameters(UnitType.mm, spinnerValues, 1, 2)
                .AddUnitParameters(UnitType.inch, spinnerValuesMmInch, 0.05, 3)
                .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                .SetUnitConverter(timeToDistanceConverter)
                .SetReadonly(isReadOnly)
                .BuildResult();

            // Forwarding is attached last, once every property is in place.
            _conventionalWedgeBuilder.Changed += OnWedgeChanged;
        }

        /// <summary>
        /// Converts the model wave type to the business enum before storing it on the builder.
        /// </summary>
        private void SetWaveType(WaveType waveType)
        {
            _conventionalWedgeBuilder.WaveType.Value = ModelEnumsConverter.Convert(waveType);
        }

        /// <summary>
        /// The null-conditional invoke avoids an exception when nothing listens.
        /// </summary>
        private void OnWedgeChanged()
        {
            Changed?.Invoke();
        }
    }
}
