// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using FormationType = Minoza.Model.UltrasoundTechnology.FormationType;

namespace Minoza.BusinessCore.FocalLaws
{
    /// <summary>
    /// The values every phased array formation keeps: aperture and focusing; it tells when one of its values changes.
    /// </summary>
    public abstract class PhasedArrayBeamGenerationParameters : IPhasedArrayBeamGenerationParameters
    {
        /// <summary>
        /// Largest element number the parameters accept.
        /// </summary>
        protected const int MaximumElement = 1024;

        private readonly List<IObservableValue<int>> _integerValues = new List<IObservableValue<int>>();
        private readonly List<IObservableValue<double>> _values = new List<IObservableValue<double>>();
        private readonly ChoiceValue<FocusingDepthType> _focusingDepthType;
        private bool _isDisposed;

        /// <summary>
        /// Creates the values of a formation into a specimen (the source's when none is given) from another formation's,
        /// or from defaults when there is none.
        /// </summary>
        protected PhasedArrayBeamGenerationParameters(FormationType beamFormationType, ISpecimen specimen, IPhasedArrayBeamGenerationParameters source)
        {
            BeamFormationType = beamFormationType;
            Specimen = specimen ?? source?.Specimen;
            _focusingDepthType = EquipmentValues.Choice(source?.FocusingDepthType.Value ?? BusinessCore.FocusingDepthType.TrueDepth, nameof(FocusingDepthType),
                (FocusingDepthType[])Enum.GetValues(typeof(FocusingDepthType)));
            _focusingDepthType.ValueChanged += OnValueChanged;
            FocusDepth = Watch(EquipmentValues.Bounded(source?.FocusDepth.Value ?? 0.05, 0.0, 10.0, UnitType.Meter, nameof(FocusDepth)));
            FirstElement = Watch(EquipmentValues.Bounded(source?.FirstElement.Value ?? 1, 1, MaximumElement, UnitType.None, nameof(FirstElement)));
            ElementAperture = Watch(EquipmentValues.Bounded(source?.ElementAperture.Value ?? 16, 1, MaximumElement, UnitType.None, nameof(ElementAperture)));
        }

        /// <summary>
        /// Raised when a parameter changes.
        /// </summary>
        public event Action OnBeamGenerationParametersChanged;

        /// <summary>
        /// The formation the parameters generate.
        /// </summary>
        public FormationType BeamFormationType { get; }

        /// <summary>
        /// The specimen the beams go into.
        /// </summary>
        public ISpecimen Specimen { get; }

        /// <summary>
        /// How the focus depth is measured.
        /// </summary>
        public IChoiceValue<FocusingDepthType> FocusingDepthType => _focusingDepthType;

        /// <summary>
        /// Focus depth.
        /// </summary>
        public IBoundedValue<double> FocusDepth { get; }

        /// <summary>
        /// First element (from 1) of the first beam.
        /// </summary>
        public IBoundedValue<int> FirstElement { get; }

        /// <summary>
        /// Number of elements of a beam.
        /// </summary>
        public IBoundedValue<int> ElementAperture { get; }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            _focusingDepthType.ValueChanged -= OnValueChanged;
            _focusingDepthType.Dispose();
            foreach (IObservableValue<int> value in _integerValues)
            {
                value.ValueChanged -= OnValueChanged;
                (value as IDisposable)?.Dispose();
            }

            foreach (IObservableValue<double> value in _values)
            {
                value.ValueChanged -= OnValueChanged;
                (value as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Tells the value's changes as parameter changes.
        /// </summary>
        protected BoundedValue<int> Watch(BoundedValue<int> value)
        {
            value.ValueChanged += OnValueChanged;
            _integerValues.Add(value);
            return value;
        }

        /// <summary>
        /// Tells the value's changes as parameter changes.
        /// </summary>
        protected BoundedValue<double> Watch(BoundedValue<double> value)
        {
            value.ValueChanged += OnValueChanged;
            _values.Add(value);
            return value;
        }

        private void OnValueChanged(object sender, EventArgs e)
        {
            OnBeamGenerationParametersChanged?.Invoke();
        }
    }
}
