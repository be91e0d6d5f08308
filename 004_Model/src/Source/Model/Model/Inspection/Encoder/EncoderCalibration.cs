/*
 * Drives calibration of one encoder. It holds the latest reading pushed in through
 * SetBusinessEncoderData and a user-editable target position, and asks the business encoder to
 * compute a calibration from the raw tick and that target. CanCalibrate is recomputed after every
 * new reading and every target change, and Calibrate may be called only while it is true. A
 * successful calculation writes the new resolution and polarity onto the business encoder.
 * Resolution-limit failures come back as model errors in the system step-per-distance unit.
 * RestoreOriginalSettings rolls the business encoder settings back through a restorer built at
 * construction, and Dispose releases the properties and values created here.
 */
using System;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Diagnostic;
using Minoza.Model.Inspection.Encoder.Calibration;
using EncoderCalibrationResult = Minoza.Model.Inspection.Encoder.Calibration.EncoderCalibrationResult;
using EncoderCalibrateResultType = Minoza.Model.Inspection.Encoder.Calibration.EncoderCalibrateResultType;
using BusinessEncoderCalibrationResult = Minoza.BusinessCore.Mechanical.EncoderCalibrationResult;
using BusinessEncoderCalibrateResultType = Minoza.BusinessCore.Mechanical.EncoderCalibrateResultType;

namespace Minoza.Model.Inspection.Encoder
{
    internal sealed class EncoderCalibration : IEncoderCalibration
    {
        /// <summary>
        /// Unit attached to the current-position value; positions passed to SetBusinessEncoderData
        /// are stored as given, in counts.
        /// </summary>
        private const UnitType BusinessEncoderDataUnit = UnitType.Counts;
        private readonly BusinessCore.Mechanical.IEncoder _businessEncoder;
        private readonly BoundedValue<double> _currentEncoderPosition;
        private readonly ObservableValue<bool> _canCalibrateValue;
        private readonly DisposableComposite _disposables;
        private readonly IObservableValue<UnitType> _systemDistanceUnitType;
        private readonly IObservableValue<UnitType> _systemStepPerDistanceUnitType;
        private readonly Tool.IStateRestorer _originalSettingsRestorer;

        /// <summary>
        /// Backing store for TargetPosition. Calculate reads it, and it changes only through
        /// SetTargetPosition so that CanCalibrate follows every new target.
        /// </summary>
        private double _targetPosition;
        /// <summary>
        /// Raw tick from the latest reading, and the value Calculate sends to the business encoder;
        /// it stays 0 until SetBusinessEncoderData first runs.
        /// </summary>
        private int _currentEncoderTick;

        public IEncoder Encoder { get; }

        public IReadOnlyNumericProperty<double> CurrentPosition { get; }
        public INumericProperty<double> TargetPosition { get; }
        public IValueProperty<bool> CanCalibrate { get; }

        public EncoderCalibration(
            IEncoder encoder,
            BusinessCore.Mechanical.IEncoder businessEncoder,
            IObservableValue<UnitType> systemDistanceUnitType,
            IObservableValue<UnitType> systemStepPerDistanceUnitType)
        {
            encoder.ThrowIfNull(nameof(encoder));
            businessEncoder.ThrowIfNull(nameof(businessEncoder));
            systemDistanceUnitType.ThrowIfNull(nameof(systemDistanceUnitType));
            systemStepPerDistanceUnitType.ThrowIfNull(nameof(systemStepPerDistanceUnitType));

            Encoder = encoder;
            _businessEncoder = businessEncoder;
            _systemDistanceUnitType = systemDistanceUnitType;
            _systemStepPerDistanceUnitType = systemStepPerDistanceUnitType;
            // Built from the business encoder before anything in this class writes to it, so
            // Restore works from the settings held when this object was created.
            _originalSettingsRestorer = GetOriginalSettingsRestorer(businessEncoder);
            _disposables = new DisposableComposite();

            _currentEncoderPosition = CreateCurrentEncoderPositionValue(nameof(CurrentPosition));
            NumericProperty<double> currentPositionProperty = CreateEncoderPositionProperty(_currentEncoderPosition, nameof(CurrentPosition));
            CurrentPosition = currentPositionProperty;

            // Must be assigned before CreateCanCalibrateValue below, which runs Calculate with
            // this target and the initial tick of 0 to seed CanCalibrate.
            _targetPosition = 508;
            BoundedValue<double> targetPositionValue = CreateTargetEncoderPositionValue(nameof(TargetPosition));
            NumericProperty<double> targetPositionProperty = CreateEncoderPositionProperty(targetPositionValue, nameof(TargetPosition));
            TargetPosition = targetPositionProperty;

            // The value must exist before CreateCanCalibrateProperty, which reads this field, and
            // before any reading or target change, since UpdateCanCalibrate writes to it.
            _canCalibrateValue = CreateCanCalibrateValue();
            ValueProperty<bool> canCalibrateProperty = CreateCanCalibrateProperty();
            CanCalibrate = canCalibrateProperty;

            // Registered in creation order so that Dispose releases all six through the composite.
            _disposables.Add(currentPositionProperty);
            _disposables.Add(_currentEncoderPosition);
            _disposables.Add(targetPositionProperty);
            _disposables.Add(targetPositionValue);
            _disposables.Add(canCalibrateProperty);
            _disposables.Add(_canCalibrateValue);
        }

