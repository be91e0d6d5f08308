/*
 * Coordinates a combined velocity and wedge-delay calibration for one group. It builds a
 * VelocityCalibration and a WedgeDelayCalibration from the same dependencies, plus two
 * CalibrationGate objects wrapping the group's First and Second C-scan gates. The gates receive
 * CalibrateVelocity and CalibrateWedgeDelay as callbacks, and those callbacks read the echo times
 * the gates have grabbed. Construction records the enabled state of three gates, turns First and
 * Second on and RefGate off, and Leave writes the recorded states back. PerformVelocity and
 * PerformWedgeDelay decide what Reset and AcceptCalibration touch, and Leave must run to
 * unsubscribe handlers and dispose the triggers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Calibration;
using Minoza.Model.Display;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Layout.Data;
using Minoza.Model.Reading;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGate = Minoza.Model.UltrasoundTechnology.Gate.IGate;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Palette;
using LeavedEventHandler = Minoza.BusinessCore.Calibration.LeavedEventHandler;


namespace Minoza.Model.UltrasoundTechnology.Calibration
{
	/// <summary>
	/// Most public properties delegate to the inner velocity calibration, so both parts share its
	/// echo type, echo distances, readings and layout.
	/// </summary>
	internal class CombinableCalibration : ICombinableCalibration, ILeavable
	{
		/// <summary>
		/// Wraps the GateID.First gate; its grabbed position is the first echo time for both
		/// velocity and wedge-delay calibration.
		/// </summary>
		private readonly CalibrationGate _combinableCalibationGateA;
		/// <summary>
		/// Despite the B name, wraps the GateID.Second gate; its grabbed position is the second
		/// echo time, used by velocity calibration.
		/// </summary>
		private readonly CalibrationGate _combinableCalibationGateB;
		private readonly VelocityCalibration _velocityCalibration;
		private readonly WedgeDelayCalibration _wedgeDelayCalibration;
        private readonly Group _targetGroup;
        private readonly ICalibrationService _businessCalibration;
        /// <summary>
        /// Not readonly because Leave disposes and nulls both triggers; the null checks there make
        /// a repeated Leave skip the disposal.
        /// </summary>
        PropertyChangeActionTrigger _calibratedVelocityStatusSynchronizer;
        PropertyChangeActionTrigger _calibratedWedgeDelayStatusSynchronizer;
        /// <summary>
        /// Holds the gates passed via AddGate; UpdateGates clears and refills it whenever the gate
        /// list changes.
        /// </summary>
        private readonly ConfigurationGatePositionsAccessor _configurationGatePositionsAccessor;
        /// <summary>
        /// Live gate list of the current C-scan gate selector; its CollectionChanged drives
        /// UpdateGates until Leave unsubscribes.
        /// </summary>
        private readonly IObservableReadOnlyList<IGate> _gates;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        /// <summary>
        /// Enabled state of the First, Second and RefGate gates as found at construction; Leave
        /// writes these back. Add throws on a duplicate key, so it is filled exactly once.
        /// </summary>
        readonly Dictionary<GateID, bool> _initialGateStates = new Dictionary<GateID, bool>();

		public event LeavedEventHandler Leaved;

	    /// <summary>
	    /// Replaced on every run of CalibrateWedgeDelay that reaches the compute step, even when
	    /// the result is invalid; it stays null before the first run.
	    /// </summary>
	    public IWedgeDelayCalibrationResult LastCalibratedResults { get; set; }

		/// <summary>
		/// groupSelector.Value must be a Group, since the cast below throws otherwise. The inner
		/// calibrations must be built before EchoType is read, because EchoType delegates to the
		/// velocity calibration.
		/// </summary>
		public CombinableCalibration(
			IChoiceProperty<IGroup> groupSelector,
			ICalibrationAcquisitionController calibrationAcquisitionController,
			IBusinessPipelineConfigurator businessPipelineConfigurator,
			ICalibrationReadingConfiguratorFactory readingConfiguratorFactory,
			ICalibrationService businessCalibration,
			IDisplaySettings displaySettings,
			IReadingDescriptorFactory readingDescriptorFactory,
			IPalettes palettes,
            EmptyCyclePublisher emptyCyclePublisher,
		    IMergedAxisUpdater mergedAxisUpdater)
		{
			calibrationAcquisitionController.ThrowIfNull("calibrationAcquisitionController");
            businessPipelineConfigurator.ThrowIfNull("businessPipelineConfigurator");
            businessCalibration.ThrowIfNull("businessCalibration");
            palettes.ThrowIfNull("palettes");

            _targetGroup = (Group)groupSelector.Value;
            _businessCalibration = businessCalibration;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            
            // Built first, because EchoType, FirstEcho and the echo distances used later in this
            // constructor come from it.
            _velocityCalibration = new VelocityCalibration(
				groupSelector,
				calibrationAcquisitionController,
				_businessPipelineConfigurator,
				readingConfiguratorFactory,
                businessCalibration,
				displaySettings,
				readingDescriptorFactory,
                palettes,
				emptyCyclePublisher,
                mergedAxisUpdater
            );

			_wedgeDelayCalibration = new WedgeDelayCalibration(
				groupSelector,
				calibrationAcquisitionController,
				_businessPipelineConfigurator,
				readingConfiguratorFactory,
                businessCalibration,
				displaySettings,
				readingDescriptorFactory,
                palettes,
                emptyCyclePublisher,
                mergedAxisUpdater
            );

		    // Copies the current echo type into the wedge-delay calibration once; this class does
		    // not forward later EchoType changes to it.
		    _wedgeDelayCalibration.SetEchoType(EchoType.Value);
		    var builder = ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<double>();
		    var builderPresentation = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>();
		    // Read-only time value, bounded below at 0, seeded with the beam delay of the first
		    // context of the group's business group; First throws if there are no contexts.
		    builder.Reset()
                .SetUnitType(UnitType.Time)
                .SetReadOnly(true)
                .SetMinimumBoundary(0)
                .SetValue(_targetGroup.BusinessPhasedArrayConventionalGroup.Contexts.First().BeamDelay.Value);

		    var valueProperty = builder
		        .BuildResult("CalibratedWedgeDelay_Value");

		    // Presentation over that value with one predefined increment step of 1.
		    builderPresentation.Reset()
                .SetUnit(UnitType.Time)
                .SetSourceValue(valueProperty)
                .SetIncrementPreDefined(new PredefinedStrategy<double>(new[] { 1d }, builderPresentation.NotificationLock));

		    CalibratedWedgeDelay = builderPresentation.BuildResult("CalibratedWedgeDelay_Property");

            // Subscribed here, so gate list changes during the session rebind the calibration
            // gates.
            _gates = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues;
		    _gates.CollectionChanged += OnGateCollectionChange;

		    // Each gate is found by ID, and First throws InvalidOperationException if one is
		    // missing. Its old IsEnabled is saved before being overwritten: First and Second are
		    // forced on, RefGate off.
		    var gateA = _gates.First(g => g.ID == (uint)GateID.First);
            _initialGateStates.Add(GateID.First, gateA.IsEnabled.Value);
            gateA.IsEnabled.Value = true;
		    var gateI = _gates.First(g => g.ID == (uint)GateID.Second);
            _initialGateStates.Add(GateID.Second, gateI.IsEnabled.Value);
            gateI.IsEnabled.Value = true;
            var gateB = _gates.First(g => g.ID == (uint)GateID.RefGate);
            _initialGateStates.Add(GateID.RefGate, gateB.IsEnabled.Value);
		    gateB.IsEnabled.Value = false;

            // Only the First and Second gates are registered; RefGate is not.
            _configurationGatePositionsAccessor = new ConfigurationGatePositionsAccessor(calibrationAcquisitionController.DataLock);
		    _configurationGatePositionsAccessor.AddGate(gateA);
		    _configurationGatePositionsAccessor.AddGate(gateI);

            // Both flags start true, so by default a run covers velocity and wedge delay.
            var performVelocity = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset().SetValue(true).BuildResult();
            PerformVelocity = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().Reset().SetSourceValue(performVelocity).BuildResult("PerformVelocity_Property");
            var performWedgeDelay = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset().SetValue(true).BuildResult();
            PerformWedgeDelay = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().Reset().SetSourceValue(performWedgeDelay).BuildResult("PerformWedgeDelay_Property");

            // TRL when the echo type is First, otherwise IRL; it is chosen once here and given to
            // both calibration gates.
            var geometryType = this.EchoType.Value == Model.UltrasoundTechnology.Calibration.EchoType.First ? GeometryType.TRL : GeometryType.IRL;

            // Both calibration gates share this configurator for the group's single-context C-scan
            // data.
            var mainAcquisitionDataConfigurator = businessPipelineConfigurator.SingleContextCScanData[5, _targetGroup.ID];
            // Each gate gets both calibration methods as callbacks, the shared Perform flags and
            // the group's A-scan synchronization value.
            _combinableCalibationGateA = new CalibrationGate(gateA, false, mainAcquisitionDataConfigurator, calibrationAcquisitionController, CalibrateVelocity, CalibrateWedgeDelay, geometryType, PerformVelocity, PerformWedgeDelay, _targetGroup.AScanSynchronization.Value);
            _combinableCalibationGateB = new CalibrationGate(gateI, false, mainAcquisitionDataConfigurator, calibrationAcquisitionController, CalibrateVelocity, CalibrateWedgeDelay, geometryType, PerformVelocity, PerformWedgeDelay, _targetGroup.AScanSynchronization.Value);
             
            // Gate defaults come from the velocity calibration's first and second echo distances,
            // in that order.
            VelocityCalibration.SetGateToDefaultValues(_combinableCalibationGateA, _velocityCalibration.FirstEcho.Value);
		    VelocityCalibration.SetGateToDefaultValues(_combinableCalibationGateB, _velocityCalibration.SecondEcho.Value);

            // A change to either group calibration state recomputes the gates' read-only flag; the
            // direct call below sets it for the current state right away.
            _calibratedVelocityStatusSynchronizer = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_targetGroup.CalibrationStates.VelocityCalibrated, value =>
            {
                UpdateAvailabilityAndReadOnly();
            });

            _calibratedWedgeDelayStatusSynchronizer = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_targetGroup.CalibrationStates.WedgeDelayCalibrated, value =>
            {
                UpdateAvailabilityAndReadOnly();
            });

            UpdateAvailabilityAndReadOnly();

			// Subscribed last, because the handler calls UpdateGates, which needs both calibration
			// gates to exist.
			PerformVelocity.PropertyChanged += OnCombinableTypeChanged;
            PerformWedgeDelay.PropertyChanged += OnCombinableTypeChanged;
		}

        void OnGateCollectionChange(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
            UpdateGates();
        }

        /// <summary>
        /// Rebuilds the accessor's gate set and points the calibration gates at the current gate
        /// objects. An empty list leaves the accessor empty and the calibration gates untouched; a
        /// non-empty list missing First or Second makes First throw.
        /// </summary>
        private void UpdateGates()
        {
            _configurationGatePositionsAccessor.ClearGates();

            if(!_gates.Any())
                return;

            var gateA = _gates.First(g => g.ID == (uint)GateID.First);
            _configurationGatePositionsAccessor.AddGate(gateA);
            _combinableCalibationGateA.UpdateGate(gateA);

            var gateI = _gates.First(g => g.ID == (uint)GateID.Second);
            // The Second gate is registered and rebound only while enabled; otherwise the second
            // calibration gate keeps its previous gate.
            if (gateI.IsEnabled.Value)
            {
                _configurationGatePositionsAccessor.AddGate(gateI);
                _combinableCalibationGateB.UpdateGate(gateI);
            }
        }

        /// <summary>
        /// Handles changes to either Perform flag, ignoring notifications for properties other than
        /// Value.
        /// </summary>
        private void OnCombinableTypeChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "Value")
            {
                return;
            }

            // The gate at index 2 of the selector's list is enabled only when both velocity and
            // wedge delay are performed, and disabled otherwise.
            if (this.PerformWedgeDelay.Value && this.PerformVelocity.Value)
            {
                _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues[2].IsEnabled.Value = true;
            }
            else
            {
                _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor.GetCurrentGateSelector().AvailableValues[2].IsEnabled.Value = false;
            }

            // Performing velocity without a zero-degree angle forces the echo type to First;
            // otherwise the echo type is left as is.
            if (this.PerformVelocity.Value && this.HaveZeroDegreeAngle.Value == false)
            {
                this.EchoType.Value = Model.UltrasoundTechnology.Calibration.EchoType.First;
            }

            // Rebinds the gates after the enable change above, since the Second gate is registered
            // only while enabled.
            UpdateGates();
		}

	    public IValueProperty<bool> PerformVelocity { get;}
        public IValueProperty<bool> PerformWedgeDelay { get;}
        public INumericProperty<double> FirstEcho => this._velocityCalibration.FirstEcho;
        public IBoundedValue<double> FirstEchoValue => this._velocityCalibration.FirstEchoValue;

        /// <summary>
        /// Both gates must have grabbed a position; otherwise it returns Error without calling the
        /// velocity calibration. Gate A gives the first echo time, gate B the second, and the
        /// target distances come from the velocity calibration's echo values.
        /// </summary>
        public VelocityCalibrationResult CalibrateVelocity()
        {
            var result = new VelocityCalibrationResult();

            if (!this._combinableCalibationGateA.PositionGrabbed.Value || !this._combinableCalibationGateB.PositionGrabbed.Value)
            {
                result.Type = VelocityCalibrationResult.ResultType.Error; // gates error
                return result;
            }

            var inputs = new VelocityCalibrationInputs()
            {
                TargetContextGroup = _targetGroup.BusinessPhasedArrayConventionalGroup,
                FirstMeasuredEchoTime = _combinableCalibationGateA.GrabbedPosition.Value, // Same as wedgedelay
                SecondMeasuredEchoTime = _combinableCalibationGateB.GrabbedPosition.Value,
                FirstTargetEchoFullpathDistance = _velocityCalibration.FirstEchoValue.Value,
                SecondTargetEchoFullpathDistance = _velocityCalibration.SecondEchoValue.Value
            };

            return _velocityCalibration.CalibrateVelocity(inputs);
        }

	    /// <summary>
	    /// Only gate A's position feeds the computation, but gate B is also required while velocity
	    /// is performed. For example, A grabbed and B not gives GateError with PerformVelocity
	    /// true, and continues with it false.
	    /// </summary>
	    private WedgeDelayCalibrationResult CalibrateWedgeDelay()
        {
            var result = new WedgeDelayCalibrationResult();

            //if velocity calibration is also performed then check here
            if (this.PerformVelocity.Value)
            {
                if (!_combinableCalibationGateA.PositionGrabbed.Value || !_combinableCalibationGateB.PositionGrabbed.Value)
                {
                    result.Type = WedgeDelayCalibrationResult.ResultType.GateError;
                    return result;
                }
            }

            if (!_combinableCalibationGateA.PositionGrabbed.Value)
            {
                result.Type = WedgeDelayCalibrationResult.ResultType.GateError;
                return result;
            }
           

            var inputs = new WedgeDelayCalibrationInputs { TargetContextGroup = _targetGroup.BusinessPhasedArrayConventionalGroup };

            var firstMeasuredEchoTime = _combinableCalibationGateA.GrabbedPosition.Value;
            // The target pairs gate A's grabbed time with the first echo distance.
            inputs.SetTarget(firstMeasuredEchoTime, this.FirstEchoValue.Value);

            try
            {
                // Compute and Apply run inside a pipeline configuration scope, which the using
                // disposes even when they throw.
                using (_businessPipelineConfigurator.GetPipelineConfigurationScope())
                {
                    // Stored even when invalid, but only a valid result is applied.
                    LastCalibratedResults = _businessCalibration.ComputeCalibration(inputs);

                    if (LastCalibratedResults.IsValid)
                    {
                        LastCalibratedResults.Apply();
                    }


                    // None marks success; an invalid result maps to Error.
                    result.Type = LastCalibratedResults.IsValid
                        ? WedgeDelayCalibrationResult.ResultType.None
                        : WedgeDelayCalibrationResult.ResultType.Error;
                }
            }
            catch (Exception e)
            {
                // Any exception from compute or apply becomes Error with the exception kept. If
                // Apply threw, LastCalibratedResults already holds the new result.
                result.LastError = e;
                result.Type = WedgeDelayCalibrationResult.ResultType.Error;
            }

            return result;
        }

        /// <summary>
        /// Inner calibrations reset only for the selected parts, while both calibration gates
        /// always reset.
        /// </summary>
        public void Reset()
        {
            if (this.PerformVelocity.Value)
            {
                this._velocityCalibration.Reset();
            }

            if (this.PerformWedgeDelay.Value)
            {
                this._wedgeDelayCalibration.Reset();
            }

            this._combinableCalibationGateA.Reset();
            this._combinableCalibationGateB.Reset();
		}

        public void ClearEnvelope()
        {
            // Only velocity calibration clear thd envelope
            this._velocityCalibration.ClearEnvelope();
        }

		/// <summary>
		/// The wedge-delay branch applies LastCalibratedResults to everything, so it relies on a
		/// prior CalibrateWedgeDelay run having set it.
		/// </summary>
		public void AcceptCalibration()
        {
            if (this.PerformVelocity.Value)
            {
                this._velocityCalibration.AcceptCalibration();
            }

            if (this.PerformWedgeDelay.Value)
		    {
		        this._wedgeDelayCalibration.AcceptCalibration();
		        this.LastCalibratedResults.Apply(applyToEverything: true);
            }
	    }

        public void LeaveCalibrationState()
        {
            this.Leave();
        }

        /// <summary>
        /// Leaved is raised first, while handlers, gates and triggers are still live. Then handlers
        /// are unsubscribed, the children leave, the saved gate states are restored and the
        /// triggers are disposed.
        /// </summary>
        public void Leave()
        {
            this.Leaved?.Invoke();

            this.PerformVelocity.PropertyChanged -= this.OnCombinableTypeChanged;
            this.PerformWedgeDelay.PropertyChanged -= this.OnCombinableTypeChanged;
            this._gates.CollectionChanged -= OnGateCollectionChange;

            this._combinableCalibationGateA.Leave();
            this._combinableCalibationGateB.Leave();
            this._velocityCalibration.Leave();
            this._wedgeDelayCalibration.Leave();

            // Looks up the current gate list again; First throws if a recorded gate is no longer
            // present.
            var gates = _targetGroup.FormationSettings.UltrasoundFormation.Value.CScanGateAccessor
                .GetCurrentGateSelector().AvailableValues;
            gates.First(g => g.ID == (uint) GateID.First).IsEnabled.Value = _initialGateStates[GateID.First];
            gates.First(g => g.ID == (uint)GateID.Second).IsEnabled.Value = _initialGateStates[GateID.Second];
            gates.First(g => g.ID == (uint)GateID.RefGate).IsEnabled.Value = _initialGateStates[GateID.RefGate];

            if (_calibratedVelocityStatusSynchronizer != null)
            {
                _calibratedVelocityStatusSynchronizer.Dispose();
                _calibratedVelocityStatusSynchronizer = null;
            }

            if (_calibratedWedgeDelayStatusSynchronizer != null)
            {
                _calibratedWedgeDelayStatusSynchronizer.Dispose();
                _calibratedWedgeDelayStatusSynchronizer = null;
            }
        }

        /// <summary>
        /// GateA wraps the First gate and GateB the Second gate.
        /// </summary>
        public ICalibrationGate GateA => _combinableCalibationGateA;
        public ICalibrationGate GateB => _combinableCalibationGateB;
	    public IValueProperty<bool> IsVelocityCalibrated => _velocityCalibration.IsCalibrated;
        public IValueProperty<bool> IsWedgeDelayCalibrated => _wedgeDelayCalibration.IsCalibrated;

	    /// <summary>
	    /// One echo type, owned by the velocity calibration, serves the whole combined calibration.
	    /// </summary>
	    public IChoiceProperty<EchoType> EchoType => _velocityCalibration.EchoType;

        public INumericProperty<double> CalibratedVelocity => _velocityCalibration.CalibratedVelocity;

        /// <summary>
        /// Built in the constructor from the beam delay, not delegated to the wedge-delay
        /// calibration.
        /// </summary>
        public INumericProperty<double> CalibratedWedgeDelay { get; }


		public INumericProperty<double> SecondEcho => _velocityCalibration.SecondEcho;

	    public INumericProperty<double> AScanStart => _velocityCalibration.AScanStart;

	    public INumericProperty<double> AScanRange => _velocityCalibration.AScanRange;

        public INumericProperty<double> MaterialVelocity => this._velocityCalibration.MaterialVelocity;

	    public INumericProperty<double> CurrentVelocity => this._velocityCalibration.CurrentVelocity;

        public uint SourceGroupId => _velocityCalibration.SourceGroupId;

	    public string SourceGroupAutoName => _velocityCalibration.SourceGroupAutoName;

        public string SourceGroupUserName => _velocityCalibration.SourceGroupUserName;

        public INumericProperty<double> GeneralGain =>_velocityCalibration.GeneralGain;

	    public IValueProperty<bool> HaveZeroDegreeAngle => _velocityCalibration.HaveZeroDegreeAngle;
        /// <summary>
        /// Always throws on access; callers read Readings instead.
        /// </summary>
        public IReadingSelection OldReadings => throw new InvalidOperationException("Obsolete, use Readings.");

		public IObservableReadOnlyList<IReading> Readings => _velocityCalibration.Readings;

	    public ILayout LayoutDisplayed => _velocityCalibration.LayoutDisplayed;

	    /// <summary>
	    /// Both calibration gates become read-only as soon as either calibration reports
	    /// calibrated, and editable again only when neither does.
	    /// </summary>
	    private void UpdateAvailabilityAndReadOnly()
	    {
		    var isAlreadyCalibrated = IsVelocityCalibrated.Value || IsWedgeDelayCalibrated.Value;
		    _combinableCalibationGateA.IsReadOnly = isAlreadyCalibrated;
		    _combinableCalibationGateB.IsReadOnly = isAlreadyCalibrated;
		}

	}
}
