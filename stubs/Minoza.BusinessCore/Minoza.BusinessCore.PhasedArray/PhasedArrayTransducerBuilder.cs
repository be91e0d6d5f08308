// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Linq;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Edits a phased array transducer and builds it.
    /// </summary>
    public sealed class PhasedArrayTransducerBuilder : IPhasedArrayTransducerBuilder
    {
        private readonly ObservableValue<string> _serie = EquipmentValues.Observable(string.Empty, nameof(Serie));
        private readonly ObservableValue<string> _model = EquipmentValues.Observable(string.Empty, nameof(Model));
        private readonly ObservableValue<string> _userDefinedIdentifier = EquipmentValues.Observable(string.Empty, nameof(UserDefinedIdentifier));
        private readonly BoundedValue<double> _frequency = EquipmentValues.Bounded(5e6, 0.0, 100e6, UnitType.Hertz, nameof(Frequency));
        private readonly BoundedValue<int> _totalElementQuantity;
        private PhasedArrayTransducer _source = new PhasedArrayTransducer();

        internal PhasedArrayTransducerBuilder()
        {
            PrimaryAxisBuilder = new PhasedArrayAxisLayoutBuilder(PhasedArrayAxisLayoutType.Primary);
            SecondaryAxisBuilder = new PhasedArrayAxisLayoutBuilder(PhasedArrayAxisLayoutType.Secondary);
            _totalElementQuantity = new BoundedValueBuilder<int>(nameof(TotalElementQuantity))
                .SetValue(() => PrimaryAxisBuilder.ElementQuantity.Value * SecondaryAxisBuilder.ElementQuantity.Value, SetTotalElementQuantity)
                .SetFullBoundary(1, 1024)
                .BuildResult(nameof(TotalElementQuantity));
            PrimaryAxisBuilder.ElementQuantity.ValueChanged += (sender, e) => _totalElementQuantity.NotifyValuePropertyChanged();
            SecondaryAxisBuilder.ElementQuantity.ValueChanged += (sender, e) => _totalElementQuantity.NotifyValuePropertyChanged();
        }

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
        /// Layout along the primary axis.
        /// </summary>
        public PhasedArrayAxisLayoutBuilder PrimaryAxisBuilder { get; }

        /// <summary>
        /// Layout along the secondary axis.
        /// </summary>
        public PhasedArrayAxisLayoutBuilder SecondaryAxisBuilder { get; }

        /// <summary>
        /// Number of elements on both axes (setting it sets the primary quantity).
        /// </summary>
        public IBoundedValue<int> TotalElementQuantity => _totalElementQuantity;

        /// <summary>
        /// Takes the values of a transducer.
        /// </summary>
        internal void Initialize(IPhasedArrayTransducer transducer)
        {
            _source = transducer == null ? new PhasedArrayTransducer() : new PhasedArrayTransducer(transducer);
            _serie.SetValue(_source.Serie ?? string.Empty);
            _model.SetValue(_source.Model ?? string.Empty);
            _userDefinedIdentifier.SetValue(_source.UserDefinedIdentifier ?? string.Empty);
            _frequency.SetValue(_source.Frequency);
            PrimaryAxisBuilder.Initialize(_source.PrimaryAxis);
            SecondaryAxisBuilder.Initialize(_source.SecondaryAxis);
        }

        /// <summary>
        /// Makes the values read-only or editable.
        /// </summary>
        internal void SetReadOnly(bool isReadOnly)
        {
            _frequency.IsReadOnly = isReadOnly;
            _totalElementQuantity.IsReadOnly = isReadOnly;
            PrimaryAxisBuilder.SetReadOnly(isReadOnly);
            SecondaryAxisBuilder.SetReadOnly(isReadOnly);
        }

        /// <summary>
        /// The transducer from the current values; its elements follow the layout (kept when their number does not change).
        /// </summary>
        internal PhasedArrayTransducer BuildResult()
        {
            var transducer = new PhasedArrayTransducer(_source)
            {
                Serie = _serie.Value,
                Model = _model.Value,
                UserDefinedIdentifier = _userDefinedIdentifier.Value,
                Frequency = _frequency.Value,
                PrimaryAxis = PrimaryAxisBuilder.BuildResult(),
                SecondaryAxis = SecondaryAxisBuilder.BuildResult()
            };
            int primaryQuantity = transducer.PrimaryAxis.ElementQuantity;
            int quantity = primaryQuantity * transducer.SecondaryAxis.ElementQuantity;
            if (transducer.Elements.Count != quantity)
            {
                transducer.Elements = Enumerable.Range(0, quantity)
                    .Select(number => new PhasedArrayElement { Number = number, PrimaryIndex = number % primaryQuantity, SecondaryIndex = number / primaryQuantity, Enabled = true })
                    .ToList();
            }

            return transducer;
        }

        private void SetTotalElementQuantity(int quantity)
        {
            PrimaryAxisBuilder.ElementQuantity.Value = System.Math.Max(1, quantity / System.Math.Max(1, SecondaryAxisBuilder.ElementQuantity.Value));
        }
    }
}