        /// <summary>
        /// Runs the calculation again rather than reusing the one behind CanCalibrate, so the
        /// latest tick and target are used. Example: a MaximumResolutionExceeded result is not an
        /// invalid-input type, so CanCalibrate stays true and this method returns an error carrying
        /// the allowed bounds instead of throwing.
        /// </summary>
        public EncoderCalibrationResult Calibrate()
        {
            EnsureCanCalibrate();

            BusinessEncoderCalibrationResult calculationResult = Calculate();
            bool isSuccess = calculationResult.Type == BusinessEncoderCalibrateResultType.Success;
            if (isSuccess)
            {
                ApplyCalibrationResult(calculationResult);
                return EncoderCalibrationResult.CreateSuccess();
            }

            return CreateModelError(calculationResult);
        }

        public void Dispose() =>
            _disposables.Dispose();

        public void RestoreOriginalSettings() =>
            _originalSettingsRestorer.Restore();

        /// <summary>
        /// Called with each new reading. The position only feeds the displayed CurrentPosition, the
        /// tick is kept for Calculate, and CanCalibrate is recomputed right after both are stored.
        /// </summary>
        internal void SetBusinessEncoderData(double position, int tick)
        {
            _currentEncoderPosition.SetValue(position);
            _currentEncoderTick = tick;

            UpdateCanCalibrate();
        }

        /// <summary>
        /// Wraps a bounded value in a numeric property shown in the system distance unit and named
        /// after the given property with a _Property suffix.
        /// </summary>
        private NumericProperty<double> CreateEncoderPositionProperty(
            IBoundedValue<double> boundedValue,
            string propertyName)
        {
            const string DefaultName = nameof(CreateEncoderPositionProperty);
            var result = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, DefaultName)
                .SetSourceValue(boundedValue)
                .SetUnit(_systemDistanceUnitType)
                .BuildResult(propertyName + "_Property");
            result.UpdateDebugInformation(GetType().FullName, DefaultName);
            return result;
        }

        /// <summary>
        /// Writes only resolution and polarity; the other settings covered by the restorer are left
        /// unchanged.
        /// </summary>
        private void ApplyCalibrationResult(BusinessEncoderCalibrationResult result)
        {
            double newResolution = result.Resolution;
            _businessEncoder.Resolution.Value = newResolution;

            BusinessCore.Mechanical.Polarity newPolarity = result.Polarity;
            _businessEncoder.Polarity.Value = newPolarity;
        }

