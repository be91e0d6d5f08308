/*
 * Wraps an enabled ultrasound gate for velocity and wedge-delay calibration. The constructor
 * validates its inputs, registers the gate as a position gate to get a C-scan data id, and exposes
 * the gate's start, width and threshold through decorators. GrabPosition reads the current C-scan
 * sample for that id and, for I-gate synchronisation, shifts it to the I-gate arrival. It records
 * whether the sample is valid, runs the enabled calibrations through the injected delegates, and
 * folds both outcomes into one CalibrationResults. PositionGrabbed and IsPositionGrabAvailable are
 * shared flags updated by grabbing, calibrating, Reset and the read-only switch, and once
 * read-only, as Leave makes it, the calibrating methods throw.
 */
namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using BaseUtil.Net.Value;
    using BaseUtil.Net.Value.Builder;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Utilities;
    using BusinessCore.Calibration;
    using BusinessCore.Pipeline;
    using Diagnostic;
    using Layout.Configuration.Configurators;
    using Tool.Property;
    using UltrasoundTechnology.Gate;

    internal class CalibrationGate : ICalibrationGate, ILeavable
    {
        private readonly ICScanDataAccessor _cScanDataAccessor;
        private readonly ObservableValue<bool> _positionGrabbed;
        private readonly ObservableValue<bool> _isPositionGrabAvailable;
        private readonly Func<VelocityCalibrationResult> _calibrateVelocityAction;
        private readonly Func<WedgeDelayCalibrationResult> _calibrateWedgeDelayAction;
        /// <summary>
        /// Identifier returned when the gate is registered in the constructor; GrabPosition reads
        /// its samples with it.
        /// </summary>
        private readonly CScanDataIdentifier _dataId;
        /// <summary>
        /// Decorators over the target gate's Start, Width and Threshold, so UpdateGate can swap the
        /// underlying source while callers keep the same property objects, and read-only can be
        /// forced on them.
        /// </summary>
        private readonly NumericPropertyDecorator<double> _startProperty;
        private readonly NumericPropertyDecorator<double> _widthProperty;
        private readonly NumericPropertyDecorator<double> _thresholdProperty;
        private readonly IValueProperty<bool> _performVelocity;
        private readonly IValueProperty<bool> _performWedgeDelay;
        /// <summary>
        /// When IgateArrival, grabbed positions are made relative to the I-gate crossing; otherwise
        /// the raw sample is kept.
        /// </summary>
        private readonly AScanSynchronizationType _aScanSynchronization;

        private IGate _targetGate;
        private bool _isReadonly;

        [ExcludeFromCodeCoverage]
        public event LeavedEventHandler Leaved;

        public CalibrationGate(IGate gate, bool isReadOnly, ISingleContextCScanDataConfigurator dataConfigurator, ICScanDataAccessor cScanDataAccessor, Func<VelocityCalibrationResult> calibrateVelocityAction, Func<WedgeDelayCalibrationResult> calibrateWedgeDelayAction, GeometryType geometryType, IValueProperty<bool> performVelocity, IValueProperty<bool> performWedgeDelay, AScanSynchronizationType aScanSynchronization)
        {
            if (gate == null)
            {
                throw new ArgumentNullException(nameof(gate));
            }

            if (dataConfigurator == null)
            {
                throw new ArgumentNullException(nameof(dataConfigurator));
            }

            if (cScanDataAccessor == null)
            {
                throw new ArgumentNullException(nameof(cScanDataAccessor));
            }

            if (performVelocity == null)
            {
                throw new ArgumentNullException(nameof(performVelocity));
            }

            if (performWedgeDelay == null)
            {
                throw new ArgumentNullException(nameof(performWedgeDelay));
            }

            // At least one action is required, but either may be null; each calibration method
            // invokes its delegate without a null check, so a null action is only usable if its
            // calibration is never run.
            if (calibrateVelocityAction == null && calibrateWedgeDelayAction == null)
            {
                throw new ArgumentException("A velocity and/or wedge delay calibration action must be specified.");
            }

            // The gate must already be enabled; IsEnabled is only checked here and in UpdateGate.
            if (!gate.IsEnabled.Value)
            {
                throw new ArgumentException("Cannot use source gate as it is not activated.");
            }

            _cScanDataAccessor = cScanDataAccessor;
            _calibrateVelocityAction = calibrateVelocityAction;
            _calibrateWedgeDelayAction = calibrateWedgeDelayAction;
            _performVelocity = performVelocity;
            _performWedgeDelay = performWedgeDelay;
            _aScanSynchronization = aScanSynchronization;

            _targetGate = gate;

            // Only gate ids 0, 1 and 2 are accepted; any other id throws before the gate is
            // registered.
            GateId = ConvertGateId(gate.ID);

            _isReadonly = isReadOnly;

            var valueBuilderPool = ValueBuilderPool.Instance;
            var propertyBuilderPool = PropertyBuilderPool.Instance;
            // The same builder instance serves both observable values below, and each chain sets
            // read-only and the initial value explicitly.
            var valueBuilder = valueBuilderPool.GetObservableValueBuilderInstance<bool>(Model.Diagnostic.DiagnosticSingleton.HandlePropertyLogging);
            var propertyBuilder = propertyBuilderPool.GetValuePropertyBuilderInstance<bool>(Model.Diagnostic.DiagnosticSingleton.HandlePropertyLogging);

            // Built read-only with false; the class updates it through SetValue after each grab
            // and on Reset.
            _positionGrabbed = valueBuilder
                .SetReadOnly(true)
                .SetValue(false)
                .BuildResult("PositionGrabbed_Value");

            PositionGrabbed = propertyBuilder
                .SetSourceValue(_positionGrabbed)
                .BuildResult("PositionGrabbed_Property");

            // Starts true but is recomputed at once by UpdateAvailabilityAndReadOnly below, so a
            // read-only instance begins unavailable.
            _isPositionGrabAvailable = valueBuilder
                .SetReadOnly(false)
                .SetValue(true)
                .BuildResult("IsPositionGrabAvailable_Value");

            IsPositionGrabAvailable = propertyBuilder
                .SetSourceValue(_isPositionGrabAvailable)
                .BuildResult("IsPositionGrabAvailable_Property");

            _startProperty = new NumericPropertyDecorator<double>(_targetGate.Start);
            _widthProperty = new NumericPropertyDecorator<double>(_targetGate.Width);
            _thresholdProperty = new NumericPropertyDecorator<double>(_targetGate.Threshold);
            // Registers with central-point correction and no angle correction, using the gate's
            // event type at this moment; the returned id is kept for the object's lifetime.
            _dataId = dataConfigurator.RegisterPositionGate(GateId, _targetGate.EventType.Value, UltrasoundCorrectionType.CentralPoint, UltrasoundFoundation.AngleCorrectionType.None);

            UpdateAvailabilityAndReadOnly();
            // SetGeometry writes to the gate, so it must run after _targetGate is set.
            SetGeometry(geometryType);
        }

        public GateID GateId { get; private set; }

        public bool IsReadOnly
        {
            get
            {
                return _isReadonly;
            }
            set
            {
                // Setting the flag also locks or unlocks the gate properties and sets grab
                // availability to the opposite of the flag.
                _isReadonly = value;
                UpdateAvailabilityAndReadOnly();
            }
        }

        public IValueProperty<bool> PositionGrabbed { get; }
        public IValueProperty<bool> IsPositionGrabAvailable { get; }
        public INumericProperty<double> Start
        {
            get
            {
                return _startProperty;
            }
        }

        public INumericProperty<double> Threshold
        {
            get
            {
                return _thresholdProperty;
            }
        }

        public INumericProperty<double> Width
        {
            get
            {
                return _widthProperty;
            }
        }

        public CScanData GrabbedPosition { get; private set; }

        public bool IsGrabbingPosition { get; private set; }

        /// <summary>
        /// Retargets this object to another enabled gate; the decorators swap sources so existing
        /// bindings stay valid, while the data id registered in the constructor is kept as is.
        /// </summary>
        public void UpdateGate(IGate gate)
        {
            if (!gate.IsEnabled.Value)
            {
                throw new ArgumentException("Cannot use source gate as it is not activated.");
            }

            _targetGate = gate;

            GateId = ConvertGateId(gate.ID);
            _startProperty.SwapSource(_targetGate.Start);
            _widthProperty.SwapSource(_targetGate.Width);
            _thresholdProperty.SwapSource(_targetGate.Threshold);
        }

        public void SetGeometry(GeometryType geometry)
        {
            // Curved geometry maps to an arc gate, any other geometry to a chord gate.
            _targetGate.ConfigurationType.Value = geometry == GeometryType.Curved ? GateConfigurationType.Arc : GateConfigurationType.Chord;
        }

        public CalibrationResults GrabPosition()
        {
            // Hack added to indicate that a grab position, velocity or wedge delay is still running and that the response should be ignored: CSCAN-2355
            IsGrabbingPosition = true;
            // Read-only instances throw here before any sample is read.
            EnsureNotReadOnly();
            var gateSample = _cScanDataAccessor.GetCScanSample(_dataId);
            if (_aScanSynchronization == AScanSynchronizationType.IgateArrival)
            {
                // Example: a sample of 12e-6 and an I-gate crossing at 2e-6 give a grabbed
                // position of 10e-6, the time measured from the I-gate arrival; the status is
                // copied unchanged.
                var timeToIgateArrival = _cScanDataAccessor.GetAbsoluteICrossingPositionInSeconds();
                GrabbedPosition = new CScanData(gateSample.Value - timeToIgateArrival, gateSample.Status);
            }
            else
            {
                GrabbedPosition = gateSample;
            }

            // PositionGrabbed mirrors validity, so an invalid sample reports false even though a
            // grab took place.
            _positionGrabbed.SetValue(GrabbedPosition.IsPositionValid);

            // Default results stand in for calibrations whose perform flag is off; GetResult then
            // judges the pair.
            VelocityCalibrationResult velocityResult = new VelocityCalibrationResult();
            WedgeDelayCalibrationResult wedgeDelayResult = new WedgeDelayCalibrationResult();
            if (_performVelocity.Value)
            {
                // Both calibrations use the same grabbed position; each returns InvalidPosition
                // without calling its delegate when the position is invalid.
                velocityResult = CalibrateVelocity();
            }

            if (_performWedgeDelay.Value)
            {
                wedgeDelayResult = CalibrateWedgeDelay();
            }

            var results = GetResult(velocityResult, wedgeDelayResult);
            // The flag spans the whole grab and calibration sequence.
            IsGrabbingPosition = false;
            return results;
        }

        public VelocityCalibrationResult CalibrateVelocity()
        {
            EnsureNotReadOnly();
            // An invalid grab short-circuits before the delegate is called and leaves availability
            // untouched.
            if (!GrabbedPosition.IsPositionValid)
            {
                return new VelocityCalibrationResult { Type = VelocityCalibrationResult.ResultType.InvalidPosition };
            }

            var result = _calibrateVelocityAction.Invoke();

            // Unlike the wedge delay path, PositionNotGrabbed also consumes the grab here.
            if (result.Type == VelocityCalibrationResult.ResultType.PositionNotGrabbed ||
                result.Type == VelocityCalibrationResult.ResultType.Successful)
            {
                // Only allow the same position to be used for one calibration run (the
                // velocity OR the wedge delay)
                _isPositionGrabAvailable.SetValue(false);
            }

            return result;
        }

        public WedgeDelayCalibrationResult CalibrateWedgeDelay()
        {
            EnsureNotReadOnly();
            return GetWedgeDelayCalibration();
        }

        /// <summary>
        /// Shared body of CalibrateWedgeDelay, reached after the read-only guard.
        /// </summary>
        private WedgeDelayCalibrationResult GetWedgeDelayCalibration()
        {
            if (!GrabbedPosition.IsPositionValid)
            {
                return new WedgeDelayCalibrationResult { Type = WedgeDelayCalibrationResult.ResultType.InvalidPosition };
            }

            var result = _calibrateWedgeDelayAction.Invoke();

            if (result.Type == WedgeDelayCalibrationResult.ResultType.Successful)
            {
                // Only allow the same position to be used for one calibration run (the
                // velocity OR the wedge delay)
                IsPositionGrabAvailable.Value = false;
            }

            return result;
        }

        /// <summary>
        /// Returns both flags to their starting values so a new position can be grabbed;
        /// GrabbedPosition itself is left unchanged.
        /// </summary>
        public void Reset()
        {
            _positionGrabbed.SetValue(false);
            _isPositionGrabAvailable.SetValue(true);
        }

        public void Leave()
        {
            // Switching to read-only first locks the gate properties and disables grabbing before
            // Leaved subscribers run.
            IsReadOnly = true;
            Leaved?.Invoke();
        }

        private static GateID ConvertGateId(uint id)
        {
            switch (id)
            {
                case 0:
                    return GateID.IGate;
                case 1:
                    return GateID.AGate;
                case 2:
                    return GateID.BGate;
                default:
                    throw new ArgumentException("Unknown gate id");
            }
        }

        private void EnsureNotReadOnly()
        {
            if (IsReadOnly)
            {
                throw new InvalidOperationException("Cannot call method on read-only object.");
            }
        }

        /// <summary>
        /// Example: with _isReadonly true the three gate properties become read-only and
        /// IsPositionGrabAvailable becomes false; with false they unlock and it becomes true, which
        /// also re-enables grabbing after a calibration consumed the position.
        /// </summary>
        private void UpdateAvailabilityAndReadOnly()
        {
            _startProperty.OverrideReadOnly(_isReadonly);
            _widthProperty.OverrideReadOnly(_isReadonly);
            _thresholdProperty.OverrideReadOnly(_isReadonly);
            _isPositionGrabAvailable.SetValue(!_isReadonly);
        }

        /// <summary>
        /// Checks run in order and the first match wins. Example: velocity Successful with wedge
        /// delay InvalidPosition yields VelocityCalibrationSuccessful; velocity
        /// ReferenceWallGateTooWide yields VelocityCalibrationFailed whatever the wedge delay
        /// result; a wedge delay InvalidPosition with a velocity type not caught earlier also
        /// yields VelocityCalibrationSuccessful. If nothing matches, a default CalibrationResults
        /// is returned.
        /// </summary>
        private static CalibrationResults GetResult(VelocityCalibrationResult velocityResult, WedgeDelayCalibrationResult wedgeDelayResult)
        {
            CalibrationResults results = new CalibrationResults();
            if (velocityResult.Type == VelocityCalibrationResult.ResultType.Successful &&
                wedgeDelayResult.Type == WedgeDelayCalibrationResult.ResultType.Successful)
            {
                results = new CalibrationResults { Type = CalibrationResults.ResultType.Success };
            }
            else if (velocityResult.Type == VelocityCalibrationResult.ResultType.ReferenceWallGateTooWide)
            {
                results = new CalibrationResults { Type = CalibrationResults.ResultType.VelocityCalibrationFailed };
            }
            else if (velocityResult.Type == VelocityCalibrationResult.ResultType.Successful &&
                     wedgeDelayResult.Type == WedgeDelayCalibrationResult.ResultType.InvalidPosition)
            {
                results = new CalibrationResults { Type = CalibrationResults.ResultType.VelocityCalibrationSuccessful };
            }
            else if (velocityResult.Type == VelocityCalibrationResult.ResultType.InvalidPosition)
            {
                results = new CalibrationResults { Type = CalibrationResults.ResultType.VelocityInvalidPosition };
            }
            else if (velocityResult.Type == VelocityCalibrationResult.ResultType.ReferenceWallAmplitudeTooLow)
            {
                results = new CalibrationResults { Type = CalibrationResults.ResultType.ReferenceWallAmplitudeTooLow };
            }
            else if (wedgeDelayResult.Type == WedgeDelayCalibrationResult.ResultType.InvalidPosition)
            {
                results = new CalibrationResults { Type = CalibrationResults.ResultType.VelocityCalibrationSuccessful };
            }

            return results;
        }
    }
}
