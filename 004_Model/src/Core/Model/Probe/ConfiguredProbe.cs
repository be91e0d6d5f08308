/*
 * Tracks the transducer and wedge chosen for one connector, along with the probe configuration
 * type, the first pulsing and receiving connector numbers, mechanical settings and geometry, and
 * exposes each as an observable property. The compatible transducer and wedge lists are filtered
 * from a shared probe collection by connector and configuration type, and they follow that
 * collection's change events. Changing the configuration type refilters both lists, resets the
 * transducer and wedge to default keys and recomputes which connector fields are read-only.
 * Changing the transducer refreshes the wedge list, locks the wedge when the transducer carries
 * its own, and swaps in or out an integrated-wedge adapter. ProbeChanged and WedgeChanged report
 * these switches and edits on watched default adapters.
 */
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.PhasedArray;
using Minoza.BusinessCore.Conventional;
using Minoza.Model.Diagnostic;
using Minoza.Model.Playback;
using Minoza.Model.Probe.Conventional;
using Minoza.Model.Probe.PhasedArray;
using Minoza.Model.UltrasoundTechnology;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using BaseUtil.Net.Extensions;

namespace Minoza.Model.Probe
{
    internal sealed class ConfiguredProbe : IInternalProbe
    {
        /// <summary>
        /// ProbeChanged fires after a transducer switch has settled its wedge, and also, together
        /// with WedgeChanged, when a watched default adapter reports a change. WedgeChanged alone
        /// fires after a wedge switch.
        /// </summary>
        public event Action ProbeChanged;
        public event Action WedgeChanged;

        private readonly Predicate<ProbeKey> _isProbeCompatibleWithConnector;
        private readonly ConnectorIdentifier _connectorIdentifier;

        public ProbeId Id { get; }
        public IChoiceProperty<ProbeConfigurationType> ProbeConfiguration => _probeConfigurationProperty;

        private readonly IProbeCollection _allProbes;
        private readonly ChoiceProperty<ProbeConfigurationType> _probeConfigurationProperty;
        /// <summary>
        /// Backing fields read by the observable values' getters; apart from the first pick in the
        /// Initialize methods, only SetConfiguredTransducer and SetConfiguredWedge write them.
        /// </summary>
        private IProbeData _configuredTransducer;
        private IProbeData _configuredWedge;
        private readonly ObservableList<IProbeData> _compatibleTransducers;
        private readonly ObservableValue<IProbeData> _configuredTransducerValue;
        private readonly ValueProperty<IProbeData> _configuredTransducerProperty;
        private readonly ObservableList<IProbeData> _compatibleWedges;
        private readonly ObservableValue<IProbeData> _configuredWedgeValue;
        private readonly ValueProperty<IProbeData> _configuredWedgeProperty;
        private readonly NumericProperty<uint> _firstPulsingConnectorProperty;
        private readonly NumericProperty<uint> _firstReceivingConnectorProperty;
        private readonly MechanicalSettings _mechanicalSettings;
        private readonly ProbeGeometry _geometry;
        private readonly Predicate<ProbeConfigurationType> _isProbeConfigurationTypeSupported;
        /// <summary>
        /// While false the geometry stays stripped and UpdateGeometry returns without work.
        /// </summary>
        private bool _hasGeometry;

        public IValueProperty<IProbeData> ConfiguredTransducer => _configuredTransducerProperty;
        public IValueProperty<IProbeData> ConfiguredWedge => _configuredWedgeProperty;
        public INumericProperty<uint> FirstPulsingConnector => _firstPulsingConnectorProperty;
        public INumericProperty<uint> FirstReceivingConnector => _firstReceivingConnectorProperty;
        public IMechanicalSettings MechanicalSettings => _mechanicalSettings;
        public IProbeGeometry Geometry => _geometry;

        public IValueProperty<IProbeData> InternalConfiguredTransducer => _configuredTransducerProperty;
        public IInternalMechanicalSettings InternalMechanicalSettings => _mechanicalSettings;
        public IObservableValue<IProbeData> InternalConfiguredWedge => _configuredWedgeValue;
        public IConventionalProbe ConventionalBusinessProbe { get; private set; }
        public IPhasedArrayProbe PhasedArrayBusinessProbe => _phasedArrayBusinessProbe;
        private IPhasedArrayProbe _phasedArrayBusinessProbe;
        public IObservableReadOnlyList<IProbeData> CompatibleTransducers => _compatibleTransducers;
        public IObservableReadOnlyList<IProbeData> CompatibleWedges => _compatibleWedges;

