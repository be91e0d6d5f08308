/*
 * Exposes a full-matrix-capture TFM inspection group as observable model properties: pulser
 * frequency, pulse width, inspection technique, wave type sets, envelope, Tx sparsity, filter,
 * scatterer angle and sampling density. The constructor wraps each business value in a property
 * from the shared builder pools. Some of these go into a composite that Dispose clears, and the
 * rest are disposed one by one. Wave type sets are held locally and translated both ways between
 * the business transmission/reception wave type lists and the combined WaveTypeSets choice. After
 * construction, capture-settings changes rebind the settings-backed properties, and pulser
 * frequency availability toggles whether that property is read-only.
 */
namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    using System;
    using System.Collections.Generic;
    using BaseUtil.Net.Disposable;
    using BaseUtil.Net.Value;
    using Minoza.BusinessCore;
    using Minoza.BusinessCore.FullMatrixCapture;
    using Minoza.Model.Inspection;
    using Minoza.Model.Probe;
    using Minoza.Model.Tool.Converter;
    using Minoza.Model.Diagnostic;
    using BaseUtil.Net.Collections;
    using BaseUtil.Net.Lock;
    using BaseUtil.Net.Unit;
    using BaseUtil.Net.Value.Presentation;
    using BaseUtil.Net.Utilities;
    using Minoza.Model.Playback;
    using BaseUtil.Net.Value.Builder;
    using InspectionTechnique = Minoza.Model.Inspection.InspectionTechnique;

    /// <summary>
    /// Model-side wrapper around one ITotalFocusingMethodContextGroup. It holds no settings of its
    /// own except the current wave type set; every other value is read from or written to the
    /// business group.
    /// </summary>
    internal sealed class TfmFormation : IInternalTfmFormation
    {
        #region Internal Fields

        /// <summary>
        /// Read once when the type is initialized and shared by every instance. GetWaveTypeSets
        /// hands out these same arrays to seed the selectable wave set list for pulse-echo.
        /// </summary>
        internal static readonly WaveTypeSets[] PulseEchoWaveSets = DataLayerSingleton.GetSupportedPulseEchoWaveTypes();
        /// <summary>
        /// Tandem counterpart of PulseEchoWaveSets, returned by GetWaveTypeSets when the business
        /// group uses the Tandem technique.
        /// </summary>
        internal static readonly WaveTypeSets[] TandemWaveSets = DataLayerSingleton.GetSupportedTandemWaveTypes();

        #endregion Internal Fields

        #region Private Fields

        /// <summary>
        /// Source of every value exposed here. It is assigned first in the constructor because most
        /// of the Create and Initialize helpers read it.
        /// </summary>
        private readonly ITotalFocusingMethodContextGroup _businessGroup;
        /// <summary>
        /// Owns the properties created by the Create helpers; Dispose clears it after disposing the
        /// fields that are held outside it.
        /// </summary>
        private readonly DisposableComposite _disposables;

        // Pulser Frequency
        private readonly NumericProperty<double> _pulserFrequency;

        /// <summary>
        /// Tracks whether the pulser frequency can be edited for the converted group technology and
        /// the probe; its value drives _pulserFrequency.IsReadOnly.
        /// </summary>
        private readonly Minoza.Model.UltrasoundTechnology.PulserFrequencyAvailability _pulserFrequencyAvailability;

        // Pulse Width
        private readonly NumericProperty<double> _pulseWidth;

        // Envelope 
        private readonly ValueProperty<bool> _envelopeEnabled;

        // TxMatrix Sparsity
        private readonly ChoiceProperty<TxMatrixSparsityType> _txMatrixSparsity;

        // Wave types
        private readonly LocalObservableList<WaveTypeSets> _waveTypeSetsList;
        /// <summary>
        /// Choice over _waveTypeSetsList whose getter and setter read and write _waveTypeSets
        /// directly; WaveSets is built on top of it.
        /// </summary>
        private readonly ChoiceValue<WaveTypeSets> _waveTypeSetsValue;

        // Less elegant but more performant than converting back each time the value is requested
        private WaveTypeSets _waveTypeSets;

        /// <summary>
        /// Bound to the Filter of the current capture settings and rebound whenever those settings
        /// change.
        /// </summary>
        private readonly ChoiceProperty<Filter.FilterInfo> _filterProperty;

        #endregion Private Fields

        #region Public Properties

        /// <summary>
        /// Columns of the business context collection, built with the playback command manager.
        /// </summary>
        public IColumnCollection Columns { get; }

        /// <summary>
        /// View of the <see cref="ITotalFocusingMethodComputationZone"/>.
        /// </summary>
        public IComputationZone ComputationZone { get; }

        /// <summary>
        /// View of the <see cref="ITotalFocusingMethodZoneOfInfluence"/>.
        /// </summary>
        public IZoneOfInfluence ZoneOfInfluence { get; }

        /// <summary>
        /// The enabled find is not enough and must stay synchronized with available pulsers on probe and hardware
        /// Which are not necessarily the same.
        /// </summary>
        public IObservableList<uint> Pulsers => _businessGroup.Pulsers;

        /// <summary>
        /// The enabled find is not enough and must stay synchronized with available receivers on probe and hardware
        /// Which are not necessarily the same.
        /// </summary>
        public IObservableList<uint> Receivers => _businessGroup.Receivers;

        /// <summary>
        /// Model-side view of the business technique, limited to PulseEcho and Tandem and
        /// translated through the TFM technique converter.
        /// </summary>
        public IChoiceProperty<InspectionTechnique> InspectionTechnique { get; }

        /// <summary>
        /// Frequency of the pulser.
        /// </summary>
        public INumericProperty<double> PulserFrequency => _pulserFrequency;

        /// <summary>
        /// Width of the pulse.
        /// </summary>
        public INumericProperty<double> PulseWidth => _pulseWidth;

        /// <summary>
        /// Not stored here: reads and writes go straight to the business PulseWidthType through
        /// GetAutomaticPulser and SetAutomaticPulser.
        /// </summary>
        public IValueProperty<bool> AutomaticPulseWidth { get; }

        /// <summary>
        /// Passed straight through from the business group; nothing here writes it.
        /// </summary>
        public IObservableValue<bool> IsScattererDirectional => _businessGroup.IsScattererDirectional;

        /// <summary>
        /// Editable with a predefined step of 1 and one decimal digit, bound to the business
        /// scatterer angle.
        /// </summary>
        public INumericProperty<double> ScattererAngle { get; }

        /// <summary>
        /// Read-only view of the business value, shown with one decimal and a 0.1 step.
        /// </summary>
        public INumericProperty<double> NumberOfPointsPerLongitudinalWavelength { get; }

        public INumericProperty<double> NumberOfPointsPerTransverseWavelength { get; }

        /// <summary>
        /// Choice property over _waveTypeSetsValue. Its available items change when the inspection
        /// technique changes.
        /// </summary>
        public IChoiceProperty<WaveTypeSets> WaveSets { get; }

        /// <summary>
        /// Read-only view of the business amplitude fidelity.
        /// </summary>
        public INumericProperty<double> AmplitudeFidelity { get; }

        /// <summary>
        /// Amplitude and phase information are available.
        /// </summary>
        public IValueProperty<bool> EnvelopeEnabled => _envelopeEnabled;

        /// <summary>
        /// Mode of selection of Tx elements.
        /// </summary>
        public IChoiceProperty<TxMatrixSparsityType> TxMatrixSparsity => _txMatrixSparsity;

        /// <summary>
        /// The property behind this is created from the capture settings' Filter and replaced in
        /// place on settings change.
        /// </summary>
        public IChoiceProperty<Filter.FilterInfo> Filter => _filterProperty;

        /// <summary>
        /// Pass-through to the business flag; getting and setting have no local side effects.
        /// </summary>
        public bool TcgAimEnabled { get => _businessGroup.TcgAimEnabled; set => _businessGroup.TcgAimEnabled = value; }

        /// <summary>
        /// The raw business zone, which ComputationZone wraps; CreateComputationZone reads it, so
        /// _businessGroup must already be set.
        /// </summary>
        public ITotalFocusingMethodComputationZone SourceComputationZone => _businessGroup.ComputationZone;

        #endregion Public Properties

        #region Ctor

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="businessGroup">The inspection group.</param>
        /// <param name="probe">The associated probe.</param>
        /// <param name="playbackCommandManager">The playback command manager</param>
        public TfmFormation(ITotalFocusingMethodContextGroup businessGroup, IInternalProbe probe, IPlaybackCommandManager playbackCommandManager)
        {
            // Must come first: the Create helpers below read _businessGroup, directly or through
            // SourceComputationZone.
            _businessGroup = businessGroup;
            // Created before any Create helper runs, because each of them adds its result to this
            // composite.
            _disposables = new DisposableComposite();
            Columns = CreateColumnCollection(playbackCommandManager);
            ComputationZone = CreateComputationZone();
            ZoneOfInfluence = new ZoneOfInfluence(businessGroup.ZoneOfInfluence);
            ScattererAngle = CreateScattererAngle();
            InspectionTechnique = CreateInspectionTechnique();
            // The group technology is converted to the model enum before being paired with the
            // probe to decide whether the frequency can be edited.
            _pulserFrequencyAvailability = new UltrasoundTechnology.PulserFrequencyAvailability(
                _businessGroup.GroupTechnology.Convert(), probe);
            // Built read-only with a predefined step of 1, frequency units and two decimals.
            // UpdatePulserFrequencyAvailability corrects the read-only flag right after.
            _pulserFrequency =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetReadonly(true)
                    .SetSourceValue(_businessGroup.FullMatrixCaptureSettings.Value.PulserFrequency)
                    .SetIncrementPreDefined(new[] { 1.0 })
                    .SetUnit(UnitType.Frequency)
                    .SetDecimalDigits(2)
                    .BuildResult($"{nameof(PulserFrequency)}_Property");
            _pulserFrequency.UpdateDebugInformation(GetType().FullName, nameof(TfmFormation));

            // Selects the single predefined increment of 1.0 as the active step.
            _pulserFrequency.IncrementsChoice.Value = 1;
            // Applies the current availability once, since the handler subscribed next fires only
            // on later changes.
            UpdatePulserFrequencyAvailability();
            _pulserFrequencyAvailability.IsPulserFrequencyAvailable.ValueChanged += IsPulserFrequencyAvailableOnValueChanged;
            // The out argument aliases the readonly field, so the field is assigned inside the
            // helper.
            CreatePulseWidth(out _pulseWidth);
            AutomaticPulseWidth = CreateAutomaticPulseWidth();
            // Both out arguments alias the fields, which lets InitializeTypeWaveSets read
            // _waveTypeSetsList as soon as it is assigned. This call must precede CreateWaveSets,
            // which wraps _waveTypeSetsValue.
            InitializeTypeWaveSets(out _waveTypeSetsValue, out _waveTypeSetsList);
            WaveSets = CreateWaveSets();
            NumberOfPointsPerLongitudinalWavelength = CreateNumberOfPointsPerLongitudinalWavelength();
            NumberOfPointsPerTransverseWavelength = CreateNumberOfPointsPerTransverseWavelength();
            AmplitudeFidelity = CreateAmplitudeFidelity();
            InitializeEnvelopeEnabled(out _envelopeEnabled);
            InitializeTxMatrixSparsity(out _txMatrixSparsity);
            var filterValue = _businessGroup.FullMatrixCaptureSettings.Value.Filter;
            // Unlike the other settings-backed properties, the filter is built inline and gets no
            // debug information.
            _filterProperty = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<Filter.FilterInfo>(DiagnosticSingleton.HandlePropertyLogging)
                .SetSourceValue(filterValue)
                .BuildResult($"{nameof(Filter)}_Property");
            // Last step: the settings handler touches _pulserFrequency, _pulseWidth,
            // _envelopeEnabled, _txMatrixSparsity and _filterProperty, so all of them must exist
            // before it can fire.
            RegisterBusinessEvents();
        }

        /// <summary>
        /// Binds the envelope flag to TFMEnvelopeEnabled of the capture settings as they are at
        /// construction; later settings objects are rebound in
        /// OnFullMatrixCaptureSettingsValueChanged.
        /// </summary>
        private void InitializeEnvelopeEnabled(out ValueProperty<bool> envelopeEnabled)
        {
            envelopeEnabled =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetSourceValue(_businessGroup.FullMatrixCaptureSettings.Value.TFMEnvelopeEnabled)
                    .BuildResult($"{nameof(EnvelopeEnabled)}_Property");
            envelopeEnabled.UpdateDebugInformation(GetType().FullName, nameof(InitializeEnvelopeEnabled));
        }

        /// <summary>
        /// Binds Tx sparsity to the current capture settings. This builder is requested without the
        /// diagnostic logging handler the other properties pass.
        /// </summary>
        private void InitializeTxMatrixSparsity(out ChoiceProperty<TxMatrixSparsityType> txMatrixSparsity)
        {
            txMatrixSparsity =
                PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<TxMatrixSparsityType>()
                    .SetSourceValue(_businessGroup.FullMatrixCaptureSettings.Value.TxMatrixSparsity)
                    .BuildResult($"{nameof(TxMatrixSparsity)}_Property");
            txMatrixSparsity.UpdateDebugInformation(GetType().FullName, nameof(InitializeTxMatrixSparsity));
        }

        /// <summary>
        /// Read-only wrapper whose lifetime is tied to _disposables.
        /// </summary>
        private INumericProperty<double> CreateAmplitudeFidelity()
        {
            var amplitudeFidelity =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetReadonly(true)
                    .SetSourceValue(_businessGroup.AmplitudeFidelity)
                    .BuildResult($"{nameof(AmplitudeFidelity)}_Property");
            amplitudeFidelity.UpdateDebugInformation(GetType().FullName, nameof(CreateAmplitudeFidelity));
            _disposables.Add(amplitudeFidelity);
            return amplitudeFidelity;
        }

        /// <summary>
        /// Needs _waveTypeSetsValue, so it runs only after InitializeTypeWaveSets.
        /// </summary>
        private IChoiceProperty<WaveTypeSets> CreateWaveSets()
        {
            var waveSets = PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<WaveTypeSets>().SetSourceValue(_waveTypeSetsValue).BuildResult();
            _disposables.Add(waveSets);
            return waveSets;
        }

        private INumericProperty<double> CreateScattererAngle()
        {
            var scattererAngle =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetReadonly(false)
                    .SetSourceValue(_businessGroup.ScattererAngle)
                    .SetIncrementPreDefined(new[] { 1d })
                    .SetDecimalDigits(1)
                    .BuildResult($"{nameof(ScattererAngle)}_Property");
            scattererAngle.UpdateDebugInformation(GetType().FullName, nameof(CreateScattererAngle));
            _disposables.Add(scattererAngle);
            return scattererAngle;
        }

        /// <summary>
        /// Uses a local value property with a delegated accessor instead of a source value, so the
        /// bool is computed from the business PulseWidthType on each read.
        /// </summary>
        private IValueProperty<bool> CreateAutomaticPulseWidth()
        {
            var automaticPulseWidth = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
                .SetValue(new DelegatedValueAccessor<bool>(GetAutomaticPulser, SetAutomaticPulser))
                .BuildResult($"{nameof(AutomaticPulseWidth)}_Property");
            _disposables.Add(automaticPulseWidth);
            return automaticPulseWidth;
        }

        /// <summary>
        /// Built read-only and bound to the construction-time capture settings; the active step is
        /// then set to 2.5.
        /// </summary>
        private void CreatePulseWidth(out NumericProperty<double> pulseWidth)
        {
            pulseWidth =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetReadonly(true)
                    .SetSourceValue(_businessGroup.FullMatrixCaptureSettings.Value.PulseWidth)
                    .BuildResult($"{nameof(PulseWidth)}_Property");
            pulseWidth.UpdateDebugInformation(GetType().FullName, nameof(CreatePulseWidth));
            pulseWidth.IncrementsChoice.Value = 2.5;
        }

        /// <summary>
        /// The business-side choice offers exactly PulseEcho and Tandem, matching the two cases
        /// GetWaveTypeSets accepts. It gets its own NotificationLock, and its value is the business
        /// technique at construction.
        /// </summary>
        private IChoiceProperty<InspectionTechnique> CreateInspectionTechnique()
        {
            var availableInspectionTechniques =
                new List<Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique>
            {
                Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique.PulseEcho,
                Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique.Tandem
            };
            var inspectionTechnique =
                new ChoiceValueBuilder<Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique>
                {
                    NotificationLock = new NotificationLock()
                }
                    .SetValue(_businessGroup.InspectionTechnique)
                    .SetAvailableItemsLocal(availableInspectionTechniques)
                    .BuildResult();
            // Converts between the business enum and the model enum using the TFM technique
            // converter, so the UI sees model values while the source stays in business terms.
            var inspectionTechniqueProperty =
                PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance
                    <Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique, InspectionTechnique>(DiagnosticSingleton.HandlePropertyLogging)
                    .SetSourceValue(inspectionTechnique)
                    .SetConverter(ModelEnumsConverter.TfmInspectionTechniqueConverter)
                    .BuildResult($"{nameof(InspectionTechnique)}_Property");
            inspectionTechniqueProperty.UpdateDebugInformation(GetType().FullName, nameof(CreateInspectionTechnique));
            _disposables.Add(inspectionTechniqueProperty);
            return inspectionTechniqueProperty;
        }

        private ComputationZone CreateComputationZone()
        {
            var computationZone = new ComputationZone(SourceComputationZone);
            _disposables.Add(computationZone);
            return computationZone;
        }

        /// <summary>
        /// Columns wrap the business context collection and are disposed with the composite.
        /// </summary>
        private ColumnCollection CreateColumnCollection(IPlaybackCommandManager playbackCommandManager)
        {
            var columns = new ColumnCollection(_businessGroup.ContextCollection, playbackCommandManager);
            _disposables.Add(columns);
            return columns;
        }

        /// <summary>
        /// Public, but it registers a new disposable each time it is called; the constructor calls
        /// it once to fill NumberOfPointsPerLongitudinalWavelength.
        /// </summary>
        public INumericProperty<double> CreateNumberOfPointsPerLongitudinalWavelength()
        {
            var numberOfPointsPerLongitudinalWavelength =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                    .SetSourceValue(_businessGroup.NumberOfPointsPerLongitudinalWavelength)
                    .SetUnit(UnitType.Scalar)
                    .SetIncrementPreDefined(new[] { 0.1 })
                    .SetReadonly(true)
                    .SetDecimalDigits(1)
                    .BuildResult();
            _disposables.Add(numberOfPointsPerLongitudinalWavelength);
            return numberOfPointsPerLongitudinalWavelength;
        }

        /// <summary>
        /// Same pattern as the longitudinal variant, bound to the business transverse value.
        /// </summary>
        public INumericProperty<double> CreateNumberOfPointsPerTransverseWavelength()
        {
            var numberOfPointsPerTransverseWavelength =
                PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
                    .SetSourceValue(_businessGroup.NumberOfPointsPerTransverseWavelength)
                    .SetUnit(UnitType.Scalar)
                    .SetIncrementPreDefined(new[] { 0.1 })
                    .SetReadonly(true)
                    .SetDecimalDigits(1)
                    .BuildResult();
            _disposables.Add(numberOfPointsPerTransverseWavelength);
            return numberOfPointsPerTransverseWavelength;
        }
        /// <summary>
        /// Derives the current wave set from the business lists, then builds the choice list for
        /// the current technique and rejects a wave set not in it. For example, a pulse-echo group
        /// whose lists map to a combination absent from PulseEchoWaveSets throws
        /// InvalidOperationException here.
        /// </summary>
        private void InitializeTypeWaveSets(out ChoiceValue<WaveTypeSets> choiceValue,
            out LocalObservableList<WaveTypeSets> waveTypeSetsList)
        {
            var inspectionTechnique = _businessGroup.InspectionTechnique;
            _waveTypeSets = GetWaveTypeSetsFromBusiness(_businessGroup.WaveTypesInTransmission,
                _businessGroup.WaveTypesInReception);
            var waveSetsCollection = GetWaveTypeSets(inspectionTechnique);
            // The out parameter aliases _waveTypeSetsList, so the Contains check below sees this
            // new list.
            waveTypeSetsList = new LocalObservableList<WaveTypeSets>(waveSetsCollection);
            if (!_waveTypeSetsList.Contains(_waveTypeSets))
            {
                throw new InvalidOperationException($"Unsupported wave type ({_waveTypeSets}) for this inspection type ({inspectionTechnique}).");
            }
            // The available items are the external list, so swapping its contents later changes
            // the choices without rebuilding this value.
            choiceValue = ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<WaveTypeSets>()
                .SetAvailableItemsExternal(_waveTypeSetsList)
                .SetValue(() => _waveTypeSets, value => _waveTypeSets = value)
                .BuildResult();
        }

        /// <summary>
        /// Throws NotSupportedException for any technique other than PulseEcho or Tandem.
        /// </summary>
        private static WaveTypeSets[] GetWaveTypeSets(Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique inspectionTechnique)
        {
            switch (inspectionTechnique)
            {
                case Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique.PulseEcho: return PulseEchoWaveSets;
                case Minoza.BusinessCore.FullMatrixCapture.InspectionTechnique.Tandem: return TandemWaveSets;
                default: throw new NotSupportedException($"Unsupported full matrix capture inspection technique: {inspectionTechnique}.");
            }
        }

        #endregion Ctor

        #region Public Methods

        #region IDisposable

        /// <summary>
        /// Unsubscribes from business events first so that no settings change reaches properties
        /// that are being disposed. The handler is removed from the availability value before the
        /// availability object is disposed.
        /// </summary>
        public void Dispose()
        {
            UnregisterBusinessEvents();
            _pulserFrequency.Dispose();
            _pulserFrequencyAvailability.IsPulserFrequencyAvailable.ValueChanged -= IsPulserFrequencyAvailableOnValueChanged;
            _pulserFrequencyAvailability.Dispose();
            _pulseWidth.Dispose();
            _envelopeEnabled.Dispose();
            _txMatrixSparsity.Dispose();
            _waveTypeSetsValue.Dispose();
            _waveTypeSetsList.Dispose();
            _disposables.Clear();
        }

        #endregion IDisposable

        /// <summary>
        /// Order matters: the business technique is set first, the wave set list is rebuilt from
        /// the technique the business group then reports, and _waveTypeSets is re-derived from the
        /// business wave type lists as they stand after the change. Only then is the choice
        /// notified, so listeners see the new list and value together.
        /// </summary>
        public void UpdateInspectionTechnique(InspectionTechnique inspectionTechnique)
        {
            InspectionTechnique.Value = inspectionTechnique;
            _businessGroup.SetInspectionTechnique(
                ModelEnumsConverter.TfmInspectionTechniqueConverter.Convert(InspectionTechnique.Value));
            // Reads the technique back from the business group rather than using the argument, so
            // the list matches whatever the group actually holds.
            var waveSetsCollection = GetWaveTypeSets(_businessGroup.InspectionTechnique);
            _waveTypeSetsList.Swap(waveSetsCollection);
            _waveTypeSets = GetWaveTypeSetsFromBusiness(_businessGroup.WaveTypesInTransmission,
                _businessGroup.WaveTypesInReception);
            _waveTypeSetsValue.NotifyValuePropertyChanged();
        }

        #endregion Public Methods

        #region Private Methods

        private void RegisterBusinessEvents()
        {
            _businessGroup.FullMatrixCaptureSettings.ValueChanged += OnFullMatrixCaptureSettingsValueChanged;
        }

        private void UnregisterBusinessEvents()
        {
            _businessGroup.FullMatrixCaptureSettings.ValueChanged -= OnFullMatrixCaptureSettingsValueChanged;
        }

        /// <summary>
        /// Inverse of GetWaveTypeSetFromBusiness for the seven supported sets. For example,
        /// TransverseVerticalLongitudinal gives [Transverse, Longitudinal]. Any other set throws
        /// NotSupportedException.
        /// </summary>
        private static WaveType[] GetWaveTypesFromSet(WaveTypeSet waveTypeSet)
        {
            switch (waveTypeSet)
            {
                case WaveTypeSet.Longitudinal: return new[] { WaveType.Longitudinal };
                case WaveTypeSet.TransverseVertical: return new[] { WaveType.Transverse };
                case WaveTypeSet.LongitudinalLongitudinal: return new[] { WaveType.Longitudinal, WaveType.Longitudinal };
                case WaveTypeSet.LongitudinalTransverseVertical: return new[] { WaveType.Longitudinal, WaveType.Transverse };
                case WaveTypeSet.TransverseVerticalLongitudinal: return new[] { WaveType.Transverse, WaveType.Longitudinal };
                case WaveTypeSet.TransverseVerticalTransverseVertical: return new[] { WaveType.Transverse, WaveType.Transverse };
                case WaveTypeSet.LongitudinalLongitudinalLongitudinal: return new[] { WaveType.Longitudinal, WaveType.Longitudinal, WaveType.Longitudinal };
                default: throw new NotSupportedException();
            }
        }

        /// <summary>
        /// An empty reception list reuses the transmission set. For example, transmission
        /// [Longitudinal, Transverse] with no reception gives the pair
        /// (LongitudinalTransverseVertical, LongitudinalTransverseVertical) before ConvertBack
        /// combines it. A non-empty reception list is mapped on its own.
        /// </summary>
        private static WaveTypeSets GetWaveTypeSetsFromBusiness(IReadOnlyList<WaveType> waveTypesInTransmission, IReadOnlyList<WaveType> waveTypesInReception)
        {
            var transmissionSet = GetWaveTypeSetFromBusiness(waveTypesInTransmission);
            var receptionSet = waveTypesInReception.Count > 0 ? GetWaveTypeSetFromBusiness(waveTypesInReception) : transmissionSet;
            return ModelEnumsConverter.WaveTypeSetsConverter.ConvertBack(Tuple.Create(transmissionSet, receptionSet));
        }

        /// <summary>
        /// Accepts lists of one, two or three wave types. Any other count, including zero, throws.
        /// For three entries, only three longitudinal waves are supported.
        /// </summary>
        private static WaveTypeSet GetWaveTypeSetFromBusiness(IReadOnlyList<WaveType> waveTypes)
        {
            if (waveTypes.Count == 1)
            {
                var waveType = waveTypes[0];
                switch (waveType)
                {
                    case WaveType.Longitudinal: return WaveTypeSet.Longitudinal;
                    case WaveType.Transverse: return WaveTypeSet.TransverseVertical;
                    default: throw new NotSupportedException($"Unsupported wave type {waveType}.");
                }
            }
            else if (waveTypes.Count == 2)
            {
                var firstWaveType = waveTypes[0];
                var secondWaveType = waveTypes[1];
                if (firstWaveType == WaveType.Longitudinal && secondWaveType == WaveType.Longitudinal)
                {
                    return WaveTypeSet.LongitudinalLongitudinal;
                }
                else if (firstWaveType == WaveType.Longitudinal && secondWaveType == WaveType.Transverse)
                {
                    return WaveTypeSet.LongitudinalTransverseVertical;
                }
                else if (firstWaveType == WaveType.Transverse && secondWaveType == WaveType.Longitudinal)
                {
                    return WaveTypeSet.TransverseVerticalLongitudinal;
                }
                else if (firstWaveType == WaveType.Transverse && secondWaveType == WaveType.Transverse)
                {
                    return WaveTypeSet.TransverseVerticalTransverseVertical;
                }
                else
                {
                    throw new NotSupportedException($"Unsupported wave types {firstWaveType}, {secondWaveType}.");
                }
            }
            else if (waveTypes.Count == 3)
            {
                var firstWaveType = waveTypes[0];
                var secondWaveType = waveTypes[1];
                var thirdWaveType = waveTypes[2];
                if (firstWaveType == WaveType.Longitudinal && secondWaveType == WaveType.Longitudinal && thirdWaveType == WaveType.Longitudinal)
                {
                    return WaveTypeSet.LongitudinalLongitudinalLongitudinal;
                }
                else
                {
                    throw new NotSupportedException(
                        $"Unsupported wave types {firstWaveType}, {secondWaveType}, {thirdWaveType}.");
                }
            }
            else
            {
                throw new NotSupportedException("Unsupported wave type list count.");
            }
        }

        private void IsPulserFrequencyAvailableOnValueChanged(object sender, EventArgs eventArgs)
        {
            UpdatePulserFrequencyAvailability();
        }

        /// <summary>
        /// Frequency is editable only while the availability value is true; the two are kept
        /// inverse.
        /// </summary>
        private void UpdatePulserFrequencyAvailability()
        {
            _pulserFrequency.IsReadOnly = !_pulserFrequencyAvailability.IsPulserFrequencyAvailable.Value;
        }

        private bool GetAutomaticPulser()
        {
            // Any PulseWidthType other than Automatic reads as false.
            return _businessGroup.PulseWidthType.Value == PulseWidthType.Automatic;
        }

        private void SetAutomaticPulser(bool value)
        {
            _businessGroup.PulseWidthType.Value = value ? PulseWidthType.Automatic : PulseWidthType.Manual;
        }

        /// <summary>
        /// Stores the choice, splits it with the converter into transmission (Item1) and reception
        /// (Item2) sets, expands each into wave type arrays, and pushes both to the business group.
        /// For example, a choice converting to (LongitudinalLongitudinal, Longitudinal) sends
        /// [Longitudinal, Longitudinal] and [Longitudinal]. Unlike UpdateInspectionTechnique, it
        /// raises no change notification on _waveTypeSetsValue.
        /// </summary>
        public void UpdateWaveTypeSets(WaveTypeSets waveSets)
        {
            _waveTypeSets = waveSets;
            var transmissionWaveTypes = GetWaveTypesFromSet(ModelEnumsConverter.WaveTypeSetsConverter.Convert(_waveTypeSets).Item1);
            var receptionWaveTypes = GetWaveTypesFromSet(ModelEnumsConverter.WaveTypeSetsConverter.Convert(_waveTypeSets).Item2);
            _businessGroup.SetWaveTypes(transmissionWaveTypes, receptionWaveTypes);
        }

        /// <summary>
        /// Runs whenever the business group publishes a new capture settings object. It rebinds
        /// each settings-backed property to the matching value inside it, so the properties track
        /// the new object rather than the one they were built with.
        /// </summary>
        private void OnFullMatrixCaptureSettingsValueChanged(object sender, EventArgs e)
        {
            // Swap receives the property's current UnitConverter along with the new source.
            _pulserFrequency.Swap(_businessGroup.FullMatrixCaptureSettings.Value.PulserFrequency, _pulserFrequency.UnitConverter);
            _pulseWidth.Swap(_businessGroup.FullMatrixCaptureSettings.Value.PulseWidth, _pulseWidth.UnitConverter);
            _envelopeEnabled.ObservableValue = _businessGroup.FullMatrixCaptureSettings.Value.TFMEnvelopeEnabled;
            _txMatrixSparsity.ChoiceValue = _businessGroup.FullMatrixCaptureSettings.Value.TxMatrixSparsity;
            _filterProperty.ChoiceValue = _businessGroup.FullMatrixCaptureSettings.Value.Filter;
        }
        #endregion Private Methods
    }
}
