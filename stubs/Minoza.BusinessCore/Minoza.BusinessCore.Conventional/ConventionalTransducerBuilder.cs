// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Edits a conventional transducer and builds it.
    /// </summary>
    public sealed class ConventionalTransducerBuilder : IConventionalTransducerBuilder
    {
        private readonly ObservableValue<string> _serie = EquipmentValues.Observable(string.Empty, nameof(Serie));
        private readonly ObservableValue<string> _model = EquipmentValues.Observable(string.Empty, nameof(Model));
        private readonly ObservableValue<string> _userDefinedIdentifier = EquipmentValues.Observable(string.Empty, nameof(UserDefinedIdentifier));
        private readonly BoundedValue<double> _frequency = EquipmentValues.Bounded(5e6, 0.0, 100e6, UnitType.Hertz, nameof(Frequency));
        private readonly ObservableValue<Shape> _elementShape = EquipmentValues.Observable(Shape.round, nameof(ElementShape));
        private readonly BoundedValue<double> _elementDiameter = EquipmentValues.Bounded(0.006, 0.0, 1.0, UnitType.Meter, nameof(ElementDiameter));
        private readonly BoundedValue<double> _elementLength = EquipmentValues.Bounded(0.006, 0.0, 1.0, UnitType.Meter, nameof(ElementLength));
        private readonly BoundedValue<double> _elementWidth = EquipmentValues.Bounded(0.006, 0.0, 1.0, UnitType.Meter, nameof(ElementWidth));
        private ConventionalRoundElement _roundElement = new ConventionalRoundElement();

        internal ConventionalTransducerBuilder()
        {
            EventHandler onChanged = (sender, e) => Changed?.Invoke();
            _serie.ValueChanged += onChanged;
            _model.ValueChanged += onChanged;
            _userDefinedIdentifier.ValueChanged += onChanged;
            _frequency.ValueChanged += onChanged;
            _elementShape.ValueChanged += onChanged;
            _elementDiameter.ValueChanged += onChanged;
            _elementLength.ValueChanged += onChanged;
            _elementWidth.ValueChanged += onChanged;
        }

        /// <summary>
        /// Raised when a value of the transducer changes.
        /// </summary>
        public event Action Changed;

        /// <summary>
        /// Serie of the transducer.
        /// </summary>
        public IObservableValue<string> Serie => _serie;

        /// <summary>
        /// Model of the transducer.
        /// </summary>
        public IObservableValue<string> Model => _model;

        /// <summary>
        /// Identifier the user gives to the transducer (its serial number).
        /// </summary>
        public IObservableValue<string> UserDefinedIdentifier => _userDefinedIdentifier;

        /// <summary>
        /// Nominal frequency.
        /// </summary>
        public IBoundedValue<double> Frequency => _frequency;

        /// <summary>
        /// Shape of the element.
        /// </summary>
        public IObservableValue<Shape> ElementShape => _elementShape;

        /// <summary>
        /// Diameter of a round element.
        /// </summary>
        public IBoundedValue<double> ElementDiameter => _elementDiameter;

        /// <summary>
        /// Length of a rectangular element.
        /// </summary>
        public IBoundedValue<double> ElementLength => _elementLength;

        /// <summary>
        /// Width of a rectangular element.
        /// </summary>
        public IBoundedValue<double> ElementWidth => _elementWidth;

        /// <summary>
        /// Takes the values of a transducer (a missing transducer empties the values).
        /// </summary>
        public void Initialize(IConventionalTransducer transducer)
        {
            _serie.SetValue(transducer?.Serie ?? string.Empty);
            _model.SetValue(transducer?.Model ?? string.Empty);
            _userDefinedIdentifier.SetValue(transducer?.UserDefinedIdentifier ?? string.Empty);
            _frequency.SetValue(transducer?.Frequency ?? 0.0);
            _elementShape.SetValue(transducer?.RectangularElement != null ? Shape.rectangular : Shape.round);
            _roundElement = transducer?.RoundElement == null ? new ConventionalRoundElement() : new ConventionalRoundElement(transducer.RoundElement);
            _elementDiameter.SetValue(_roundElement.Diameter);
            _elementLength.SetValue(transducer?.RectangularElement?.Length ?? 0.0);
            _elementWidth.SetValue(transducer?.RectangularElement?.Width ?? 0.0);
        }

        /// <summary>
        /// The transducer from the current values, with the element of the chosen shape.
        /// </summary>
        internal ConventionalTransducer BuildResult()
        {
            bool isRound = _elementShape.Value == Shape.round;
            return new ConventionalTransducer
            {
                Serie = _serie.Value,
                Model = _model.Value,
                UserDefinedIdentifier = _userDefinedIdentifier.Value,
                Frequency = _frequency.Value,
                RoundElement = isRound ? new ConventionalRoundElement(_roundElement) { Diameter = _elementDiameter.Value } : null,
                RectangularElement = isRound ? null : new ConventionalRectangularElement { Length = _elementLength.Value, Width = _elementWidth.Value }
            };
        }
    }
}