        private readonly IBoundedValue<uint> _businessReceiverIndex;
        private readonly IBoundedValue<uint> _businessPulserIndex;
        /// <summary>
        /// Item list of the configuration choice, replaced in place by Swap so the property keeps
        /// the same list instance.
        /// </summary>
        private LocalObservableList<ProbeConfigurationType> _availableConfigurationTypes;
        /// <summary>
        /// Read by the ProbeConfiguration accessor and directly by the default-key lookup and the
        /// editable-adapter checks.
        /// </summary>
        private ProbeConfigurationType _probeConfigurationTypeValue;
        /// <summary>
        /// Starts true, so DualLinear is offered whenever supported until a group turns it off.
        /// </summary>
        private bool _isDualLinearCorrosionAvailableForCurrentGroup = true;

        public ConfiguredProbe(IProbeCollection allProbes, Predicate<ProbeKey> isProbeCompatibleWithConnector, ConnectorIdentifier connectorIdentifier, IProbePositioning probePositioning, IBoundedValue<uint> businessPulserIndex, IBoundedValue<uint> businessReceiverIndex,
            object businessProbe, ProbeId id, bool hasGeometry, Predicate<ProbeConfigurationType> isProbeConfigurationTypeSupported, IPlaybackCommandManager playbackCommandManager)
        {
            if (allProbes == null)
            {
                throw new ArgumentNullException(nameof(allProbes));
            }

            if (isProbeCompatibleWithConnector == null)
            {
                throw new ArgumentNullException(nameof(isProbeCompatibleWithConnector));
            }

            if (connectorIdentifier == null)
            {
                throw new ArgumentNullException(nameof(connectorIdentifier));
            }

            if (probePositioning == null)
            { 
                throw new ArgumentNullException(nameof(probePositioning));
            }

            // Each cast yields null for an interface the object lacks; an object implementing
            // neither is rejected, and one implementing both fills both fields.
            var businessCoreBusinessPaProbe = businessProbe as IPhasedArrayProbe;
            var businessCoreBusinessUtProbe = businessProbe as IConventionalProbe;

            if (businessCoreBusinessPaProbe == null && businessCoreBusinessUtProbe == null)
            {
                throw new ArgumentNullException(nameof(allProbes), "Invalid business probe.");
            }

            ConventionalBusinessProbe = businessCoreBusinessUtProbe;
            _phasedArrayBusinessProbe = businessCoreBusinessPaProbe;

            _allProbes = allProbes;
            _isProbeCompatibleWithConnector = isProbeCompatibleWithConnector;
            _connectorIdentifier = connectorIdentifier;
            _hasGeometry = hasGeometry;
            _isProbeConfigurationTypeSupported = isProbeConfigurationTypeSupported;

            _businessPulserIndex = businessPulserIndex;
            _businessReceiverIndex = businessReceiverIndex;
            Id = id;

            // Order matters. The transducer list is built while _probeConfigurationProperty is
            // still null, so IsProbeConfigurationTypeCondition accepts every configuration type
            // there; the wedge list, built afterwards, is filtered by the configuration; the
            // receiving connector's read-only check reads ProbeConfiguration; UpdateAllProbes then
            // refilters transducers under the real configuration and may switch to the first
            // match.
            InitializeConfiguredTransducer(out _compatibleTransducers, out _configuredTransducerValue, out _configuredTransducerProperty);
            InitializeProbeConfigurationType(out _probeConfigurationProperty);
            InitializeConfiguredWedge(out _compatibleWedges, out _configuredWedgeValue, out _configuredWedgeProperty);
            InitializeFirstPulsingConnector(out _firstPulsingConnectorProperty, businessPulserIndex);
            InitializeFirstReceivingConnector(out _firstReceivingConnectorProperty, businessReceiverIndex);
            InitializeMechanicalSettings(out _mechanicalSettings, probePositioning, playbackCommandManager);
            UpdateAllProbes();
            _geometry = InitializeGeometry();

            // Subscribed only once every list and property exists, so collection events never
            // reach a half-built object; Dispose removes the handler.
            _allProbes.CollectionChanged += OnAllProbesCollectionChanged;
        }

        public void SetDualLinearCorrosionAvailabilityForCurrentGroup(bool isAvailable)
        {
            // For a conventional transducer the available list and the flag stay untouched.
            if (_configuredTransducer.ProbeKey.ProbeConfigurationType.IsConventional())
            {
                return;
            }

            _isDualLinearCorrosionAvailableForCurrentGroup = isAvailable;
            // Example: with both linear types supported and isAvailable false, the choice list
            // becomes PitchCatch, TransmitSeparateLinear.
            _availableConfigurationTypes.Swap(GetAvailablePaProbeConfigurationTypes());
        }

        public void UpdateTransducerReadonly(bool value)
        {
            // Locks only the outer property; SetTransducer still writes through the underlying
            // value.
            _configuredTransducerProperty.IsReadOnly = value;
        }