        /// <summary>
        /// Read-only observable seeded with the current GetCanCalibrate result; later changes
        /// arrive through UpdateCanCalibrate.
        /// </summary>
        private ObservableValue<bool> CreateCanCalibrateValue()
        {
            const string DefaultName = nameof(CreateCanCalibrateValue);
            bool value = GetCanCalibrate();
            var observableValue = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, DefaultName)
                .SetReadOnly(true)
                .SetValue(value)
                .BuildResult(nameof(CanCalibrate) + "_Value");
            return observableValue;
        }

        private ValueProperty<bool> CreateCanCalibrateProperty()
        {
            const string DefaultName = nameof(CreateCanCalibrateProperty);
            var property = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging, DefaultName)
                .SetSourceValue(_canCalibrateValue)
                .BuildResult(nameof(CanCalibrate) + "_Property");
            return property;
        }

        /// <summary>
        /// Maps the two resolution-limit failures to model errors. Every other result type throws,
        /// because the invalid-input types keep CanCalibrate false and EnsureCanCalibrate stops
        /// Calibrate before it gets here.
        /// </summary>
        private EncoderCalibrationResult CreateModelError(BusinessEncoderCalibrationResult result)
        {
            switch (result.Type)
            {
                case BusinessEncoderCalibrateResultType.MinimumResolutionExceeded:
                    return CreateModelError(EncoderCalibrateResultType.MinimumResolutionExceeded, result.MinimumResolution, result.MaximumResolution);

                case BusinessEncoderCalibrateResultType.MaximumResolutionExceeded:
                    return CreateModelError(EncoderCalibrateResultType.MaximumResolutionExceeded, result.MinimumResolution, result.MaximumResolution);

                default:
                    throw new InvalidOperationException("All other errors are supposed to put CanCalibrate to false.");
            }
        }

        /// <summary>
        /// Copies both fields into locals and asks the business encoder for a result. This method
        /// writes no field, so GetCanCalibrate can use it as a test.
        /// </summary>
        private BusinessEncoderCalibrationResult Calculate()
        {
            int currentEncoderTick = _currentEncoderTick;
            double targetPosition = _targetPosition;

            return _businessEncoder.Calibrate(currentEncoderTick, targetPosition);
        }

        /// <summary>
        /// False only for the two invalid-input result types. Success and the resolution-limit
        /// results both give true, so Calibrate can report those limits.
        /// </summary>
        private bool GetCanCalibrate()
        {
            BusinessEncoderCalibrationResult result = Calculate();
            return !IsInvalidInputResultType(result.Type);
        }

        private void UpdateCanCalibrate()
        {
            bool canCalibrate = GetCanCalibrate();
            _canCalibrateValue.SetValue(canCalibrate);
        }

        /// <summary>
        /// The value reads and writes _targetPosition through delegates, so every set goes through
        /// SetTargetPosition. Its boundaries span the full double range, leaving the validity check
        /// to CanCalibrate.
        /// </summary>
        private BoundedValue<double> CreateTargetEncoderPositionValue(string propertyName)
        {
            const string DefaultName = nameof(CreateTargetEncoderPositionValue);
            var value = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, DefaultName)
                .SetValue(GetTargetPosition, SetTargetPosition)
                .SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(UnitType.Millimeter)
                .BuildResult(propertyName + "_Value");
            return value;
        }

        private double GetTargetPosition() =>
            _targetPosition;

        /// <summary>
        /// Recomputing CanCalibrate right after storing the new target keeps Calibrate's
        /// precondition in step with it.
        /// </summary>
        private void SetTargetPosition(double targetPosition)
        {
            _targetPosition = targetPosition;
            UpdateCanCalibrate();
        }

        /// <summary>
        /// Guards Calibrate: throws InvalidOperationException whenever CanCalibrate reads false.
        /// </summary>
        private void EnsureCanCalibrate()
        {
            if (CanCalibrate.Value)
            {
                return;
            }

            const string Message = "Only call " + nameof(Calibrate) + " when " + nameof(CanCalibrate) + " is true.";
            throw new InvalidOperationException(Message);
        }

        /// <summary>
        /// Business bounds are in steps per millimeter. They are converted to the system
        /// step-per-distance unit read at call time, so the error uses the unit currently selected.
        /// </summary>
        private EncoderCalibrationResult CreateModelError(
            EncoderCalibrateResultType modelType,
            double businessMinimumResolution,
            double businessMaximumResolution)
        {
            UnitType systemStepPerDistanceUnitType = _systemStepPerDistanceUnitType.Value;
            double modelMinimumResolution = UnitUtils.Convert(businessMinimumResolution, UnitType.StepPerMillimeter, systemStepPerDistanceUnitType);
            double modelMaximumResolution = UnitUtils.Convert(businessMaximumResolution, UnitType.StepPerMillimeter, systemStepPerDistanceUnitType);
            return EncoderCalibrationResult.CreateError(modelType, modelMinimumResolution, modelMaximumResolution);
        }

        private static bool IsInvalidInputResultType(BusinessEncoderCalibrateResultType resultType) =>
            resultType == BusinessEncoderCalibrateResultType.TargetPositionExceedMaximumResolution ||
            resultType == BusinessEncoderCalibrateResultType.TargetPositionInferiorThanCurrentPosition;

        /// <summary>
        /// Groups restorers for encoder type, resolution, direction mode, polarity and the
        /// reset-other-encoder flag into one composite, so a single Restore covers all five.
        /// </summary>
        private static Tool.IStateRestorer GetOriginalSettingsRestorer(BusinessCore.Mechanical.IEncoder businessEncoder)
        {
            var restorer = new Tool.StateRestorerComposite();
            restorer.Add(new Tool.ObservableValueRestorer<BusinessCore.Mechanical.EncoderType>(businessEncoder.EncoderType));
            restorer.Add(new Tool.ObservableValueRestorer<double>(businessEncoder.Resolution));
            restorer.Add(new Tool.ObservableValueRestorer<BusinessCore.Mechanical.DirectionMode>(businessEncoder.DirectionMode));
            restorer.Add(new Tool.ObservableValueRestorer<BusinessCore.Mechanical.Polarity>(businessEncoder.Polarity));
            restorer.Add(new Tool.ObservableValueRestorer<bool>(businessEncoder.ResetOtherEncoderOnCount));
            return restorer;
        }

        /// <summary>
        /// Read-only value starting at 0 with unbounded limits; within this class only
        /// SetBusinessEncoderData changes it.
        /// </summary>
        private static BoundedValue<double> CreateCurrentEncoderPositionValue(string propertyName)
        {
            const string DefaultName = nameof(CreateCurrentEncoderPositionValue);
            var result = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging, DefaultName)
                .SetReadOnly(true)
                .SetValue(0)
                .SetDelegatedBoundary(() => double.MinValue, () => double.MaxValue)
                .SetUnitType(BusinessEncoderDataUnit)
                .BuildResult(propertyName + "_Value");
            return result;
        }
    }
}
