/*
 * Builds the data-pipeline configuration from ten keyed selectors of configurators and pushes it
 * to the business core's pipeline, then keeps the pipeline's events and the registered clearable
 * data in step with it. Callers fill the selectors, then call ApplyConfiguration.
 * ApplyConfiguration groups every configurator's business configuration into one DataConfiguration
 * per pipeline frequency, wires its handlers, stamps its group data id and marks it applied. Each
 * selector is then locked read-only. ClearReadOnlyFlags unlocks everything for editing, and
 * ClearConfiguration also empties the selectors and installs an empty collection. The pipeline's
 * DataCleared and TrackedContextChanged events are subscribed in the constructor and released in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Id;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Mechanical;
using Minoza.BusinessCore.Pipeline;
using Minoza.BusinessCore.Pipeline.DataConfiguration;
using Minoza.Model.Data;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Reading;

namespace Minoza.Model.Layout.Configuration
{
    /// <summary>
    /// Data configurator for business pipeline.
    /// </summary>
    internal sealed class BusinessPipelineConfigurator : IBusinessPipelineConfigurator
    {
        /// <summary>
        /// Source of the data pipeline, the encoding and the data area that AddEncoderConfiguration
        /// and AddAllEncodersReadings copy into each frequency's encoder configuration.
        /// </summary>
        private readonly IBusinessCore _businessCore;
        /// <summary>
        /// Cached at construction so that Dispose detaches from the same pipeline instance the
        /// constructor subscribed to; the other methods reach the pipeline through
        /// _businessCore.DataPipeline instead.
        /// </summary>
        private readonly IDataPipeline _dataPipeline;
        /// <summary>
        /// Each selector maps a PipelineConfigurationKey to one configurator of its kind, is built
        /// with a factory from the constructor, and is set read-only by ApplyConfiguration and
        /// writable again by ClearReadOnlyFlags.
        /// </summary>
        private readonly ConfiguratorSelector<AScanFormationConfigurator> _aScanFormations;
        private readonly ConfiguratorSelector<MultiContextCScanDataConfigurator> _multiContextCScanData;
        private readonly ConfiguratorSelector<MultiContextCScanEnvelopeConfigurator> _multiContextEnvelopeCScanData;
        private readonly ConfiguratorSelector<SingleContextAScanConfigurator> _singleContextAScan;
        private readonly ConfiguratorSelector<SingleContextCScanDataConfigurator> _singleContextCScanData;
        private readonly ConfiguratorSelector<TotalFocusingMethodEndScanDataConfigurator> _totalFocusingMethodEndScanData;
        private readonly ConfiguratorSelector<TotalFocusingMethodSideScanDataConfigurator> _totalFocusingMethodSideScanData;
        private readonly ConfiguratorSelector<TotalFocusingMethodTopScanDataConfigurator> _totalFocusingMethodTopScanData;
        private readonly ConfiguratorSelector<BScanDataConfigurator> _bScanDatas;
        private readonly ConfiguratorSelector<GateWindowConfigurator> _gateWindows;
        /// <summary>
        /// Members get ClearData whenever the pipeline raises DataCleared, and also in
        /// ClearConfiguration and Dispose. ApplyConfiguration empties the membership, so only
        /// clearables added after the last apply keep receiving it.
        /// </summary>
        private readonly Model.Data.ClearableDataComposite _clearableData = new Model.Data.ClearableDataComposite();
        /// <summary>
        /// Subscribers to TrackedContextChanged, kept here so that ClearConfiguration can drop them
        /// all at once without detaching this class from the pipeline event.
        /// </summary>
        private readonly List<TrackedContextEventHandler> _trackedContextChangedHandlers = new List<TrackedContextEventHandler>();
        /// <summary>
        /// Multicast delegate built up by RegisterEncoderDataHandler. It is null until the first
        /// registration, and ApplyConfiguration attaches it to the cycle handler of frequencies
        /// that hold single-context C-scan data or the forced calibration configuration.
        /// </summary>
        private BusinessCycleDataHandler _encoderDataHandler;

        /// <inheritdoc />
        public bool IsConfigurationApplied { get; private set; }
        /// <inheritdoc/>
        public IConfiguratorSelector<IAScanFormationConfigurator> AScanFormations => _aScanFormations;
        /// <inheritdoc/>
        public IConfiguratorSelector<IMultiContextCScanDataConfigurator> MultiContextCScanData => _multiContextCScanData;
        /// <inheritdoc/>
        public IConfiguratorSelector<IMultiContextCScanEnvelopeConfigurator> MultiContextEnvelopeCScanData => _multiContextEnvelopeCScanData;
        /// <inheritdoc/>
        public IConfiguratorSelector<ISingleContextAScanConfigurator> SingleContextAScan => _singleContextAScan;
        /// <inheritdoc/>
        public IConfiguratorSelector<ISingleContextCScanDataConfigurator> SingleContextCScanData => _singleContextCScanData;
        /// <inheritdoc/>
        public IConfiguratorSelector<ITotalFocusingMethodEndScanDataConfigurator> TotalFocusingMethodEndScanData => _totalFocusingMethodEndScanData;
        /// <inheritdoc/>
        public IConfiguratorSelector<ITotalFocusingMethodSideScanDataConfigurator> TotalFocusingMethodSideScanData => _totalFocusingMethodSideScanData;
        /// <inheritdoc/>
        public IConfiguratorSelector<ITotalFocusingMethodTopScanDataConfigurator> TotalFocusingMethodTopScanData => _totalFocusingMethodTopScanData;
        /// <inheritdoc/>
        public IConfiguratorSelector<IBScanDataConfigurator> BScanDatas => _bScanDatas;
        /// <inheritdoc/>
        public IConfiguratorSelector<IGateWindowConfigurator> GateWindows => _gateWindows;
        /// <inheritdoc/>
        public bool ForceProduceAllEncoderReadings { get; set; }

        // NOTE: Normally these wouldn't be reused, but for unknown reasons roundtrips are required to customize them, so it is not possible 
        //       to just get a default value from the platform. After a roundtrip back to Model and further determining which reading would
        //       use a custom id, the idea is to get a default Id meanwhile reseting the counter back to this initial state. That way the
        //       same default id is reused for all context of the same configuration batch.
        private readonly IIdGenerator<ushort> _customCScanDataIdGenerator = CreateCustomCScanDataIdGenerator();

        /// <summary>
        /// Initializes a new instance of the <see cref="BusinessPipelineConfigurator"/> class.
        /// </summary>
        /// <param name="businessCore"> The business core.</param>
        /// <exception cref="System.ArgumentNullException"> Thrown when <paramref name="businessCore"/> is null.</exception>
        public BusinessPipelineConfigurator(IBusinessCore businessCore)
        {
            // Every later member reads the pipeline, encoding or data area through this reference,
            // so a null is rejected here rather than on first use.
            if (businessCore == null) throw new ArgumentNullException(nameof(businessCore));

            _businessCore = businessCore;
            _dataPipeline = businessCore.DataPipeline;

            // Each factory only captures the key; none of them touches the pipeline, so creating a
            // configurator has no effect until ApplyConfiguration runs.
            _aScanFormations = new ConfiguratorSelector<AScanFormationConfigurator>(key => new AScanFormationConfigurator(key));
            // The multi-context C-scan, envelope, single-context A-scan and single-context C-scan
            // factories also pass ApplyConfiguration as a callback. These configurators can then
            // rebuild and resend the whole collection on their own.
            _multiContextCScanData = new ConfiguratorSelector<MultiContextCScanDataConfigurator>(key => new MultiContextCScanDataConfigurator(key, ApplyConfiguration));
            _multiContextEnvelopeCScanData = new ConfiguratorSelector<MultiContextCScanEnvelopeConfigurator>(key => new MultiContextCScanEnvelopeConfigurator(key, ApplyConfiguration));
            _singleContextAScan = new ConfiguratorSelector<SingleContextAScanConfigurator>(key => new SingleContextAScanConfigurator(key, ApplyConfiguration));
            // Every single-context C-scan configurator gets the same id generator instance, which
            // is how one configuration batch shares a single default custom id.
            _singleContextCScanData = new ConfiguratorSelector<SingleContextCScanDataConfigurator>(key => new SingleContextCScanDataConfigurator(key, ApplyConfiguration, _customCScanDataIdGenerator));
            _totalFocusingMethodEndScanData = new ConfiguratorSelector<TotalFocusingMethodEndScanDataConfigurator>(key => new TotalFocusingMethodEndScanDataConfigurator(key));
            _totalFocusingMethodSideScanData = new ConfiguratorSelector<TotalFocusingMethodSideScanDataConfigurator>(key => new TotalFocusingMethodSideScanDataConfigurator(key));
            _totalFocusingMethodTopScanData = new ConfiguratorSelector<TotalFocusingMethodTopScanDataConfigurator>(key => new TotalFocusingMethodTopScanDataConfigurator(key));
            _bScanDatas = new ConfiguratorSelector<BScanDataConfigurator>(key => new BScanDataConfigurator(key));
            _gateWindows = new ConfiguratorSelector<GateWindowConfigurator>(key => new GateWindowConfigurator(key));

            // These two subscriptions are the only link from pipeline events back to this class;
            // Dispose removes exactly these two.
            _dataPipeline.DataCleared += HandleBusinessPipelineDataCleared;
            _dataPipeline.TrackedContextChanged += HandleTrackedContextChanged;
        }

        /// <inheritdoc />
        public void SubscribeToContextTrackingChanges(TrackedContextEventHandler handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            // The list accepts the same handler more than once, and it is then invoked once per
            // subscription.
            _trackedContextChangedHandlers.Add(handler);
        }

        /// <inheritdoc />
        public void UnsubscribeFromContextTrackingChanges(TrackedContextEventHandler handler)
        {
            if (handler == null) throw new ArgumentNullException(nameof(handler));
            // List.Remove drops only the first matching entry, so a handler subscribed twice needs
            // two calls; removing an unknown handler does nothing.
            _trackedContextChangedHandlers.Remove(handler);
        }

        /// <inheritdoc/>
        public void RegisterEncoderDataHandler(BusinessCycleDataHandler dataHandler)
        {
            if (dataHandler == null) throw new ArgumentNullException(nameof(dataHandler));

            // The handler is wired to cycle handlers only while ApplyConfiguration builds the
            // collection. Registering after that would never reach the pipeline, so it is refused
            // until ClearReadOnlyFlags or ClearConfiguration resets the flag.
            if (IsConfigurationApplied)
            {
                throw new InvalidOperationException("Cannot register an encoder data handler on an already applied configuration.");
            }

            // Delegate combination works when the field is still null, so the first registration
            // simply becomes the delegate.
            _encoderDataHandler += dataHandler;
        }
        /// <inheritdoc/>
        public IDisposable GetPipelineConfigurationScope()
        {
            // The caller owns the returned object and ends the scope by disposing it, typically
            // around a batch of configuration changes.
            return _dataPipeline.GetScopeStopStarter();
        }

        /// <inheritdoc/>
        public void AddClearable(IClearableData clearableData)
        {
            clearableData.ThrowIfNull(nameof(clearableData));
            // Adding the same instance twice depends on the composite's own handling; nothing here
            // filters duplicates.
            _clearableData.Add(clearableData);
        }

        /// <inheritdoc/>
        public void ClearReadOnlyFlags()
        {
            // The selector and each configurator it holds are unlocked in turn, and the same two
            // steps repeat below for all ten selectors. Configurators keep their settings; only
            // the applied and read-only markers are reset.
            _aScanFormations.IsReadOnly = false;
            foreach (var key in _aScanFormations.Keys)
            {
                _aScanFormations[key].IsConfigurationApplied = false;
            }

            _multiContextCScanData.IsReadOnly = false;
            foreach (var key in _multiContextCScanData.Keys)
            {
                _multiContextCScanData[key].IsConfigurationApplied = false;
            }

            _multiContextEnvelopeCScanData.IsReadOnly = false;
            foreach (var key in _multiContextEnvelopeCScanData.Keys)
            {
                _multiContextEnvelopeCScanData[key].IsConfigurationApplied = false;
            }

            _singleContextAScan.IsReadOnly = false;
            foreach (var key in _singleContextAScan.Keys)
            {
                _singleContextAScan[key].IsConfigurationApplied = false;
            }

            _singleContextCScanData.IsReadOnly = false;
            foreach (var key in _singleContextCScanData.Keys)
            {
                _singleContextCScanData[key].IsConfigurationApplied = false;
            }

            _totalFocusingMethodEndScanData.IsReadOnly = false;
            foreach (var key in _totalFocusingMethodEndScanData.Keys)
            {
                _totalFocusingMethodEndScanData[key].IsConfigurationApplied = false;
            }

            _totalFocusingMethodSideScanData.IsReadOnly = false;
            foreach (var key in _totalFocusingMethodSideScanData.Keys)
            {
                _totalFocusingMethodSideScanData[key].IsConfigurationApplied = false;
            }

            _totalFocusingMethodTopScanData.IsReadOnly = false;
            foreach (var key in _totalFocusingMethodTopScanData.Keys)
            {
                _totalFocusingMethodTopScanData[key].IsConfigurationApplied = false;
            }

            _bScanDatas.IsReadOnly = false;
            foreach (var key in _bScanDatas.Keys)
            {
                _bScanDatas[key].IsConfigurationApplied = false;
            }

            _gateWindows.IsReadOnly = false;
            foreach (var key in _gateWindows.Keys)
            {
                _gateWindows[key].IsConfigurationApplied = false;
            }
            // With this flag false, RegisterEncoderDataHandler is accepted again and
            // GetSingleContextCScanDataConfigurator stops returning null for unknown keys.
            IsConfigurationApplied = false;
        }

        /// <inheritdoc/>
        public void ClearConfiguration()
        {
            // Unlocking comes first because the selectors are cleared just below, while they are
            // still read-only from the last apply.
            ClearReadOnlyFlags();

            _aScanFormations.Clear();
            _multiContextCScanData.Clear();
            _multiContextEnvelopeCScanData.Clear();
            _singleContextAScan.Clear();
            _singleContextCScanData.Clear();
            _totalFocusingMethodEndScanData.Clear();
            _totalFocusingMethodSideScanData.Clear();
            _totalFocusingMethodTopScanData.Clear();
            _bScanDatas.Clear();
            _gateWindows.Clear();

            // Registered data is told to clear itself before the composite forgets the members;
            // swapping these two calls would drop them without clearing.
            _clearableData.ClearData();
            _clearableData.Clear();
            // Only the subscriber list is emptied; this class stays attached to the pipeline's own
            // TrackedContextChanged event.
            _trackedContextChangedHandlers.Clear();
            // A freshly created, unfilled collection is sent so the pipeline stops producing
            // anything from the previous configuration.
            IDataConfigurationCollection emptyDataConfigurationCollection = _businessCore.DataPipeline.CreateDataConfigurationCollection();
            _businessCore.DataPipeline.SetConfigurationCollection(emptyDataConfigurationCollection);
        }

        /// <inheritdoc/>
        public void ApplyConfiguration()
        {
            // A new collection is built on every call, so each apply replaces the pipeline's
            // configuration wholesale instead of patching the previous one.
            IDataConfigurationCollection dataConfigurationCollection = _businessCore.DataPipeline.CreateDataConfigurationCollection();

            // Each Add step fills the collection from one selector and the selector is locked
            // right after. All ten run in a fixed order, and several selectors can contribute to
            // the same frequency's DataConfiguration.
            AddAScanFormations(dataConfigurationCollection);
            _aScanFormations.IsReadOnly = true;

            AddMultiContextCScanData(dataConfigurationCollection);
            _multiContextCScanData.IsReadOnly = true;

            AddMultiContextEnvelopeCScanData(dataConfigurationCollection);
            _multiContextEnvelopeCScanData.IsReadOnly = true;

            AddSingleContextAScans(dataConfigurationCollection);
            _singleContextAScan.IsReadOnly = true;

            AddSingleContextCScanData(dataConfigurationCollection);
            _singleContextCScanData.IsReadOnly = true;

            AddTotalFocusingMethodEndScanData(dataConfigurationCollection);
            _totalFocusingMethodEndScanData.IsReadOnly = true;

            AddTotalFocusingMethodSideScanData(dataConfigurationCollection);
            _totalFocusingMethodSideScanData.IsReadOnly = true;

            AddTotalFocusingMethodTopScanData(dataConfigurationCollection);
            _totalFocusingMethodTopScanData.IsReadOnly = true;

            AddBScanData(dataConfigurationCollection);
            _bScanDatas.IsReadOnly = true;

            AddGateWindow(dataConfigurationCollection);
            _gateWindows.IsReadOnly = true;

            // When forced, every encoder of the business core's encoding is also read through the
            // frequency-5 configuration, which may already hold entries from the steps above.
            if (ForceProduceAllEncoderReadings)
            {
                AddAllEncodersReadings(dataConfigurationCollection);
            }

            // Membership is dropped, not ClearData; data registered before this apply no longer
            // hears DataCleared, and callers must add clearables again afterwards.
            _clearableData.Clear();

            // The pipeline only sees the new configuration here, after all selectors are
            // processed; the flag is raised last so a failure above leaves it false.
            _businessCore.DataPipeline.SetConfigurationCollection(dataConfigurationCollection);
            IsConfigurationApplied = true;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // Detach first so no DataCleared or TrackedContextChanged callback reaches a
            // half-disposed object.
            _dataPipeline.DataCleared -= HandleBusinessPipelineDataCleared;
            _dataPipeline.TrackedContextChanged -= HandleTrackedContextChanged;

            // ClearData before Clear, the same order as ClearConfiguration, so registered data is
            // emptied before the composite forgets it.
            _clearableData.ClearData();
            _clearableData.Clear();

            // The pipeline's configuration collection is not reset here; only the selectors and
            // whatever they own are disposed.
            _aScanFormations.Dispose();
            _multiContextCScanData.Dispose();
            _multiContextEnvelopeCScanData.Dispose();
            _singleContextAScan.Dispose();
            _singleContextCScanData.Dispose();
            _totalFocusingMethodEndScanData.Dispose();
            _totalFocusingMethodSideScanData.Dispose();
            _totalFocusingMethodTopScanData.Dispose();
            _bScanDatas.Dispose();
            _gateWindows.Dispose();
        }


        /// <inheritdoc/>
        public ISingleContextCScanDataConfigurator GetSingleContextCScanDataConfigurator(uint groupId)
        {
            // Reading configurators live under the key made from 5 and the group id;
            // GetReadingsConfigurator uses the same key.
            var key = PipelineConfigurationKey.Create(5, groupId);

            // After an apply the selectors are read-only, so an unknown group yields null instead
            // of touching the selector. Before an apply the indexer is used even when the key is
            // absent.
            return (IsConfigurationApplied && !SingleContextCScanData.ContainsKey(key))
                ? null
                : SingleContextCScanData[key];
        }

        /// <inheritdoc/>
        public ISingleContextAScanConfigurator GetReadingAScanConfigurator(uint groupId)
        {
            var key = PipelineConfigurationKey.Create(5, groupId);
            // No presence check, unlike GetAscanConfigurator; callers such as SetContextId check
            // ContainsKey first.
            return SingleContextAScan[key];

        }


        /// <inheritdoc/>
        public void DeactivatePipeline()
        {
            // Only an Active pipeline is deactivated; any other status is left alone, so repeated
            // calls are harmless.
            if (_businessCore.DataPipeline.Status == PipelineStatus.Active)
            {
                _businessCore.DataPipeline.Deactivate();
            }
        }

        /// <inheritdoc/>
        public void ActivatePipeline()
        {
            // Mirror of DeactivatePipeline: only an Inactive pipeline is activated.
            if (_businessCore.DataPipeline.Status == PipelineStatus.Inactive)
            {
                _businessCore.DataPipeline.Activate();
            }
        }

        /// <inheritdoc/>
        public void SetContextId(uint groupId, uint contextId)
        {
            // The group's A-scan, reading A-scan, reading C-scan and B-scan configurators all take
            // the new context; each lookup yields null when its key is missing and is then
            // skipped.
            GetAscanConfigurator(groupId)?.SetContextSource(contextId);

            var readingAScanKey = PipelineConfigurationKey.Create(5, groupId);
            // Checked with ContainsKey because GetReadingAScanConfigurator itself goes straight to
            // the indexer.
            var readingAScanConfigurator = SingleContextAScan.ContainsKey(readingAScanKey) ? GetReadingAScanConfigurator(groupId) : null;
            readingAScanConfigurator?.SetContextSource(contextId);

            // Only configurators that exist are changed. Whether the change reaches the pipeline
            // depends on the configurator, since some of them hold the ApplyConfiguration
            // callback.
            GetReadingsConfigurator(groupId)?.SetContextSource(contextId);
            GetBscanConfigurator(groupId)?.SetContextSource(contextId);
        }

        /// <inheritdoc/>
        public void RemoveReadingAscanConfigurator(uint groupId)
        {
            // Removing is skipped for an unknown group, so the call is a no-op when nothing was
            // configured.
            var key = PipelineConfigurationKey.Create(5, groupId);
            if (_singleContextAScan.ContainsKey(key))
            {
                SingleContextAScan.Remove(key);
            }
        }

        /// <inheritdoc/>
        public bool HasSingleAScanReadingConfigured(uint groupId)
        {
            // Tests the same key that GetReadingAScanConfigurator and
            // RemoveReadingAscanConfigurator use.
            var key = PipelineConfigurationKey.Create(5, groupId);
            return _singleContextAScan.ContainsKey(key);
        }

        private ISingleContextAScanConfigurator GetAscanConfigurator(uint groupId)
        {
            // Same selector as the reading A-scan but under key 60, so one group can hold both an
            // A-scan and a reading A-scan configurator.
            PipelineConfigurationKey key = PipelineConfigurationKey.Create(60, groupId);

            return SingleContextAScan.ContainsKey(key) ? SingleContextAScan[key] : null;
        }

        private ISingleContextCScanDataConfigurator GetReadingsConfigurator(uint groupId)
        {
            // Same key as GetSingleContextCScanDataConfigurator, but never goes through the
            // indexer for an absent key; null means the group has no readings configurator.
            PipelineConfigurationKey key = PipelineConfigurationKey.Create(5, groupId);

            return SingleContextCScanData.ContainsKey(key) ? SingleContextCScanData[key] : null;
        }


        private IBScanDataConfigurator GetBscanConfigurator(uint groupId)
        {
            // B-scan configurators use key 20 with the group id.
            PipelineConfigurationKey key = PipelineConfigurationKey.Create(20, groupId);

            return BScanDatas.ContainsKey(key) ? BScanDatas[key] : null;
        }

        /// <summary>
        /// Pattern shared by all Add methods: the destination is chosen by the key's
        /// PipelineFrequency, the business configuration and handler are added, the group data id
        /// is stamped, and the configurator is marked applied.
        /// </summary>
        private void AddAScanFormations(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _aScanFormations.Keys)
            {
                var config = _aScanFormations[key];
                // Configurators whose keys share a frequency land in one DataConfiguration, so its
                // handlers accumulate across configurators and selectors.
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.AScanFormations.Add(config.BusinessConfiguration);
                // A-scan formations, envelope C-scans, single-context A-scans, single-context
                // C-scans, end-scan TFM and gate windows attach to CycleHandler. The other kinds
                // attach to BufferHandler.
                destination.CycleHandler += config.CombinedDataHandler;
                // Called again for every configurator on the same destination; each call re-copies
                // the encoding and data area and adds the inspection encoders.
                AddEncoderConfiguration(destination);
                // The id is read back from the business configuration after it is added, so the
                // configurator reports the id the business layer holds.
                config.SetGroupDataID(config.BusinessConfiguration.GroupDataID);
                config.IsConfigurationApplied = true;
            }
        }

        private void AddMultiContextCScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _multiContextCScanData.Keys)
            {
                var config = _multiContextCScanData[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.MultiContextCScanDatas.Add(config.BusinessConfiguration);
                // Multi-context C-scan data is delivered through the buffer handler rather than
                // the cycle handler.
                destination.BufferHandler += config.CombinedBufferHandler;
                AddEncoderConfiguration(destination);
                // The first source context group id becomes the group data id; the remaining
                // source groups are not reflected in it.
                config.SetGroupDataID((int)config.BusinessConfiguration.SourceContextGroupsIds[0]);
                config.IsConfigurationApplied = true;
            }
        }

        /// <summary>
        /// Unlike most kinds, envelope C-scan data does not call AddEncoderConfiguration; its
        /// frequency gets encoder settings only if another configurator shares it.
        /// </summary>
        private void AddMultiContextEnvelopeCScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _multiContextEnvelopeCScanData.Keys)
            {
                var config = _multiContextEnvelopeCScanData[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.MultiContextEnvelopeCScanDatas.Add(config.BusinessConfiguration);
                destination.CycleHandler += config.CombinedDataHandler;
                config.SetGroupDataId(config.BusinessConfiguration.GroupDataID);
                config.IsConfigurationApplied = true;
            }
        }

        /// <summary>
        /// Single-context A-scans also skip AddEncoderConfiguration.
        /// </summary>
        private void AddSingleContextAScans(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _singleContextAScan.Keys)
            {
                var config = _singleContextAScan[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.SingleContextAScans.Add(config.BusinessConfiguration);
                destination.CycleHandler += config.CombinedDataHandler;
                config.SetGroupDataID(config.BusinessConfiguration.GroupDataID);
                config.IsConfigurationApplied = true;
            }
        }

        private void AddSingleContextCScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _singleContextCScanData.Keys)
            {
                var config = _singleContextCScanData[key];

                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                // A configurator with an empty Configurations list adds no business configuration,
                // yet its data handler, the encoder configuration and the encoder data handler
                // below are still wired.
                if (config.BusinessConfiguration.Configurations.Count > 0)
                {
                    destination.SingleContextCScanDatas.Add(config.BusinessConfiguration);
                }
                destination.CycleHandler += config.CombinedDataHandler;

                AddEncoderConfiguration(destination);
                // The registered encoder handler is added once per single-context C-scan
                // configurator, including repeats on a destination shared by several of them.
                if (_encoderDataHandler != null)
                {
                    destination.CycleHandler += _encoderDataHandler;
                }

                // The group data id comes from the source's context group index, not from a
                // GroupDataID on the business configuration.
                config.SetGroupDataID((int)config.BusinessConfiguration.Source.ContextGroupIndex);
                config.IsConfigurationApplied = true;
            }
        }

        private void AddTotalFocusingMethodEndScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _totalFocusingMethodEndScanData.Keys)
            {
                var config = _totalFocusingMethodEndScanData[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                // End-scan TFM configures encoders before adding its data; the order does not
                // change the result because both write to the same destination.
                AddEncoderConfiguration(destination);
                destination.TotalFocusingMethodEndScanDatas.Add(config.BusinessConfiguration);
                destination.CycleHandler += config.CombinedDataHandler;
                config.SetGroupDataID((int)config.BusinessConfiguration.SourceContextGroups[0]);
                config.IsConfigurationApplied = true;
            }
        }

        /// <summary>
        /// Side-scan TFM uses the buffer handler and the first source context group as its group
        /// data id.
        /// </summary>
        private void AddTotalFocusingMethodSideScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _totalFocusingMethodSideScanData.Keys)
            {
                var config = _totalFocusingMethodSideScanData[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.TotalFocusingMethodSideScanDatas.Add(config.BusinessConfiguration);
                destination.BufferHandler += config.CombinedBufferHandler;
                AddEncoderConfiguration(destination);
                config.SetGroupDataID((int)config.BusinessConfiguration.SourceContextGroups[0]);
                config.IsConfigurationApplied = true;
            }
        }

        /// <summary>
        /// Top-scan TFM follows the same steps as side-scan TFM, with its own list in the
        /// destination.
        /// </summary>
        private void AddTotalFocusingMethodTopScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _totalFocusingMethodTopScanData.Keys)
            {
                var config = _totalFocusingMethodTopScanData[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.TotalFocusingMethodTopScanDatas.Add(config.BusinessConfiguration);
                destination.BufferHandler += config.CombinedBufferHandler;
                AddEncoderConfiguration(destination);

                config.SetGroupDataID((int)config.BusinessConfiguration.SourceContextGroups[0]);
                config.IsConfigurationApplied = true;
            }
        }

        private void AddBScanData(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _bScanDatas.Keys)
            {
                var config = _bScanDatas[key];

                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.BScans.Add(config.BusinessConfiguration);
                destination.BufferHandler += config.CombinedBufferHandler;
                AddEncoderConfiguration(destination);

                // The B-scan's single context group id becomes the group data id.
                config.SetGroupDataID((int)config.BusinessConfiguration.ContextGroupId);
                config.IsConfigurationApplied = true;
            }
        }

        /// <summary>
        /// Gate windows attach to the cycle handler and, like envelopes and single A-scans, do not
        /// set up encoders themselves.
        /// </summary>
        private void AddGateWindow(IDataConfigurationCollection configurationCollection)
        {
            foreach (var key in _gateWindows.Keys)
            {
                var config = _gateWindows[key];
                DataConfiguration destination = GetOrCreateDataConfiguration(configurationCollection, key.PipelineFrequency);
                destination.GateWindows.Add(config.BusinessConfiguration);
                destination.CycleHandler += config.CombinedDataHandler;

                config.SetGroupDataID(config.BusinessConfiguration.GroupDataID);
                config.IsConfigurationApplied = true;
            }
        }

        private void AddEncoderConfiguration(DataConfiguration dataConfiguration)
        {
            // Encoding and data area are overwritten with the business core's current values each
            // time, so the last caller's values win; they are the same source on every call.
            dataConfiguration.EncoderConfiguration.Encoding = _businessCore.Encoding;
            dataConfiguration.EncoderConfiguration.DataArea = _businessCore.DataArea;
            dataConfiguration.EncoderConfiguration.AddInspectionEncoders();
        }

        /// <summary>
        /// Raised by the pipeline; only the data is cleared, and the registered clearables stay
        /// members.
        /// </summary>
        private void HandleBusinessPipelineDataCleared(object sender, EventArgs e)
        {
            _clearableData.ClearData();
        }

        private void HandleTrackedContextChanged(uint trackedContextId)
        {
            // Handlers run in subscription order. A handler that subscribes or unsubscribes during
            // this loop changes the List while it is enumerated, which List<T> rejects with
            // InvalidOperationException.
            foreach (var trackedContextChangedHandler in _trackedContextChangedHandlers)
            {
                trackedContextChangedHandler(trackedContextId);
            }
        }

        private void AddAllEncodersReadings(IDataConfigurationCollection destination)
        {
            const uint calibrationPipelineFrequency = 5;
            // The frequency-5 configuration may already exist from reading configurators;
            // wasCreated tells whether it started empty.
            DataConfiguration calibration = GetOrCreateDataConfiguration(destination, calibrationPipelineFrequency, out bool wasCreated);
            // The flag is set whether or not the configuration is new, turning any existing
            // frequency-5 encoder configuration into a calibration one.
            calibration.EncoderConfiguration.IsCalibrationEncoder = true;

            // An existing configuration already received encoding, data area and, for C-scan
            // readings, the encoder handler from the Add steps, so only a new one is filled here.
            if (wasCreated)
            {
                calibration.EncoderConfiguration.DataArea = _businessCore.DataArea;
                calibration.EncoderConfiguration.Encoding = _businessCore.Encoding;
                // This may add null when no encoder data handler was registered; combining with
                // null leaves CycleHandler unchanged.
                calibration.CycleHandler += _encoderDataHandler;
            }

            // Every encoder identifier known to the business core's encoding is added, not only
            // the inspection encoders.
            foreach (EncoderIdentifier identifier in _businessCore.Encoding.Encoders.Keys)
            {
                calibration.EncoderConfiguration.AddIdentifier(identifier);
            }
        }

        private static IIdGenerator<ushort> CreateCustomCScanDataIdGenerator()
        {
            const ushort defaultStartValue = (ushort)65535;
            // The first argument is the number of ReadingType values, the start value is 65535,
            // and the ushort increment handler advances it.
            return new IdGenerator<ushort>((ushort)Enum.GetValues(typeof(ReadingType)).Length, defaultStartValue, IdGenerator<ushort>.UshortIncrementHandler);
        }

        /// <summary>
        /// Convenience overload for callers that do not care whether the configuration was new.
        /// </summary>
        private static DataConfiguration GetOrCreateDataConfiguration(IDataConfigurationCollection configurationCollection, uint frequency)
        {
            return GetOrCreateDataConfiguration(configurationCollection, frequency, out _);
        }

        private static DataConfiguration GetOrCreateDataConfiguration(IDataConfigurationCollection configurationCollection, uint frequency, out bool created)
        {
            // The collection is looked up by frequency, so it holds at most one DataConfiguration
            // per frequency as long as additions go through this method.
            if (!configurationCollection.TryGet(frequency, out DataConfiguration destination))
            {
                destination = new DataConfiguration
                {
                    CycleFrequencyInHertz = frequency
                };
                // The new configuration is added at once, so later calls for the same frequency in
                // the same apply find and extend it.
                configurationCollection.Add(destination);
                created = true;
            }
            else
            {
                created = false;
            }

            return destination;
        }
    }
}