        public void SetTransducer(IProbeData probeData)
        {
            // The value was built over SetConfiguredTransducer, so the same reference is ignored
            // and a new one refreshes wedges and raises ProbeChanged.
            _configuredTransducerValue.SetValue(probeData);
        }

        public void SetWedge(IProbeData probeData)
        {
            _configuredWedgeValue.SetValue(probeData);
        }

        private void InitializeFirstReceivingConnector(out NumericProperty<uint> firstReceivingConnectorProperty, IBoundedValue<uint> businessReceiverIndex)
        {
            var displayValues = new PredefinedStrategy<uint>(new uint[] { 1, 5, 10 });
            var firstReceivingConnectorBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<uint>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeFirstReceivingConnector))
                .Reset()
                .SetSourceValue(businessReceiverIndex)
                .SetUnit(UnitType.Null)
                .SetReadonly(GetFirstReceivingConnectorIsReadOnly())
                .SetIncrementPreDefined(displayValues);

            // A zero-based business index is shown one-based: index 0 pairs with 1, index 4 with
            // 5. Math.Max(1, value) - 1 turns an entered 0 into index 0 instead of letting uint 0
            // - 1 wrap to uint.MaxValue. A business index that does not start at 0 is shown as is.
            if (businessReceiverIndex.Minimum == 0)
            {
                var unitConverter = new CustomUnitConverter<uint>(UnitType.Null, businessReceiverIndex.Unit,
                    value => value + 1,
                    value => Math.Max(1, value) - 1);
                firstReceivingConnectorBuilder.SetUnitConverter(unitConverter);
            }

