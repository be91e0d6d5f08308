/*
 * Exposes an encoder simulation mode and two simulated encoder positions in millimetres as
 * presentation properties, and forwards each change to the business encoding's simulation. The
 * constructor builds each property over a choice or bounded value. The getter of that value reads
 * a private field, and its setter stores the field and then pushes it to the business layer for
 * encoder 0 or 1. The positions are writable only while the mode is UserDefined, so a mode change
 * re-announces their read-only state. Their resolution comes from the data area according to the
 * encoder's axis, and a scan resolution change makes both positions re-adjust.
 */
using System;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Mechanical;

namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// Mode and positions live in local fields that the value getters return; the business layer
    /// only receives writes from the setters.
    /// </summary>
    public class EncoderSimulation : IEncoderSimulation
    {
        private readonly IEncoding _businessEncoding;
        private readonly Minoza.BusinessCore.IDataArea _dataArea;
        private readonly BoundedValue<double> _firstEncoderPositionValue;
        private readonly BoundedValue<double> _secondEncoderPositionValue;
        /// <summary>
        /// Encoder indices 0 and 1 identify the two simulated encoders; every write and resolution
        /// lookup for the first and second position goes through these identifiers.
        /// </summary>
        private readonly BusinessCore.Mechanical.EncoderIdentifier _firstEncoderIdentifier = BusinessCore.Mechanical.EncoderIdentifier.Create(0);
        private readonly BusinessCore.Mechanical.EncoderIdentifier _secondEncoderIdentifier = BusinessCore.Mechanical.EncoderIdentifier.Create(1);
        /// <summary>
        /// Starts as None, so both positions begin read-only until the mode is set to UserDefined.
        /// </summary>
        private Model.Inspection.Encoder.EncoderSimulationType _encoderSimulationTypeValue;
        private double _firstEncoderPosition;
        private double _secondEncoderPosition;

        public EncoderSimulation(IEncoding businessEncoding, Minoza.BusinessCore.IDataArea dataArea)
        {
            // Both dependencies are checked before any use, because the constructor subscribes to
            // the data area and the setters call into the encoding.
            businessEncoding.ThrowIfNull(nameof(businessEncoding));
            dataArea.ThrowIfNull(nameof(dataArea));

            _businessEncoding = businessEncoding;
            _dataArea = dataArea;
            _encoderSimulationTypeValue = Model.Inspection.Encoder.EncoderSimulationType.None;

            // Every member of the model enum is offered as a choice, so Convert must map each of
            // them or selecting one throws.
            ChoiceValue<Model.Inspection.Encoder.EncoderSimulationType> encoderSimulationTypeChoiceValue =
                ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<Model.Inspection.Encoder.EncoderSimulationType>()
                    .Reset()
                    .SetAvailableItemsLocal(Enum.GetValues(typeof(Model.Inspection.Encoder.EncoderSimulationType)).Cast<Model.Inspection.Encoder.EncoderSimulationType>())
                    .SetValue(()=>_encoderSimulationTypeValue, SetEncoderSimulationType)
                    .BuildResult("EncoderSimulationType");

            EncoderSimulationType = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<Model.Inspection.Encoder.EncoderSimulationType>()
                                                       .SetSourceValue(encoderSimulationTypeChoiceValue)
                                                       .BuildResult("EncoderSimulationType");

            // One pooled builder serves both positions, so each chain starts with Reset.
            BoundedValueBuilder<double> doubleValueBuilder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>();
             _firstEncoderPositionValue = doubleValueBuilder.Reset()
                                                            .SetUnitType(UnitType.Mm)
                                                            .SetBoundaryStrategy(new UnlimitedBoundary<double>())
                                                            .SetDelegatedResolution(GetFirstEncoderResolution, null)
                                                            .SetReadOnly(()=>_encoderSimulationTypeValue != Model.Inspection.Encoder.EncoderSimulationType.UserDefined)
                                                            .SetValue(()=>_firstEncoderPosition, SetFirstEncoderPosition)
                                                            .BuildResult("FirstEncoderPosition");

             _secondEncoderPositionValue = doubleValueBuilder.Reset()
                                                             .SetUnitType(UnitType.Mm)
                                                             .SetBoundaryStrategy(new UnlimitedBoundary<double>())
                                                             .SetDelegatedResolution(GetSecondEncoderResolution, null)
                                                             .SetReadOnly(()=>_encoderSimulationTypeValue != Model.Inspection.Encoder.EncoderSimulationType.UserDefined)
                                                             .SetValue(()=>_secondEncoderPosition, SetSecondEncoderPosition)
                                                             .BuildResult("SecondEncoderPosition");

            NumericPropertyBuilder<double> doubleNumericPropertyBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>();
            FirstEncoderPosition = doubleNumericPropertyBuilder.Reset()
                                                               .SetUnit(UnitType.Mm)
                                                               .AddUnitParameters(UnitType.Mm, new[] { 0.1, 1.0, 10.0, 100.0 }, 1.0, 1)
                                                               .SetSourceValue(_firstEncoderPositionValue)
                                                               .BuildResult("FirstEncoderPosition");

            SecondEncoderPosition = doubleNumericPropertyBuilder.Reset()
                                                                .SetUnit(UnitType.Mm)
                                                                .AddUnitParameters(UnitType.Mm, new[] { 0.1, 1.0, 10.0, 100.0 }, 1.0, 1)
                                                                .SetSourceValue(_secondEncoderPositionValue)
                                                                .BuildResult("SecondEncoderPosition");

            // A scan-axis encoder takes its resolution from ScanResolution, so both positions are
            // asked to re-adjust when that value changes; index cell resolution changes are not
            // subscribed here.
            _dataArea.ScanResolution.ValueChanged += ScanResolutionChanged;
        }

        private void ScanResolutionChanged(object sender, EventArgs e)
        {
            _firstEncoderPositionValue.ForceAdjust();
            _secondEncoderPositionValue.ForceAdjust();
        }

        /// <summary>
        /// The field is updated first and the same value is then sent to the business simulation
        /// for encoder 0.
        /// </summary>
        private void SetFirstEncoderPosition(double value)
        {
            _firstEncoderPosition = value;
            _businessEncoding.EncoderSimulation.SetEncoderPosition(_firstEncoderIdentifier, _firstEncoderPosition);
        }

        private void SetSecondEncoderPosition(double value)
        {
            _secondEncoderPosition = value;
            _businessEncoding.EncoderSimulation.SetEncoderPosition(_secondEncoderIdentifier, _secondEncoderPosition);
        }

        private double GetSecondEncoderResolution()
        {
            return GetEncoderResolution(_secondEncoderIdentifier);
        }

        private double GetFirstEncoderResolution()
        {
            return GetEncoderResolution(_firstEncoderIdentifier);
        }

        /// <summary>
        /// Returns 1.0 for an encoder that is not part of the current inspection. Otherwise the
        /// axis decides: Scan uses the data area's scan resolution, Index uses the index cell
        /// resolution, and any other axis throws NotSupportedException.
        /// </summary>
        private double GetEncoderResolution(BusinessCore.Mechanical.EncoderIdentifier encoderIdentifier)
        {
            if (!_businessEncoding.IsEncoderInCurrentInspection(encoderIdentifier))
            {
                return 1.0;
            }
            BusinessCore.Mechanical.EncoderAxis encoderAxis = _businessEncoding.GetAxisFromEncoderIdentifier(encoderIdentifier);
            switch (encoderAxis)
            {
                case BusinessCore.Mechanical.EncoderAxis.Scan:
                    return _dataArea.ScanResolution.Value;
                case BusinessCore.Mechanical.EncoderAxis.Index:
                    return _dataArea.IndexCellResolution.Value;
                default:
                    throw new NotSupportedException($"Encoders on {encoderAxis} axis are not supported yet");
            }
        }

        /// <summary>
        /// Assigning the current mode returns early, so neither the business layer nor the position
        /// values see a change. Otherwise the mode is stored, converted and sent to the business
        /// layer. Both positions then announce a read-only change, because their read-only delegate
        /// depends on this mode.
        /// </summary>
        private void SetEncoderSimulationType(Model.Inspection.Encoder.EncoderSimulationType value)
        {
            if (_encoderSimulationTypeValue == value)
            {
                return;
            }

            _encoderSimulationTypeValue = value;
            _businessEncoding.EncoderSimulation.SetEncoderSimulationType(Convert(_encoderSimulationTypeValue));
            _firstEncoderPositionValue.NotifyReadOnlyPropertyChanged();
            _secondEncoderPositionValue.NotifyReadOnlyPropertyChanged();
        }

        /// <summary>
        /// Maps the model enum to the business enum member of the same name; any value outside
        /// None, Constant and UserDefined throws NotSupportedException.
        /// </summary>
        private static Minoza.BusinessCore.Mechanical.EncoderSimulationType Convert(Model.Inspection.Encoder.EncoderSimulationType value)
        {
            switch (value)
            {
                case Model.Inspection.Encoder.EncoderSimulationType.Constant: return Minoza.BusinessCore.Mechanical.EncoderSimulationType.Constant;
                case Model.Inspection.Encoder.EncoderSimulationType.UserDefined: return Minoza.BusinessCore.Mechanical.EncoderSimulationType.UserDefined;
                case Model.Inspection.Encoder.EncoderSimulationType.None: return Minoza.BusinessCore.Mechanical.EncoderSimulationType.None;
                default: throw new NotSupportedException($"{value} not supported");
            }
        }

        public IChoiceProperty<Model.Inspection.Encoder.EncoderSimulationType> EncoderSimulationType { get; }

        public INumericProperty<double> FirstEncoderPosition { get; }

        public INumericProperty<double> SecondEncoderPosition { get; }
    }
}
