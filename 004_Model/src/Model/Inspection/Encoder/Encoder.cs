/*
 * Wraps a business-layer encoder as a model encoder that exposes each setting as a bindable
 * property. Each property is built from the shared builder pools over the matching value of the
 * business encoder. It is marked externally read-only while the state machine is in the analysis
 * state. Enum settings pass through model converters. Numeric settings carry separate unit
 * parameters for millimetre and inch. Resolution per step has no stored value of its own: it is
 * computed as the reciprocal of the business resolution, and resolution change events are relayed
 * so that it refreshes. The model identifier is the business identifier shifted up by one.
 */
using System;
using Minoza.BusinessCore.Mechanical;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using BaseUtil.Net.Utilities;

namespace Minoza.Model.Inspection.Encoder
{
    internal sealed class Encoder : IEncoder, IDisposable
    {
        #region Fields
        /// <summary>
        /// Every property below is built over a value of this business encoder, and the constructor
        /// assigns this field before any initializer reads it.
        /// </summary>
        private readonly BusinessCore.Mechanical.IEncoder _businessEncoder;
        private readonly NumericProperty<double> _resolution;
        private readonly NumericProperty<double> _resolutionPerStep;
        private readonly NumericProperty<double> _tolerance;

        /// <summary>
        /// The choice properties translate between the business enums and the model enums through
        /// converters from ModelEnumsConverter.
        /// </summary>
        private readonly ConvertibleChoiceProperty<BusinessCore.Mechanical.EncoderType, Model.Inspection.Encoder.EncoderType> _type;
        private readonly ConvertibleChoiceProperty<BusinessCore.Mechanical.Polarity, Model.Inspection.Encoder.Polarity> _polarity;
        private readonly ConvertibleChoiceProperty<BusinessCore.Mechanical.DirectionMode, Model.Inspection.Encoder.DirectionMode> _direction;

        /// <summary>
        /// Built over the business encoder's ResetOtherEncoderOnCount value.
        /// </summary>
        private readonly ValueProperty<bool> _doesPresetOnOtherEncoder;
        #endregion

        #region Properties
        /// <summary>
        /// Numbered one higher than the business identifier, for example business 0 becomes model
        /// 1; see CreateEncoderIdentifier.
        /// </summary>
        public Model.Inspection.Encoder.EncoderIdentifier Identifier { get; }
        public IChoiceProperty<Model.Inspection.Encoder.EncoderType> Type
        {
            get
            {
                return _type;
            }
        }

        public INumericProperty<double> Resolution
        {
            get
            {
                return _resolution;
            }
        }
        public INumericProperty<double> ResolutionPerStep
        {
            get
            {
                return _resolutionPerStep;
            }
        }

        public INumericProperty<double> Tolerance
        {
            get
            {
                return _tolerance;
            }
        }

        public IChoiceProperty<Model.Inspection.Encoder.Polarity> Polarity
        {
            get
            {
                return _polarity;
            }
        }