            firstReceivingConnectorProperty = firstReceivingConnectorBuilder.BuildResult(nameof(FirstReceivingConnector));
            firstReceivingConnectorProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializeFirstReceivingConnector));
        }

        private bool GetFirstPulsingConnectorIsReadOnly()
        {
            return IsPulserConnectorUtOnUt();
        }

        /// <summary>
        /// Read-only for a phased array business probe, for a fixed receiver range, or under
        /// TransmitSeparateLinear or DualLinear. For phased array the first test short-circuits;
        /// otherwise ProbeConfiguration must already be built, which the constructor order ensures.
        /// </summary>
        private bool GetFirstReceivingConnectorIsReadOnly()
        {
            return ConventionalBusinessProbe == null
                || IsReceiverConnectorUtOnUt()
                || ProbeConfiguration.Value == ProbeConfigurationType.TransmitSeparateLinear
                || ProbeConfiguration.Value == ProbeConfigurationType.DualLinear;
        }

        /// <summary>
        /// Minimum equal to Maximum leaves a single possible index, so there is nothing to edit.
        /// </summary>
        private bool IsPulserConnectorUtOnUt()
        {
            return _businessPulserIndex.Minimum == _businessPulserIndex.Maximum;
        }

        private bool IsReceiverConnectorUtOnUt()
        {
            return _businessReceiverIndex.Minimum == _businessReceiverIndex.Maximum;
        }

        private void InitializeFirstPulsingConnector(out NumericProperty<uint> firstPulsingConnectorProperty, IBoundedValue<uint> businessPulserIndex)
        {
            var displayValues = new PredefinedStrategy<uint>(new uint[] { 1, 5, 10 });
            var firstPulsingConnectorBuilder = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<uint>(DiagnosticSingleton.HandlePropertyLogging, nameof(InitializeFirstPulsingConnector))
                .Reset()
                .SetSourceValue(businessPulserIndex)
                .SetUnit(UnitType.Null)
                .SetReadonly(GetFirstPulsingConnectorIsReadOnly())
                .SetIncrementPreDefined(displayValues);

            // Same one-based display as the receiving connector, built from the pulser range.
            if (businessPulserIndex.Minimum == 0)
            {
                var unitConverter = new CustomUnitConverter<uint>(UnitType.Null, businessPulserIndex.Unit,
                    value => value + 1,
                    value => Math.Max(1, value) - 1);
                firstPulsingConnectorBuilder.SetUnitConverter(unitConverter);
            }

            firstPulsingConnectorProperty = firstPulsingConnectorBuilder.BuildResult(nameof(FirstPulsingConnector));
            firstPulsingConnectorProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializeFirstPulsingConnector));
        }

        private void InitializeProbeConfigurationType(out ChoiceProperty<ProbeConfigurationType> probeConfigurationTypeProperty)
        {
            // Phased array probes get the list derived from the supported-type predicate;
            // conventional probes get a fixed single-element pair.
            _availableConfigurationTypes = new LocalObservableList<ProbeConfigurationType>(
                _phasedArrayBusinessProbe != null ? GetAvailablePaProbeConfigurationTypes() : new[] { ProbeConfigurationType.PulseEchoSingleElement, ProbeConfigurationType.TransmitSeparateSingleElement });

            // The phased array probe wins when present; otherwise the constructor guarantees a
            // conventional one.
            _probeConfigurationTypeValue = _phasedArrayBusinessProbe?.ProbeConfigurationType ?? ConventionalBusinessProbe.ProbeConfigurationType;

            probeConfigurationTypeProperty = PropertyBuilderPool.Instance.GetLocalChoicePropertyBuilderInstance<ProbeConfigurationType>(null, nameof(InitializeProbeConfigurationType))
                .SetAvailableItems(_availableConfigurationTypes)
                .SetValue(new DelegatedValueAccessor<ProbeConfigurationType>(() => _probeConfigurationTypeValue, SetProbeConfigurationType))
                .SetReadOnly(false)
                .BuildResult(nameof(ProbeConfigurationType));

            probeConfigurationTypeProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializeProbeConfigurationType));
        }

        private void SetProbeConfigurationType(ProbeConfigurationType value)
        {
            // Stored first, because the filters and read-only checks below read
            // ProbeConfiguration.Value, which is backed by this field.
            _probeConfigurationTypeValue = value;

            // UpdateAllProbes may fall back to the first compatible transducer or wedge;
            // ResetProbeWedgeToDefault then overrides either with the default key's entry when the
            // collection has it.
            UpdateAllProbes();
            ResetProbeWedgeToDefault();

            _firstPulsingConnectorProperty.IsReadOnly = GetFirstPulsingConnectorIsReadOnly();
            _firstReceivingConnectorProperty.IsReadOnly = GetFirstReceivingConnectorIsReadOnly();
        }

        private IEnumerable<ProbeConfigurationType> GetAvailablePaProbeConfigurationTypes()
        {
            // PitchCatch is always offered; the linear types depend on the predicate and, for
            // DualLinear, also on the group flag.
            var availableTypes = new List<ProbeConfigurationType>
            {
                ProbeConfigurationType.PitchCatch
            };

            if (_isProbeConfigurationTypeSupported(ProbeConfigurationType.TransmitSeparateLinear))
            {
                availableTypes.Add(ProbeConfigurationType.TransmitSeparateLinear);
            }

            if (_isProbeConfigurationTypeSupported(ProbeConfigurationType.DualLinear) && _isDualLinearCorrosionAvailableForCurrentGroup)
            {
                availableTypes.Add(ProbeConfigurationType.DualLinear);
            }

            return availableTypes;
        }

        private void ResetProbeWedgeToDefault()
        {
            // Conventional probes use an editable key bound to this connector. A missing default
            // leaves the selection UpdateAllProbes already made.
            if (_allProbes.TryGetValue(GetDefaultProbeKey(ProbeKeyType.Transducer, _probeConfigurationTypeValue), out var transducer))
            {
                SetConfiguredTransducer(transducer);
            }

            if (_allProbes.TryGetValue(GetDefaultProbeKey(ProbeKeyType.Wedge, _probeConfigurationTypeValue), out var wedge))
            {
                SetConfiguredWedge(wedge);
            }

            // Notifies even when neither reference changed, so views refresh after a configuration
            // change.
            ForceNotifyPropertyChanged();
        }

        private void InitializeConfiguredTransducer(out ObservableList<IProbeData> compatibleTransducers, out ObservableValue<IProbeData> configuredTransducerValue, out ValueProperty<IProbeData> configuredTransducerProperty)
        {
            // Fails only when no transducer matches the connector, since configuration type is not
            // yet a filter at this point.
            compatibleTransducers = new LocalObservableList<IProbeData>(GetCompatibleTransducers());
            if (compatibleTransducers.Count == 0)
            {
                throw new InvalidOperationException("No compatible probe available.");
            }

            // Set in the field directly, so no events fire and no adapter handler is attached
            // during construction.
            _configuredTransducer = compatibleTransducers[0];

            configuredTransducerValue = new ObservableValueBuilder<IProbeData>(nameof(InitializeConfiguredTransducer))
                .SetValue(() => _configuredTransducer, SetConfiguredTransducer)
                .SetReadOnly(false)
                .BuildResult();

            // The out parameter aliases the _configuredTransducerValue field, so reading the field
            // here already yields the value just built; the same holds for the wedge.
            configuredTransducerProperty = new ValuePropertyBuilder<IProbeData>(nameof(InitializeConfiguredTransducer))
                .SetSourceValue(_configuredTransducerValue)
                .SetReadOnly(false)
                .BuildResult(nameof(ConfiguredTransducer));

            configuredTransducerProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializeConfiguredTransducer));
        }

        private void InitializeConfiguredWedge(out ObservableList<IProbeData> compatibleWedges, out ObservableValue<IProbeData> configuredWedgeValue, out ValueProperty<IProbeData> configuredWedgeProperty)
        {
            compatibleWedges = new LocalObservableList<IProbeData>(GetCompatibleWedges());
            if (compatibleWedges.Count == 0)
            {
                throw new InvalidOperationException("No compatible wedge available.");
            }

            _configuredWedge = compatibleWedges[0];

            configuredWedgeValue = new ObservableValueBuilder<IProbeData>(nameof(InitializeConfiguredWedge))
                .SetValue(() => _configuredWedge, SetConfiguredWedge)
                .SetReadOnly(IsConfiguredWedgeReadonly())
                .BuildResult();

            configuredWedgeProperty = new ValuePropertyBuilder<IProbeData>(nameof(InitializeConfiguredWedge))
                .SetSourceValue(_configuredWedgeValue)
                .SetReadOnly(false)
                .BuildResult(nameof(ConfiguredWedge));

            configuredWedgeProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializeConfiguredWedge));
        }

        private static void InitializeMechanicalSettings(out MechanicalSettings mechanicalSettings, IProbePositioning probePositioning, IPlaybackCommandManager playbackCommandManager)
        {
            mechanicalSettings = new MechanicalSettings(probePositioning, playbackCommandManager);
        }

        private ProbeGeometry InitializeGeometry()
        {
            ProbeGeometry probeGeometry;

            // The phased array probe takes precedence; the geometry is built in full and then
            // stripped when _hasGeometry is false.
            if (_phasedArrayBusinessProbe != null)
            {
                probeGeometry = new ProbeGeometry(_phasedArrayBusinessProbe);
            }
            else if (ConventionalBusinessProbe != null)
            {
                probeGeometry = new ProbeGeometry(ConventionalBusinessProbe);
            }
            else
            {
                throw new InvalidOperationException("Invalid configured probe");
            }

            if (!_hasGeometry)
            {
                probeGeometry.RemoveGeometry();
            }

            return probeGeometry;
        }

        private bool IsConfiguredWedgeReadonly()
        {
            // A transducer with its own wedge fixes the wedge, so the wedge value cannot be chosen
            // separately.
            return _configuredTransducer.IsIntegratedWedge.Value;
        }

        private bool IsTransducerCompatible(ProbeKey probeKey)
        {
            // A key qualifies only with the right key type, a connector match and a configuration
            // match; a key can never pass both the transducer and the wedge test.
            return probeKey.ProbeKeyType == ProbeKeyType.Transducer && _isProbeCompatibleWithConnector(probeKey)
                && IsProbeConfigurationTypeCondition(probeKey);
        }

        private bool IsWedgeCompatible(ProbeKey probeKey)
        {
            return probeKey.ProbeKeyType == ProbeKeyType.Wedge && _isProbeCompatibleWithConnector(probeKey)
                && IsProbeConfigurationTypeCondition(probeKey);
        }

        private bool IsProbeConfigurationTypeCondition(ProbeKey probeKey)
        {
            // Null only during construction, before InitializeProbeConfigurationType assigns the
            // field; then no configuration filter applies.
            if (ProbeConfiguration == null)
            {
                return true;
            }

            switch (probeKey.ProbeConfigurationType)
            {
                case ProbeConfigurationType.PulseEchoSingleElement:
                case ProbeConfigurationType.TransmitSeparateSingleElement:
                    // Single-element wedges are not matched on their own type; they are listed
                    // whenever the current configuration reports compatibility with
                    // ContactSegmented wedges.
                    if (probeKey.ProbeKeyType == ProbeKeyType.Wedge)
                    {
                        return ProbeConfiguration?.Value.IsCompatibleWith(WedgeConfigurationType.ContactSegmented) == true;
                    }

                    return ProbeConfiguration?.Value == probeKey.ProbeConfigurationType;
                case ProbeConfigurationType.PitchCatch:
                case ProbeConfigurationType.DualLinear:
                    return ProbeConfiguration?.Value == probeKey.ProbeConfigurationType;
                // Under TransmitSeparateLinear, both linear and segmented transmit-separate keys
                // are listed; under any other configuration neither is.
                case ProbeConfigurationType.TransmitSeparateLinear:
                case ProbeConfigurationType.TransmitSeparateSegmented:
                    return ProbeConfiguration?.Value == ProbeConfigurationType.TransmitSeparateLinear;
                // Any other key configuration type is never listed.
                default:
                    return false;
            }
        }

        private IEnumerable<IProbeData> GetCompatibleTransducers()
        {
            // Lazy; it runs when the list constructor or AddRange enumerates it, in the
            // collection's key order.
            return _allProbes.Keys.Where(probeKey => IsTransducerCompatible(probeKey)).Select(probeKey => _allProbes[probeKey]);
        }

        private IEnumerable<IProbeData> GetCompatibleWedges()
        {
            return _allProbes.Keys.Where(probeKey => IsWedgeCompatible(probeKey)).Select(probeKey => _allProbes[probeKey]);
        }

        private void SetConfiguredTransducer(IProbeData transducer)
        {
            // Comparing interface-typed values is reference equality, so a distinct but equal
            // object still counts as a change.
            if (transducer == _configuredTransducer)
            {
                return;
            }

            _configuredTransducerProperty.DebugInformation.DebugName = "ConfiguredTransducer - Name=" + transducer.LongName;

            // Captured before the switch, because leaving an integrated-wedge transducer is what
            // triggers RemoveIntegratedWedge below.
            var currentTransducerIsIntegratedWedge = _configuredTransducer.IsIntegratedWedge.Value;

            UnregisterFromCurrentTransducer();
            _configuredTransducer = transducer;
            RegisterToEditableTransducer();
            var newTransducerIsIntegratedWedge = _configuredTransducer.IsIntegratedWedge.Value;

            // Wedge lock is updated before the wedge list refresh and any integrated-wedge
            // substitution.
            _configuredWedgeValue.IsReadOnly = IsConfiguredWedgeReadonly();

            // May switch the wedge to the first compatible one when the current wedge no longer
            // fits.
            UpdateCompatibleWedges();

            // A new integrated wedge replaces the selection with its adapter; leaving one falls
            // back to a default contact wedge; otherwise the wedge chosen by the refresh stays.
            if (newTransducerIsIntegratedWedge)
            {
                SetIntegratedWedge();
            }
            else if (currentTransducerIsIntegratedWedge)
            {
                RemoveIntegratedWedge();
            }

            // Raised last, so handlers see the final transducer and wedge pair.
            ProbeChanged?.Invoke();
        }

        private void SetIntegratedWedge()
        {
            IProbeData wedgeAdapterFromIntegratedWedge;
            // Adapter type follows the transducer key's family; a failed cast yields null and the
            // wedge stays as the refresh left it.
            if (_configuredTransducerValue.Value.ProbeKey.ProbeConfigurationType.IsConventional())
            {
                wedgeAdapterFromIntegratedWedge = (_configuredTransducerValue.Value as SingleElementProbeAdapter)?.CreateWedgeAdapterFromIntegratedWedge();
            }
            else
            {
                wedgeAdapterFromIntegratedWedge = (_configuredTransducerValue.Value as MultiElementProbeAdapter)?.CreateWedgeAdapterFromIntegratedWedge();
            }

            if (wedgeAdapterFromIntegratedWedge == null)
            {
                return;
            }

            // Added to the list before selection, so the configured wedge is a member of the
            // compatible list.
            _compatibleWedges.Add(wedgeAdapterFromIntegratedWedge);
            _configuredWedgeValue.SetValue(wedgeAdapterFromIntegratedWedge);
        }

        private void RemoveIntegratedWedge()
        {
            // Example: a conventional integrated wedge falls back to the Default/Contact
            // PulseEchoSingleElement key, any other to Default/Contact PitchCatch; if that key is
            // absent the wedge stays.
            var wedgeAdapterFromIntegratedWedge = _configuredWedgeValue.Value;
            if (wedgeAdapterFromIntegratedWedge != null)
            {
                var probeKey = GetContactWedgeKey(wedgeAdapterFromIntegratedWedge.ProbeKey.ProbeConfigurationType);
                if (_allProbes.TryGetValue(probeKey, out var defaultContactWedge))
                {
                    _configuredWedgeValue.SetValue(defaultContactWedge);
                }
            }
        }

        private void OnWedgeOrTransducerChanged(IProbeData probeData)
        {
            // The probeData argument is ignored; both events fire for any watched adapter change.
            WedgeChanged?.Invoke();
            ProbeChanged?.Invoke();
        }

        private ProbeKey GetDefaultProbeKey(ProbeKeyType probeKeyType, ProbeConfigurationType probeConfigurationType)
        {
            // Conventional probes get an editable unknown key bound to this connector; phased
            // array probes get one that does not depend on the connector.
            if (ConventionalBusinessProbe != null)
            {
                return ProbeKey.CreateUnknownEditable(_connectorIdentifier, probeKeyType, probeConfigurationType);
            }

            return ProbeKey.CreateUnknown(probeKeyType, probeConfigurationType);
        }

        private static ProbeKey GetWedgeKey(string serie, string model, ProbeConfigurationType probeConfigurationType, string serial = null)
        {
            // A null serial becomes an empty string; the two following fields are always empty.
            return new ProbeKey(ProbeKeyType.Wedge, serie, model, serial ?? "", "", "", probeConfigurationType);
        }

        private ProbeKey GetContactWedgeKey(ProbeConfigurationType probeConfigurationType)
        {
            return probeConfigurationType.IsConventional()
                ? GetWedgeKey("Default", "Contact", ProbeConfigurationType.PulseEchoSingleElement)
                : GetWedgeKey("Default", "Contact", ProbeConfigurationType.PitchCatch);
        }

        private void SetConfiguredWedge(IProbeData wedge)
        {
            // Reference comparison, as for the transducer.
            if (wedge == _configuredWedge)
            {
                return;
            }

            _configuredWedgeProperty.DebugInformation.DebugName = "ConfiguredWedge - Name=" + wedge.LongName;

            UnregisterFromCurrentWedge();
            _configuredWedge = wedge;
            // Handler moves from the old wedge to the new one when it is a watched default
            // adapter.
            RegisterToEditableWedge();

            // Raises WedgeChanged only; ProbeChanged is not raised for a plain wedge switch.
            WedgeChanged?.Invoke();
        }

        private void AddNewProbes(IEnumerable keys)
        {
            // Each item is cast to ProbeKey, so a non-ProbeKey item throws InvalidCastException.
            // Matches are appended, other keys are skipped and the current selection is not
            // touched.
            foreach (ProbeKey probeKey in keys)
            {
                if (IsTransducerCompatible(probeKey))
                {
                    _compatibleTransducers.Add(_allProbes[probeKey]);
                }
                else if (IsWedgeCompatible(probeKey))
                {
                    _compatibleWedges.Add(_allProbes[probeKey]);
                }
            }
        }

        private void RemoveProbes(IEnumerable keys)
        {
            foreach (ProbeKey key in keys)
            {
                // Keys are compared with ==; for each key at most the first match is removed from
                // each list.
                var transducer = _compatibleTransducers.FirstOrDefault(probe => probe.ProbeKey == key);
                if (transducer != null)
                {
                    _compatibleTransducers.Remove(transducer);
                }

                var wedge = _compatibleWedges.FirstOrDefault(probe => probe.ProbeKey == key);
                if (wedge != null)
                {
                    _compatibleWedges.Remove(wedge);
                }
            }
        }

        private void UpdateAllProbes()
        {
            // Transducers go first, since a transducer switch triggers its own wedge refresh
            // through SetConfiguredTransducer.
            UpdateCompatibleTransducers();
            UpdateCompatibleWedges();
        }

        private void UpdateCompatibleTransducers()
        {
            // Rebuilt from scratch. A selection still in the list is kept; otherwise the first
            // entry is chosen, and First throws InvalidOperationException when the list is empty.
            _compatibleTransducers.Clear();
            _compatibleTransducers.AddRange(GetCompatibleTransducers());

            if (!_compatibleTransducers.Contains(_configuredTransducer))
            {
                _configuredTransducerValue.SetValue(_compatibleTransducers.First());
            }
        }

        private void UpdateCompatibleWedges()
        {
            _compatibleWedges.Clear();
            _compatibleWedges.AddRange(GetCompatibleWedges());

            if (!_compatibleWedges.Contains(_configuredWedge))
            {
                _configuredWedgeValue.SetValue(_compatibleWedges.First());
            }
        }

        public void Dispose()
        {
            // Owned properties and lists are disposed, then the collection handler is removed,
            // then handlers on the current adapters.
            _compatibleTransducers?.Dispose();
            _configuredTransducerProperty?.Dispose();
            _probeConfigurationProperty?.Dispose();
            _compatibleWedges?.Dispose();
            _configuredWedgeProperty?.Dispose();
            _firstPulsingConnectorProperty?.Dispose();
            _firstReceivingConnectorProperty?.Dispose();
            _mechanicalSettings?.Dispose();
            _geometry?.Dispose();

            if (_allProbes != null)
            {
                _allProbes.CollectionChanged -= OnAllProbesCollectionChanged;
            }

            UnregisterFromCurrentTransducer();
            UnregisterFromCurrentWedge();
        }

        private void RegisterToEditableTransducer()
        {
            // Only default-model, default-series adapters under PulseEchoSingleElement are
            // watched. Unsubscribing before subscribing keeps the handler from being attached
            // twice.
            if (_configuredTransducer.IsDefaultModel() && _configuredTransducer.IsDefaultSerie() &&
                _probeConfigurationTypeValue == ProbeConfigurationType.PulseEchoSingleElement)
            {
                if (_configuredTransducer is ProbeAdapter probeAdapter)
                {
                    UnregisterFromUnknownAdapter(probeAdapter);
                    probeAdapter.Changed += OnWedgeOrTransducerChanged;
                }
            }
        }

        private void RegisterToEditableWedge()
        {
            if (_configuredWedge.IsDefaultModel() && _configuredWedge.IsDefaultSerie() && _probeConfigurationTypeValue == ProbeConfigurationType.PulseEchoSingleElement)
            {
                if (_configuredWedge is ProbeAdapter probeAdapter)
                {
                    UnregisterFromUnknownAdapter(probeAdapter);
                    probeAdapter.Changed += OnWedgeOrTransducerChanged;
                }
            }
        }

        private void UnregisterFromCurrentTransducer()
        {
            // The as cast yields null for non-adapters, which UnregisterFromUnknownAdapter
            // ignores.
            UnregisterFromUnknownAdapter(_configuredTransducer as ProbeAdapter);
        }

        private void UnregisterFromCurrentWedge()
        {
            UnregisterFromUnknownAdapter(_configuredWedge as ProbeAdapter);
        }

        private void UnregisterFromUnknownAdapter(ProbeAdapter probeAdapter)
        {
            if (probeAdapter != null)
            {
                probeAdapter.Changed -= OnWedgeOrTransducerChanged;
            }
        }

        public void ForceNotifyPropertyChanged()
        {
            // Raises change notifications even when the values did not change.
            _configuredTransducerValue.NotifyValuePropertyChanged();
            _configuredWedgeValue.NotifyValuePropertyChanged();
        }

        public void UpdateGeometry()
        {
            if (!_hasGeometry)
            {
                return;
            }

            if (_phasedArrayBusinessProbe != null)
            { 
                // Passes false for the isWedge flag that UpdateBusinessProbe forwards.
                _geometry.UpdateGeometry(_phasedArrayBusinessProbe, false);
            }
            else if (ConventionalBusinessProbe != null)
            {
                _geometry.UpdateGeometry(ConventionalBusinessProbe);
            }
            else
            {
                throw new NotSupportedException("Invalid probe.");
            }
        }

        public void RemoveGeometry()
        {
            _geometry.RemoveGeometry();
        }

        /// <summary>
        /// Phased array is tested first; an object implementing neither interface throws
        /// ArgumentException.
        /// </summary>
        public void UpdateBusinessProbe(object businessProbe, bool isWedge)
        {
            var businessCoreBusinessPaProbe = businessProbe as IPhasedArrayProbe;
            var businessCoreBusinessUtProbe = businessProbe as IConventionalProbe;

            if (businessCoreBusinessPaProbe != null)
            {
                UpdateBusinessProbe(businessCoreBusinessPaProbe, isWedge);
            }
            else if (businessCoreBusinessUtProbe != null)
            {
                UpdateBusinessProbe(businessCoreBusinessUtProbe);
            }
            else
            {
                throw new ArgumentException("Invalid business probe");
            }
        }

        private void UpdateBusinessProbe(IPhasedArrayProbe phasedArrayProbe, bool isWedge)
        {
            phasedArrayProbe.ThrowIfNull();
            _phasedArrayBusinessProbe = phasedArrayProbe;
            // Forwards the isWedge flag to the geometry update.
            _geometry.UpdateGeometry(_phasedArrayBusinessProbe, isWedge);
        }

        private void UpdateBusinessProbe(IConventionalProbe conventionalProbe)
        {
            conventionalProbe.ThrowIfNull();
            ConventionalBusinessProbe = conventionalProbe;
            // Conventional geometry is refreshed only while geometry is enabled.
            if (_hasGeometry)
            {
                _geometry.UpdateGeometry(ConventionalBusinessProbe);
            }
        }

        public void SetHasGeometry(bool hasGeometry)
        {
            // Repeating the current setting does nothing; enabling rebuilds the geometry from the
            // current business probe, disabling strips it.
            if (_hasGeometry == hasGeometry)
            {
                return;
            }

            _hasGeometry = hasGeometry;
            if (_hasGeometry)
            {
                UpdateGeometry();
            }
            else
            {
                RemoveGeometry();
            }
        }

        private void OnAllProbesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Move and any other action fall through, so both lists keep their contents.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        AddNewProbes(e.NewItems);
                        break;
                    }
                case NotifyCollectionChangedAction.Remove:
                    {
                        RemoveProbes(e.OldItems);
                        break;
                    }
                case NotifyCollectionChangedAction.Replace:
                    {
                        // Replace removes the old keys before adding the new ones, so a key
                        // replaced by itself stays listed once.
                        RemoveProbes(e.OldItems);
                        AddNewProbes(e.NewItems);
                        break;
                    }
                case NotifyCollectionChangedAction.Reset:
                    {
                        // Reset refilters both lists fully and may reselect the first compatible
                        // transducer or wedge.
                        UpdateAllProbes();
                        break;
                    }
            }
        }
    }
}
