/*
 * Models a probe assembly made of a pulser and an optional pitch-catch receiver, and exposes its
 * state as presentation properties. The constructor validates the pulser and receiver element
 * types. It asks the business mechanical layer for a pitch-catch assembly only when the connector
 * is phased array and a receiver object exists. It then builds the receiver-dependent properties
 * (centered flag, leg count, probe separation, crossing depth and its percentage), but only while
 * HasReceiver is true. Writing HasReceiver rebuilds those properties, copies pulser settings to
 * the receiver, mirrors the skew angle and zeroes index offsets. ApplySetup and ExtractSetup move
 * this state to and from a ProbeAssemblySetup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Diagnostic;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using BaseUtil.Net.Math;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using ConnectorType = Minoza.Model.UltrasoundTechnology.ConnectorType;

namespace Minoza.Model.Probe
{
    internal sealed class ProbeAssembly : IInternalProbeAssembly
    {
        /// <summary>
        /// Leg count used whenever HasReceiver is toggled, clipped to the current maximum.
        /// </summary>
        internal const int DefaultLegCount = 2;

        internal const int MinimumLegCount = 1;

        internal const int MaximumLegCount = 10;

        /// <summary>
        /// Upper leg-count bound applied when the specimen is a bar scanned axially.
        /// </summary>
        private const int AxialBarMaximumLegCount = 1;

        private readonly ValueProperty<IProbe> _receiverValueProperty;

        public event Action LegCountChanged;

        /// <summary>
        /// Null while there is no receiver; rebuilt each time HasReceiver changes.
        /// </summary>
        private NumericProperty<int> _legCountNumericProperty;

        /// <summary>
        /// Upper bound of the leg-count property; UpdateMaxLegCount sets it before the property is
        /// built.
        /// </summary>
        private int _maxLegCount = MaximumLegCount;

        private NumericProperty<double> _probeSeparationNumericProperty;

        private ValueProperty<bool> _isCenteredProperty;

        // Presentable properties
        private readonly ObservableValue<string> _userNameValue;

        private readonly ValueProperty<string> _userNameProperty;

        /// <summary>
        /// Null unless the connector is phased array and a receiver object was supplied; the
        /// receiver property initializers read their source values from it.
        /// </summary>
        private readonly IPitchCatchProbeAssembly _businessPitchCatchAssembly;

        private readonly ValueProperty<bool> _hasReceiverProperty;

        /// <summary>
        /// Backing field of HasReceiver; every receiver-property initializer branches on it.
        /// </summary>
        private bool _hasReceiver;

        /// <summary>
        /// Backing field of the bounded leg-count value; set to 0 when there is no receiver.
        /// </summary>
        private int _legCount;

        private NumericProperty<double> _crossingDepthPercentageProperty;

        private NumericProperty<double> _crossingDepthProperty;

        /// <summary>
        /// Exists only when a business pitch-catch assembly was created; disposed through
        /// _disposables.
        /// </summary>
        private AssembledMechanicalSetting _assembledMechanicalSettings;

        /// <summary>
        /// Objects owned by this assembly and disposed first in Dispose.
        /// </summary>
        private readonly List<IDisposable> _disposables;

        private readonly IMechanical _businessMechanical;

        public IInternalProbe InternalPulser { get; }

        public IInternalProbe InternalReceiver { get; }

        public IInternalMechanicalSettings InternalMechanicalSettings { get; }

        #region IProbeAssembly

        public IValueProperty<string> UserName
        {
            get { return _userNameProperty; }
        }

        public ProbeId ConnectorIdentifier { get; }

        public IProbe Pulser
        {
            get { return InternalPulser; }
        }

        public IValueProperty<IProbe> Receiver
        {
            get { return _receiverValueProperty; }
        }

        public IValueProperty<bool> HasReceiver
        {
            get { return _hasReceiverProperty; }
        }

        public INumericProperty<int> LegCount
        {
            get { return _legCountNumericProperty; }
        }

        public INumericProperty<double> ProbeSeparation
        {
            get { return _probeSeparationNumericProperty; }
        }

        public INumericProperty<double> CrossingDepthPercentage
        {
            get { return _crossingDepthPercentageProperty; }
        }

        public INumericProperty<double> CrossingDepth
        {
            get { return _crossingDepthProperty; }
        }

        public IValueProperty<bool> IsCentered
        {
            get
            {
                return _isCenteredProperty;
            }
        }

        /// <summary>
        /// The choice depends on whether a pitch-catch assembly was created, not on the current
        /// HasReceiver value.
        /// </summary>
        public IMechanicalSettings MechanicalSettings
        {
            get
            {
                if (_businessPitchCatchAssembly == null)
                    //if we don't have receiver
                    return InternalPulser.InternalMechanicalSettings;

                //if we have a receiver return the assembled mechanicalSettings
                return _assembledMechanicalSettings;
            }
        }

        /// <summary>
        /// The order matters. Validation runs before any state is set. The pulser and receiver must
        /// be assigned before CanCreatePitchCatchProbeAssembly reads them, and HasReceiver and the
        /// maximum leg count must be set before the receiver properties are built.
        /// </summary>
        public ProbeAssembly(String name, ProbeAssemblySetup probeAssemblySetup, IInternalProbe pulser, IInternalProbe receiver, IMechanical businessMechanical, Specimen.ISpecimen specimen = null)
        {
            if (probeAssemblySetup == null)
            {
                throw new ArgumentNullException(nameof(probeAssemblySetup));
            }

            if (businessMechanical == null)
            {
                throw new ArgumentNullException(nameof(businessMechanical));
            }

            if (pulser == null)
            {
                throw new ArgumentNullException("pulser");
            }

            // Rejects mismatched or unsupported element types before anything is created, so a
            // failed construction leaves no partial state.
            ValidateReceiverInformation(pulser, receiver, probeAssemblySetup);

            _disposables = new List<IDisposable>();
            _businessMechanical = businessMechanical;
            InternalReceiver = receiver;
            InternalPulser = pulser;
            ConnectorIdentifier = InternalPulser.Id;
            // Reads ConnectorIdentifier and InternalReceiver, so it must follow their assignment.
            if (CanCreatePitchCatchProbeAssembly())
            {
                this._businessPitchCatchAssembly = businessMechanical.CreatePitchCatchProbeAssembly(pulser.ConventionalBusinessProbe, receiver.ConventionalBusinessProbe);
            }

            InitializeName(out _userNameValue, out _userNameProperty, name);
            // Sets _hasReceiver, which InitializeReceiverProperties branches on below.
            InitializeHasReceiver(out _hasReceiverProperty, probeAssemblySetup.ProbeAssemblyHasReceiver);
            InitializeReceiver(out _receiverValueProperty);
            // Must run before InitializeReceiverProperties, because the leg-count boundary is
            // fixed from _maxLegCount when it is built.
            this.UpdateMaxLegCount(specimen);
            InitializeReceiverProperties(probeAssemblySetup.LegCount, probeAssemblySetup.ProbeAssemblyIsCentered);

            CreateMechanicalSettings();

            // Exposes the pulser's own mechanical settings here, independent of the assembled
            // settings returned by MechanicalSettings.
            this.InternalMechanicalSettings = this.InternalPulser.InternalMechanicalSettings;
        }
        #endregion

        /// <summary>
        /// Calls the mechanical layer's refresh twice for this connector, first with false and then
        /// with true; the connector id is passed as UInt32.
        /// </summary>
        public void RefreshForTofd()
        {
            var connectorId = (UInt32)ConnectorIdentifier.Id;
            _businessMechanical.RefreshPitchCatchAssembly(connectorId, false);
            _businessMechanical.RefreshPitchCatchAssembly(connectorId, true);
        }

        public void RefreshForStandard()
        {
            var connectorId = (UInt32)ConnectorIdentifier.Id;
            _businessMechanical.RestorePitchCatchAssembly(connectorId);
        }

        /// <summary>
        /// Without a pitch-catch assembly nothing is built, and MechanicalSettings keeps returning
        /// the pulser's settings.
        /// </summary>
        private void CreateMechanicalSettings()
        {
            if (_businessPitchCatchAssembly == null)
                return;

            _assembledMechanicalSettings = new AssembledMechanicalSetting(_businessPitchCatchAssembly);
            _disposables.Add(_assembledMechanicalSettings);
        }

        private bool CanCreatePitchCatchProbeAssembly()
        {
            // Conventional connectors never get a pitch-catch assembly, even when a receiver is
            // supplied.
            return this.ConnectorIdentifier.ConnectorType == ConnectorType.Phasedarray && this.InternalReceiver != null;
        }

        /// <summary>
        /// Rules enforced: pulser and receiver must share an element type; with a receiver, only
        /// Single is accepted, Dual throws NotSupportedException and any other type throws
        /// ArgumentOutOfRangeException. A setup that asks for a receiver on a Dual pulser is
        /// rejected even when no receiver object is passed.
        /// </summary>
        private static void ValidateReceiverInformation(IInternalProbe pulser, IInternalProbe receiver, ProbeAssemblySetup probeAssemblySetup)
        {
            var pulserElementType = pulser.ConfiguredTransducer.Value.ElementType.Value;
            if (receiver != null)
            {
                var receiverElementType = receiver.ConfiguredTransducer.Value.ElementType.Value;
                if (pulserElementType != receiverElementType)
                {
                    throw new ArgumentException("Pulser and receiver should have the same element type.");
                }
                switch (pulserElementType)
                {
                    case ProbeElementType.Single:
                        break;
                    case ProbeElementType.Dual:
                        throw new NotSupportedException("Pitch-Catch is not yet supported in PA.");
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
            if (probeAssemblySetup.ProbeAssemblyHasReceiver && pulserElementType == ProbeElementType.Dual)
            {
                throw new NotSupportedException("Pitch-Catch is not yet supported in PA.");
            }
        }

        private void InitializeReceiverProperties(int legCount, bool isCentered)
        {
            // IsCentered is built first because the leg-count and separation initializers read
            // _isCenteredProperty to set their read-only flags.
            InitializeIsCentered(isCentered);
            InitializeLegCount(legCount);
            InitializeProbeSeparation();
            InitializeCrossingDepthPercentage();
            InitializeCrossingDepth();

            InternalReceiver?.SetHasGeometry(_hasReceiver);
        }

        private void InitializeCrossingDepth()
        {
            if (_hasReceiver)
            {
                // Sources its value from the business pitch-catch assembly, so that assembly must
                // exist whenever HasReceiver is true. Step lists and precision are given per
                // distance unit: 1 decimal in inches, 3 in millimeters.
                _crossingDepthProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                                                                    .SetSourceValue(_businessPitchCatchAssembly.CrossingDepth)
                                                                    .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                                                                    .AddUnitParameters(UnitType.Inch, new List<double>() { 0.1, 1, 5 }, 1, 1)
                                                                    .AddUnitParameters(UnitType.Millimeter, new List<double>() { 0.001, 0.05, 0.125 }, 0.125, 3)
                                                                    .BuildResult("CrossingDepth_Property");
                _crossingDepthProperty.UpdateDebugInformation(this.GetType().FullName, "InitializeCrossingDepth");
            }
            else
            {
                // Without a receiver the property is disposed and nulled, so the public
                // CrossingDepth getter returns null.
                _crossingDepthProperty?.Dispose();
                _crossingDepthProperty = null;
            }
        }

        private void InitializeCrossingDepthPercentage()
        {
            if (_hasReceiver)
            {
                // Same source rule as crossing depth, expressed in percent with steps of 0.1, 1
                // and 10.
                _crossingDepthPercentageProperty = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                                                                               .SetSourceValue(_businessPitchCatchAssembly.CrossingDepthPercentage)
                                                                               .SetUnit(UnitType.Percent)
                                                                               .AddUnitParameters(UnitType.Percent, new List<double>() { 0.1, 1, 10 }, 1, 1)
                                                                               .BuildResult("CrossingDepthPercentage_Property");
                _crossingDepthPercentageProperty.UpdateDebugInformation(this.GetType().FullName, "InitializeCrossingDepthPercentage");
            }
            else
            {
                _crossingDepthPercentageProperty?.Dispose();
                _crossingDepthPercentageProperty = null;
            }
        }

        private void InitializeName(out ObservableValue<string> nameValue, out ValueProperty<string> nameProperty,
            String name)
        {
            nameValue = new ObservableValueBuilder<string>(nameof(InitializeName)).SetValue(name).BuildResult();
            nameProperty = new BaseUtil.Net.Value.Presentation.Builder.ValuePropertyBuilder<string>(nameof(InitializeName))
                                               .SetSourceValue(nameValue).SetReadOnly(true).BuildResult();
        }

        private void InitializeHasReceiver(out ValueProperty<bool> hasReceiverProperty, bool hasReceiver)
        {
            _hasReceiver = hasReceiver;

            // The observable is bound to the _hasReceiver field and to SetHasReceiver, so writing
            // HasReceiver.Value runs the whole toggle sequence.
            var hasReceiverValue =
                ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>().Reset()
                                .SetValue(() => _hasReceiver, SetHasReceiver)
                               .BuildResult("HasReceiver");
            // Read-only for dual-element pulsers, matching the validation that forbids a receiver
            // in that case.
            hasReceiverProperty =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>().Reset()
                                            .SetSourceValue(hasReceiverValue)
                                            .SetReadOnly(InternalPulser.ConfiguredTransducer.Value.ElementType.Value == ProbeElementType.Dual)
                                            .BuildResult("HasReceiver_Property");
        }

        private void InitializeReceiver(out ValueProperty<IProbe> receiver)
        {
            // Holds the receiver object whatever the HasReceiver value; ResetReceiverValues writes
            // it again when a receiver is enabled.
            var receiverValue =
                ValueBuilderPool.Instance.GetObservableValueBuilderInstance<IProbe>().Reset()
                                .SetValue(InternalReceiver)
                                .BuildResult("Receiver");
            receiver = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<IProbe>().Reset()
                                          .SetSourceValue(receiverValue).BuildResult("Receiver_Property");
        }

        private void InitializeLegCount(int legCount)
        {
            if (this._hasReceiver)
            {
                _legCount = legCount;

                // Bounded to [1, _maxLegCount], for example [1, 1] on an axial bar and [1, 10]
                // otherwise; writes go through SetLegCount.
                var legCountValue =
                    ValueBuilderPool.Instance.GetBoundedValueBuilderInstance<int>().Reset()
                                    .SetValue(() => _legCount, SetLegCount)
                                    .SetFullBoundary(MinimumLegCount, _maxLegCount)
                                    .BuildResult("LegCount");
                int[] legCounts = { 1, 2, 5 };
                // Read-only while centered; OnIsCenteredChanged keeps this flag in step
                // afterwards.
                _legCountNumericProperty =
                    PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>(DiagnosticSingleton.HandlePropertyLogging).Reset()
                                        .SetSourceValue(legCountValue)
                                        .SetUnit(UnitType.None)
                                        .SetIncrementPreDefined(legCounts)
                                        .SetReadonly(_isCenteredProperty.Value)
                                        .BuildResult("LegCount_Property");
            }
            else
            {
                // Leg count property must respect presentation defined and must not present unit conversions as it is logical.
                _legCount = 0;
                _legCountNumericProperty?.Dispose();
                _legCountNumericProperty = null;
            }
        }

        private void InitializeProbeSeparation()
        {
            if (this._hasReceiver)
            {
                // The read-only flag is the opposite of the leg count's: separation is editable
                // only while centered, and leg count only while not centered.
                _probeSeparationNumericProperty =
                    PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging).Reset()
                                        .SetSourceValue(_businessPitchCatchAssembly.ProbeCenterSeparation)
                                        .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                                        .AddUnitParameters(UnitType.Inch, new List<double>() { 0.1, 1, 5 }, 1, 1)
                                        .AddUnitParameters(UnitType.Millimeter, new List<double>() { 0.001, 0.05, 0.125 }, 0.125, 3)
                                        .SetReadonly(!_isCenteredProperty.Value)
                                        .BuildResult("ProbeSeparation_Property");
                _probeSeparationNumericProperty.UpdateDebugInformation(this.GetType().FullName, "InitializeProbeSeparation");
            }
            else
            {
                _probeSeparationNumericProperty?.Dispose();
                _probeSeparationNumericProperty = null;
            }
        }

        private void InitializeIsCentered(bool isCentered)
        {
            if (this._hasReceiver)
            {
                _isCenteredProperty =
                    PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>().Reset()
                                        .SetValue(isCentered)
                                        .SetCallback(OnIsCenteredChanged)
                                        .SetReadOnly(false)
                                        .BuildResult("IsCentered");

                // Both probes' mechanical settings are told the receiver and centered state as
                // soon as the property exists.
                InternalReceiver?.InternalMechanicalSettings.SetProbeAssemblyState(_hasReceiver, _isCenteredProperty.Value);
                InternalPulser?.InternalMechanicalSettings.SetProbeAssemblyState(_hasReceiver, _isCenteredProperty.Value);
            }
            else
            {
                _isCenteredProperty?.Dispose();
                _isCenteredProperty = null;
            }
        }

        /// <summary>
        /// LegCountChanged is raised only while a receiver is present.
        /// </summary>
        private void SetLegCount(int value)
        {
            _legCount = value;
            if (_hasReceiver)
                LegCountChanged?.Invoke();
        }

        /// <summary>
        /// Swaps which of leg count and separation is editable, then pushes the new centered state
        /// to both probes. Both properties exist whenever this callback can fire, since all three
        /// are built together.
        /// </summary>
        private void OnIsCenteredChanged(bool isCentered, bool previousValue)
        {
            _legCountNumericProperty.IsReadOnly = isCentered;
            _probeSeparationNumericProperty.IsReadOnly = !isCentered;

            InternalReceiver?.InternalMechanicalSettings.SetProbeAssemblyState(_hasReceiver, isCentered);
            InternalPulser?.InternalMechanicalSettings.SetProbeAssemblyState(_hasReceiver, isCentered);
        }

        /// <summary>
        /// Order of the toggle: rebuild the receiver properties (default leg count, centered), copy
        /// pulser values into the receiver, push states, zero index offsets, then notify the
        /// assembled settings that the index offset changed.
        /// </summary>
        private void SetHasReceiver(bool value)
        {
            InitializeReceiverValueProperties(value);
            ResetReceiverValues();
            SetProbeAssemblyStates();
            ResetProbePositioning();
            this._assembledMechanicalSettings?.NotifyIndexOffsetChanged();
        }

        private void ResetProbePositioning()
        {
            InternalPulser.InternalMechanicalSettings.SetIndexOffset(0);
            InternalReceiver?.InternalMechanicalSettings.SetIndexOffset(0);
        }

        /// <summary>
        /// The same rebuild as SetHasReceiver without copying pulser values or resetting positions;
        /// ApplySetup uses it so that restored settings are not overwritten.
        /// </summary>
        private void SetupSetHasReceiver(bool value)
        {
            InitializeReceiverValueProperties(value);
            SetProbeAssemblyStates();
        }

        private void InitializeReceiverValueProperties(bool value)
        {
            _hasReceiver = value;
            // Always rebuilds as centered, with leg count min(2, max); for example min(2, 1) = 1
            // on an axial bar.
            InitializeReceiverProperties(Math.Min(DefaultLegCount, _maxLegCount), true);
        }

        private void ResetReceiverValues()
        {
            // Scan offset and skew are mirrored even when the receiver is being turned off, as
            // long as a receiver object exists.
            UpdateReceiverScanOffset();
            UpdateReceiverSkewAngle();

            if (_hasReceiver)
            {
                _receiverValueProperty.Value = InternalReceiver;
                // The receiver takes the pulser's transducer; the wedge is copied only when that
                // transducer has no integrated wedge.
                this.InternalReceiver.ConfiguredTransducer.Value = InternalPulser.ConfiguredTransducer.Value;
                if (!this.InternalReceiver.InternalConfiguredTransducer.Value.IsIntegratedWedge.Value)
                {
                    this.InternalReceiver.ConfiguredWedge.Value = this.InternalPulser.ConfiguredWedge.Value;
                }
            }
        }

        private void SetProbeAssemblyStates()
        {
            // When there is no receiver the centered property is null, and false is pushed
            // instead.
            var isCentered = _isCenteredProperty?.Value ?? false;
            InternalReceiver?.InternalMechanicalSettings.SetProbeAssemblyState(_hasReceiver, isCentered);
            InternalPulser.InternalMechanicalSettings.SetProbeAssemblyState(_hasReceiver, isCentered);
        }

        public void SetUserName(String name)
        {
            _userNameValue.Value = name;
        }

        private void UpdateReceiverScanOffset()
        {
            // Converts the pulser's scan offset from the current display distance unit to meters,
            // for example 1 inch to 0.0254, before handing it to the receiver.
            var value = UnitUtils.Convert(InternalPulser.MechanicalSettings.ScanOffset.Value, Units.Instance.DistanceUnitType.ChoiceValue.Value, UnitType.Meter);
            InternalReceiver?.InternalMechanicalSettings.SetScanOffset(value);
        }

        private void UpdateReceiverSkewAngle()
        {
            // The receiver faces the pulser, so its skew is the pulser's skew turned by 180
            // degrees.
            InternalReceiver?.InternalMechanicalSettings.SetSkewAngle(this.GetOpposedAngle(this.InternalPulser.MechanicalSettings.SkewAngle.Value));
        }

        /// <summary>
        /// Adds π and wraps modulo 2π. For example 30° gives 210°, 270° gives 90°, and -90° gives
        /// 90°.
        /// </summary>
        private double GetOpposedAngle(double currentAngleDeg)
        {
            double currentAngleRad = AngleConversion.ConvertDegreesToRadians(currentAngleDeg);
            return AngleConversion.ConvertRadiansToDegrees((currentAngleRad + Math.PI) % (2 * Math.PI));
        }

        private void UpdateMaxLegCount(Specimen.ISpecimen specimen)
        {
            // Only a bar scanned axially limits legs to 1; a null specimen, another part type or a
            // missing bar description gives 10.
            if (specimen?.PartType.Value == Specimen.PartType.Bar)
            {
                var barOntology = specimen.Bar;
                if (barOntology != null && barOntology.ScanOrientation.Value == Specimen.ScanOrientation.Axial)
                {
                    this._maxLegCount = AxialBarMaximumLegCount;
                    return;
                }
            }
            this._maxLegCount = MaximumLegCount;
        }

        /// <summary>
        /// Also disposes the pulser and receiver, which this assembly therefore owns.
        /// </summary>
        public void Dispose()
        {
            _disposables.ForEach(d => d.Dispose());
            _disposables.Clear();

            _userNameProperty?.Dispose();
            _hasReceiverProperty?.Dispose();
            _receiverValueProperty?.Dispose();
            _isCenteredProperty?.Dispose();
            _legCountNumericProperty?.Dispose();
            _probeSeparationNumericProperty?.Dispose();
            _crossingDepthProperty?.Dispose();
            _crossingDepthPercentageProperty?.Dispose();
            InternalPulser?.Dispose();
            InternalReceiver?.Dispose();
        }

        /// <summary>
        /// Apply setup to probeAssembly
        /// </summary>
        public void ApplySetup(ProbeAssemblySetup probeAssemblySetup)
        {
            // A setup for another connector is rejected with an exception.
            if (probeAssemblySetup.ConnectorIdentifier != this.ConnectorIdentifier.Id)
            {
                throw new InvalidOperationException(String.Format("Setup for probeAssembly id {0} passed to probeAssembly {1}",
                    probeAssemblySetup.ConnectorIdentifier, ConnectorIdentifier.Id));
            }

            // Only single-element pulsers take a setup; for others the current state is left
            // unchanged.
            if (Pulser.ConfiguredTransducer.Value.ElementType.Value != ProbeElementType.Single)
            {
                return;
            }

            SetupSetHasReceiver(probeAssemblySetup.ProbeAssemblyHasReceiver);

            // SetupSetHasReceiver leaves the assembly centered, which makes LegCount read-only.
            // Clearing IsCentered first makes LegCount writable before the stored count is
            // written, and the stored centered flag is applied last.
            if (this.IsCentered != null)
                this.IsCentered.Value = false;

            if (LegCount != null)
                LegCount.Value = probeAssemblySetup.LegCount; //If we don't have a receiver it is ok to try to set legCount, because if LegCount doesn't exist it'll just skip it 

            if (IsCentered != null)
                IsCentered.Value = probeAssemblySetup.ProbeAssemblyIsCentered;  //Here it's the other way around. If we don't have a receiver it is ok to try to set isCentered, because if isCentered doesn't exist it'll just skip it
        }

        /// <summary>
        /// Extract setup from the current state of a probeAssembly
        /// </summary>
        public static ProbeAssemblySetup ExtractSetup(IProbeAssembly probeAssembly)
        {
            // Without a receiver, centered is stored as false and the leg count as 0. The
            // HasReceiver checks also avoid reading IsCentered and LegCount, which are null in
            // that state.
            var result = new ProbeAssemblySetup();
            result.ConnectorIdentifier = probeAssembly.ConnectorIdentifier.Id;
            result.ProbeAssemblyHasReceiver = probeAssembly.HasReceiver.Value;
            result.ProbeAssemblyIsCentered = probeAssembly.HasReceiver.Value && probeAssembly.IsCentered.Value;
            result.LegCount = probeAssembly.HasReceiver.Value ? probeAssembly.LegCount.Value : 0;
            return result;
        }
    }
}
