/*
 * Exposes the state of a business-layer calibration object as seven read-only bool properties and
 * forwards its losing-calibration requests. Each property is a ValueProperty whose source is
 * swapped. SetBusiness points all seven at the business state's observable values and subscribes
 * to its LosingCalibration event. DetachFromBusiness unsubscribes and points them back at private
 * read-only false values built in the constructor. When calibration is about to be lost, the
 * handler translates the business calibration types through a static map, asks subscribers, and
 * then calls one of the business confirm or abort actions.
 */
using BaseUtil.Net;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using BusinessCalibration = Minoza.BusinessCore.Calibration;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal sealed class CalibrationStatesAdapter : ICalibrationState
    {
        /// <summary>
        /// Maps business calibration types to model types and back; only None, SensitivityVelocity
        /// and Wedge are entered.
        /// </summary>
        private static BidirectionalDictionary<BusinessCalibration.CalibrationType, CalibrationType> CalibrationTypeMap { get; }

        /// <summary>
        /// Fallback sources, each read-only and false. They are used while no business state is
        /// attached, so consumers then read every calibration as not done.
        /// </summary>
        private readonly ObservableValue<bool> _defaulVelocityState;
        private readonly ObservableValue<bool> _defaultWedgeDelayState;
        private readonly ObservableValue<bool> _defaultTimeCorrectedGainState;
        private readonly ObservableValue<bool> _defaultDistanceAttenuationCorrectionState;
        private readonly ObservableValue<bool> _defaultSensitivityState;
        private readonly ObservableValue<bool> _defaultTofdWedgeDelayState;
        private readonly ObservableValue<bool> _defaultDistanceGainSizingState;

        /// <summary>
        /// Null until SetBusiness is called, and null again after DetachFromBusiness.
        /// </summary>
        private BusinessCalibration.ICalibrationState _businessState;

        /// <summary>
        /// The internal fields give code in this assembly the concrete ValueProperty objects; the
        /// public members below expose the same objects through IValueProperty.
        /// </summary>
        internal readonly ValueProperty<bool> SensitivityCalibratedInternal;
        internal readonly ValueProperty<bool> VelocityCalibratedInternal;
        internal readonly ValueProperty<bool> WedgeDelayCalibratedInternal;
        internal readonly ValueProperty<bool> TimeCorrectedGainCalibratedInternal;
        internal readonly ValueProperty<bool> DistanceAttenuationCorrectionCalibratedInternal;
        internal readonly ValueProperty<bool> TofdWedgeDelayCalibratedInternal;
        internal readonly ValueProperty<bool> DistanceGainSizingCalibratedInternal;

        public IValueProperty<bool> SensitivityCalibrated => SensitivityCalibratedInternal;
        public IValueProperty<bool> VelocityCalibrated => VelocityCalibratedInternal;
        public IValueProperty<bool> WedgeDelayCalibrated => WedgeDelayCalibratedInternal;
        public IValueProperty<bool> TimeCorrectedGainCalibrated => TimeCorrectedGainCalibratedInternal;
        public IValueProperty<bool> DistanceAttenuationCorrectionCalibrated => DistanceAttenuationCorrectionCalibratedInternal;
        public IValueProperty<bool> DistanceGainSizingCalibrated => DistanceGainSizingCalibratedInternal;
        public IValueProperty<bool> TofdWedgeDelayCalibrated => TofdWedgeDelayCalibratedInternal;

        /// <summary>
        /// When this event has no subscriber, a pending calibration loss is confirmed
        /// automatically.
        /// </summary>
        public event LosingCalibrationEventHandler LosingCalibration;

        static CalibrationStatesAdapter()
        {
            CalibrationTypeMap = new BidirectionalEnumDictionaryBuilder<BusinessCalibration.CalibrationType, CalibrationType>()
                .Add(BusinessCalibration.CalibrationType.None, CalibrationType.None)
                .Add(BusinessCalibration.CalibrationType.SensitivityVelocity, CalibrationType.SensitivityVelocity)
                .Add(BusinessCalibration.CalibrationType.Wedge, CalibrationType.Wedge)
                .BuildBidirectionalDictionary(false);
        }

        public CalibrationStatesAdapter()
        {
            // The default sources must exist before the properties are built, because each
            // property is created with one of them as its initial source.
            _defaultSensitivityState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaultSensitivityState));

            _defaulVelocityState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaulVelocityState));

            _defaultWedgeDelayState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaultWedgeDelayState));

            _defaultTimeCorrectedGainState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaultTimeCorrectedGainState));

            _defaultDistanceAttenuationCorrectionState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaultDistanceAttenuationCorrectionState));

            _defaultTofdWedgeDelayState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaultTofdWedgeDelayState));

            _defaultDistanceGainSizingState = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(null)
                .SetValue(false)
                .SetReadOnly(true)
                .BuildResult(nameof(_defaultDistanceGainSizingState));

            // One builder, set to read-only once, is reused for all seven properties. Each
            // InitializeCalibratedState call sets a new source value and debug name before
            // BuildResult.
            var boolPropertyBuilder = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(Diagnostic.DiagnosticSingleton.HandlePropertyLogging)
                .SetReadOnly(true);

            InitializeCalibratedState(out SensitivityCalibratedInternal, boolPropertyBuilder, _defaultSensitivityState, nameof(SensitivityCalibrated));
            InitializeCalibratedState(out VelocityCalibratedInternal, boolPropertyBuilder, _defaulVelocityState, nameof(VelocityCalibrated));
            InitializeCalibratedState(out WedgeDelayCalibratedInternal, boolPropertyBuilder, _defaultWedgeDelayState, nameof(WedgeDelayCalibrated));
            InitializeCalibratedState(out TimeCorrectedGainCalibratedInternal, boolPropertyBuilder, _defaultTimeCorrectedGainState, nameof(TimeCorrectedGainCalibrated));
            InitializeCalibratedState(out DistanceAttenuationCorrectionCalibratedInternal, boolPropertyBuilder, _defaultDistanceAttenuationCorrectionState, nameof(DistanceAttenuationCorrectionCalibrated));
            InitializeCalibratedState(out TofdWedgeDelayCalibratedInternal, boolPropertyBuilder, _defaultTofdWedgeDelayState, nameof(TofdWedgeDelayCalibrated));
            InitializeCalibratedState(out DistanceGainSizingCalibratedInternal, boolPropertyBuilder, _defaultDistanceGainSizingState, nameof(DistanceGainSizingCalibrated));
        }

        /// <summary>
        /// Does nothing while detached, because the call goes through a null-conditional.
        /// </summary>
        public void ClearDistanceGainSizingCalibration()
        {
            _businessState?.ClearDistanceGainSizingCalibration();
        }

        /// <summary>
        /// Disposes the seven properties, then their default sources. Last, it unsubscribes from
        /// any attached business state, so that state's LosingCalibration no longer calls into this
        /// adapter.
        /// </summary>
        public void Dispose()
        {
            SensitivityCalibratedInternal.Dispose();
            VelocityCalibratedInternal.Dispose();
            WedgeDelayCalibratedInternal.Dispose();
            TimeCorrectedGainCalibratedInternal.Dispose();
            DistanceAttenuationCorrectionCalibratedInternal.Dispose();
            TofdWedgeDelayCalibratedInternal.Dispose();
            DistanceGainSizingCalibratedInternal.Dispose();

            _defaulVelocityState.Dispose();
            _defaultWedgeDelayState.Dispose();
            _defaultTimeCorrectedGainState.Dispose();
            _defaultDistanceAttenuationCorrectionState.Dispose();
            _defaultSensitivityState.Dispose();
            _defaultTofdWedgeDelayState.Dispose();
            _defaultDistanceGainSizingState.Dispose();

            if (_businessState != null)
            {
                _businessState.LosingCalibration -= OnBusinessStateLosingCalibration;
            }
        }

        /// <summary>
        /// businessState must not be null, because its observable values are read right after the
        /// assignment. The old state is unsubscribed first, so the handler is not left on it, and
        /// setting the same instance twice still leaves one subscription. The new subscription is
        /// added only after all seven properties are rebound.
        /// </summary>
        public void SetBusiness(BusinessCalibration.ICalibrationState businessState)
        {
            if (_businessState != null)
            {
                _businessState.LosingCalibration -= OnBusinessStateLosingCalibration;
            }

            _businessState = businessState;

            SensitivityCalibratedInternal.ObservableValue = _businessState.SensitivityCalibrated;
            VelocityCalibratedInternal.ObservableValue = _businessState.VelocityCalibrated;
            WedgeDelayCalibratedInternal.ObservableValue = _businessState.WedgeDelayCalibrated;
            TimeCorrectedGainCalibratedInternal.ObservableValue = _businessState.TimeCorrectedGainCalibrated;
            DistanceAttenuationCorrectionCalibratedInternal.ObservableValue = _businessState.DistanceAttenuationCorrectionCalibrated;
            TofdWedgeDelayCalibratedInternal.ObservableValue = _businessState.TofdWedgeDelayCalibrated;
            DistanceGainSizingCalibratedInternal.ObservableValue = _businessState.DistanceGainSizingCalibrated;

            _businessState.LosingCalibration += OnBusinessStateLosingCalibration;
        }

        /// <summary>
        /// When nothing is attached, this only rebinds the defaults. Afterwards every property
        /// reports false, and losing-calibration requests no longer reach this adapter.
        /// </summary>
        public void DetachFromBusiness()
        {
            if (_businessState != null)
            {
                _businessState.LosingCalibration -= OnBusinessStateLosingCalibration;
            }

            _businessState = null;

            SensitivityCalibratedInternal.ObservableValue = _defaultSensitivityState;
            VelocityCalibratedInternal.ObservableValue = _defaulVelocityState;
            WedgeDelayCalibratedInternal.ObservableValue = _defaultWedgeDelayState;
            TimeCorrectedGainCalibratedInternal.ObservableValue = _defaultTimeCorrectedGainState;
            DistanceAttenuationCorrectionCalibratedInternal.ObservableValue = _defaultDistanceAttenuationCorrectionState;
            TofdWedgeDelayCalibratedInternal.ObservableValue = _defaultTofdWedgeDelayState;
            DistanceGainSizingCalibratedInternal.ObservableValue = _defaultDistanceGainSizingState;
        }

        private void OnBusinessStateLosingCalibration(object sender, BusinessCalibration.LosingCalibrationEventArgs losingCalibrationEventArgs)
        {
            // Copying the event into a local before the null check means the delegate that was
            // tested is the one invoked, even if a subscriber is removed in between.
            LosingCalibrationEventHandler losingCalibration = LosingCalibration;
            if (losingCalibration == null)
            {
                // With no subscriber, the loss is confirmed rather than aborted, after a warning
                // is logged.
                var loggingConfirmMessage = "Auto-confirming calibration lost. Register to the event with a non-null handler if you don't want to lose it.";
                Diagnostic.DiagnosticSingleton.Instance.Logger.LogWarning(loggingConfirmMessage, nameof(OnBusinessStateLosingCalibration));

                losingCalibrationEventArgs.ConfirmAction();
                return;
            }

            // Select is deferred, so each business type is looked up in CalibrationTypeMap when
            // the sequence is enumerated, not at this line.
            var losingCalibrationEventArguments = new LosingCalibrationEventArguments(
                System.Linq.Enumerable.Select(losingCalibrationEventArgs.WhichCalibrations, businessType => CalibrationTypeMap[businessType]));
            // Subscribers run synchronously and may set AbortAction on the shared arguments; its
            // value after this call decides the outcome.
            losingCalibration(losingCalibrationEventArguments);

            // For example, if a handler sets AbortAction to true, the business abort runs; if none
            // sets it, ConfirmAction runs. On every path through this handler, exactly one of the
            // two is called per event.
            if (losingCalibrationEventArguments.AbortAction)
            {
                losingCalibrationEventArgs.AbortAction();
            }
            else
            {
                losingCalibrationEventArgs.ConfirmAction();
            }
        }
        
        /// <summary>
        /// Assigns through out so the constructor can set the readonly fields, which may only be
        /// assigned in a constructor.
        /// </summary>
        private static void InitializeCalibratedState(out ValueProperty<bool> valueProperty, ValuePropertyBuilder<bool> boolPropertyBuilder, IObservableValue<bool> sourceValue, string debugName)
        {
            valueProperty = boolPropertyBuilder
                .SetSourceValue(sourceValue)
                .BuildResult(debugName);
        }
    }
}