        public IChoiceProperty<Model.Inspection.Encoder.DirectionMode> Direction
        {
            get
            {
                return _direction;
            }
        }
        public IValueProperty<bool> DoesPresetOnOtherEncoder
        {
            get
            {
                return _doesPresetOnOtherEncoder;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Forwards straight to the business encoder. The model side keeps no copy of the maximum.
        /// </summary>
        public void SetMaximumTolerance(double maximumTolerance)
        {
            _businessEncoder.SetMaximumTolerance(maximumTolerance);
        }

        #endregion

        #region Constructors, Destructor
        /// <summary>
        /// The null check runs before anything else. CreateEncoderIdentifier and every Initialize
        /// method read _businessEncoder, so the field must be assigned before they are called.
        /// </summary>
        internal Encoder(BusinessCore.Mechanical.IEncoder businessEncoder)
        {
            if (businessEncoder == null)
            {
                throw new ArgumentNullException(nameof(businessEncoder));
            }

            this._businessEncoder = businessEncoder;
            Identifier = CreateEncoderIdentifier();

            // The initializers fill readonly fields through out parameters, which is only allowed
            // from inside the constructor.
            InitializeType(out _type);
            InitializeResolution(out _resolution, out _resolutionPerStep);
            InitializePolarity(out _polarity);
            InitializeDirection(out _direction);
            InitializeTolerance(out _tolerance);
            InitializeDoesPresetOnOtherEncoder(out _doesPresetOnOtherEncoder);
        }
        private void InitializeDoesPresetOnOtherEncoder(out ValueProperty<bool> doesPresetOnFirstEncoder)
        {
            // Editable only while the state machine is not in the analysis state. The property
            // name is derived with nameof, so a rename of the public property carries through.
            doesPresetOnFirstEncoder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(null, "InitializeDoesPresetOnOtherEncoder")
                                                         .SetSourceValue(_businessEncoder.ResetOtherEncoderOnCount)
                                                         .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                                                         .BuildResult($"{nameof(DoesPresetOnOtherEncoder)}_Property");
        }

        private void InitializeDirection(out ConvertibleChoiceProperty<BusinessCore.Mechanical.DirectionMode, Model.Inspection.Encoder.DirectionMode> direction)
        {
            direction = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Mechanical.DirectionMode, Model.Inspection.Encoder.DirectionMode>(null, "InitializeDirection")
                                                 .SetSourceValue(_businessEncoder.DirectionMode)
                                                 .SetConverter(ModelEnumsConverter.EncoderDirectionModeConverter)
                                                 .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                                                 .BuildResult("Direction_Property");
            // Records the class name and the building method on the property for debugging.
            direction.UpdateDebugInformation(GetType().FullName, "InitializeDirection");
        }

        private void InitializeTolerance(out NumericProperty<double> tolerance)
        {
            // The display unit follows the shared distance unit choice. Millimetre and inch each
            // register their own step list and format parameters.
            tolerance = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "InitializeTolerance")
                .SetSourceValue(_businessEncoder.Tolerance)
                .SetUnit(Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                .AddUnitParameters(UnitType.Millimeter, new[] { 0.01, 0.1, 1.0 }, 0.1, 2)
                .AddUnitParameters(UnitType.Inch, new[] { 0.1, 1.0, 10.0 }, 0.1, 3)
                .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                .BuildResult("Tolerance_Property");
            tolerance.UpdateDebugInformation(GetType().FullName, "InitializeTolerance");
        }

        private void InitializePolarity(out ConvertibleChoiceProperty<BusinessCore.Mechanical.Polarity, Model.Inspection.Encoder.Polarity> polarity)
        {
            polarity = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Mechanical.Polarity, Model.Inspection.Encoder.Polarity>(null, "InitializePolarity")
                .SetSourceValue(_businessEncoder.Polarity)
                .SetConverter(ModelEnumsConverter.EncoderPolarityConverter)
                .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                .BuildResult("Polarity_Property");
            polarity.UpdateDebugInformation(GetType().FullName, "InitializePolarity");
        }

        private void InitializeResolution(out NumericProperty<double> resolution, out NumericProperty<double> resolutionPerStep)
        {
            // Resolution is expressed in steps per distance unit, so its unit comes from the
            // shared steps-per-distance choice rather than the distance choice.
            resolution = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "InitializeResolution")
                                             .SetSourceValue(_businessEncoder.Resolution)
                                             .SetUnit(Minoza.Model.Tool.Units.Instance.StepPerDistanceUnitType.ChoiceValue)
                                             .AddUnitParameters(UnitType.StepPerMillimeter, new[] { 0.01, 0.1, 1.0 }, 0.1, 2)
                                             .AddUnitParameters(UnitType.StepPerInch, new[] { 0.1, 1.0, 10.0 }, 0.1, 3)
                                             .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                                             .BuildResult("Resolution_Property");
            resolution.UpdateDebugInformation(GetType().FullName, "InitializeResolution");

            // The derived value stores nothing. Its getter returns 1 / Resolution and its setter
            // writes 1 / value back into the business resolution. For example, 20 steps/mm reads
            // as 0.05 mm per step, and entering 0.1 mm per step sets the resolution to 10. A
            // resolution of 0 reads as positive infinity, because Math.Pow(0, -1) returns that
            // value and does not throw.
            var resolutionPerStepValue = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(null, "InitializeResolution").Reset()
                                           .SetValue(() =>
                                           {
                                               return Math.Pow(_businessEncoder.Resolution.Value, -1);
                                           },
                                                     (value) =>
                                                     {
                                                         _businessEncoder.Resolution.Value = Math.Pow(value, -1);
                                                     })
                                           .SetUnitType(UnitType.Millimeter)
                                           .BuildResult();
            // The derived value has no change source of its own. Without this relay,
            // ResolutionPerStep would keep showing the old reciprocal after Resolution changes.
            // The lambda also keeps resolutionPerStepValue alive for as long as resolution holds
            // the handler.
            resolution.PropertyChanged += (s, e) => resolutionPerStepValue.NotifyValuePropertyChanged();

            // Presents the reciprocal as a distance, using the same millimetre and inch parameters
            // as Tolerance.
            resolutionPerStep = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(null, "InitializeResolution")
                                                   .SetSourceValue(resolutionPerStepValue)
                                                   .SetUnit(Minoza.Model.Tool.Units.Instance.DistanceUnitType.ChoiceValue)
                                                   .AddUnitParameters(UnitType.Millimeter, new[] { 0.01, 0.1, 1.0 }, 0.1, 2)
                                                   .AddUnitParameters(UnitType.Inch, new[] { 0.1, 1.0, 10.0 }, 0.1, 3)
                                                   .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                                                   .BuildResult("ResolutionPerStep_Property");
            resolutionPerStep.UpdateDebugInformation(GetType().FullName, "InitializeResolution");
        }

        private void InitializeType(out ConvertibleChoiceProperty<BusinessCore.Mechanical.EncoderType, Model.Inspection.Encoder.EncoderType> type)
        {
            // Builds the encoder type choice over the business EncoderType, translated by
            // EncoderTypeConverter.
            type = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.Mechanical.EncoderType, Model.Inspection.Encoder.EncoderType>(null, "InitializeType")
                                            .SetSourceValue(_businessEncoder.EncoderType)
                                            .SetConverter(ModelEnumsConverter.EncoderTypeConverter)
                                            .SetExternalReadOnly(StateMachineAccessor.Instance.IsInAnalysisState)
                                            .BuildResult("Type_Property");
            type.UpdateDebugInformation(GetType().FullName, "InitializeType");
        }

        /// <summary>
        /// Disposes the built properties held in fields; the instance should not be used
        /// afterwards.
        /// </summary>
        public void Dispose()
        {
            _resolution.Dispose();
            _type.Dispose();
            _polarity.Dispose();
            _direction.Dispose();
            _doesPresetOnOtherEncoder.Dispose();
        }
        #endregion

        /// <summary>
        /// Shifts the business number up by one, for example business 2 becomes model 3.
        /// EncoderIdentifierConverter uses the same offset in both directions.
        /// </summary>
        private Model.Inspection.Encoder.EncoderIdentifier CreateEncoderIdentifier()
        {
            return new Model.Inspection.Encoder.EncoderIdentifier(_businessEncoder.Identifier.ToUint() + 1);
        }
    }
}
