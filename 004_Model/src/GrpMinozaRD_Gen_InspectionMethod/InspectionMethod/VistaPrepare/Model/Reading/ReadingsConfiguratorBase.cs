/*
 * Keeps the reading lists of one inspection group in step with that group's gates and settings. A
 * static table maps each reading type to its requirement, and that requirement decides whether a
 * new ActiveReading is available and which playback type it gets. Derived classes build readings
 * into the two lists of ActiveReadingList and assign ConfigureCurrentReadingsAction. This class
 * invokes that action when a watched gate's event type, enabled state or synchronization changes,
 * when a gate asks for it, or when the group's thickness source or A-scan synchronization changes.
 * Setting CurrentReadingListIndex publishes the chosen list as CurrentActiveReadings and reports
 * the index to the group.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Configuration.Configurators;
using Minoza.Model.Playback;
using Minoza.Model.Reading.Accessor;
using Minoza.Model.Specimen;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.SingleElement;

namespace Minoza.Model.Reading
{
    /// <summary>
    /// Owns gate and property subscriptions that only Dispose releases. There is no finalizer, and
    /// Dispose(false) returns at once, so callers must call Dispose() to detach from the gates.
    /// </summary>
    internal class ReadingsConfiguratorBase : IDisposable
    {
        /// <summary>
        /// Built once by the static constructor and shared by every instance. Types missing from it
        /// get a null requirement from GetReadingRequirement.
        /// </summary>
        public static readonly Dictionary<ReadingType, ReadingRequirement> ReadingsRequirements;
        private readonly DisposableComposite _cursorsObserver = new DisposableComposite();
        private readonly DisposableComposite _gatesObserver = new DisposableComposite();
        /// <summary>
        /// Available gates of the current C-scan gate selector, or null when the group has no
        /// formation or no selector. Its CollectionChanged handler must be removed before this
        /// field is replaced, or the old list keeps calling this object.
        /// </summary>
        private IObservableReadOnlyList<IGate> _gates;
        protected readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly IReadingAccessorFactory _readingAccessorFactory;
        private readonly ReadingPropertyFactory _readingPropertyFactory;
        private readonly ISpecimen _specimen;

        public event PropertyChangedEventHandler CurrentReadingSelectionChanged;

        protected IInternalGroup Group { get; private set; }
        protected IReadingSource ReadingSource { get; }
        protected IReadingDescriptorFactory ReadingDescriptorFactory { get; }
        /// <summary>
        /// Loaded once in the constructor and not refreshed afterwards. Definitions added to the
        /// source later are not found by CreateActiveReading.
        /// </summary>
        protected IDictionary<ReadingCategoryDefinition, IEnumerable<ReadingDefinition>> ReadingDefinitionByCategoryCache { get; }
        /// <summary>
        /// Exposes the list that SelectReadingList fills from the active list at the selected
        /// index.
        /// </summary>
        public IObservableReadOnlyList<IReading> SelectedActiveReadings => CurrentActiveReadings;
        public IObservableReadOnlyList<IObservableReadOnlyList<IInternalReading>> ActiveReadings => ActiveReadingList;
        public INumericProperty<int> CurrentReadingListIndex => _currentReadingListIndex;
        protected ObservableList<IReading> CurrentActiveReadings { get; }
        /// <summary>
        /// Holds exactly two inner lists, created in the constructor, which CurrentReadingListIndex
        /// selects between.
        /// </summary>
        protected ObservableList<ObservableList<ActiveReading>> ActiveReadingList { get; }
        private readonly BaseUtil.Net.Value.Presentation.NumericProperty<int> _currentReadingListIndex;
        /// <summary>
        /// Read only when an ActiveReading is created, so it must be set before readings are built
        /// to take effect on them.
        /// </summary>
        public bool IsExecutingTests { get; set; }
        /// <summary>
        /// Invoked by the gate and group triggers with no null check. A derived class has to assign
        /// it before any watched gate or group value changes.
        /// </summary>
        protected Action ConfigureCurrentReadingsAction { private get; set; }
        protected IPlaybackCommandManager PlaybackCommandManager { get; }

        /// <summary>
        /// Runs once before first use of the type. If any initializer entry failed, every later
        /// access to the type would fail.
        /// </summary>
        static ReadingsConfiguratorBase()
        {
            // These lists are reused across many entries of the table below, not created per
            // entry.
            var allTechnologies = new List<Technology> { Technology.MultiElement, Technology.SingleElement, Technology.UTLink };
            var elementTechnologies = new List<Technology> { Technology.MultiElement, Technology.SingleElement };
            var utLinkOnly = new List<Technology> { Technology.UTLink };
            var singleElementOnly = new List<Technology> { Technology.SingleElement };
            var allTechniques = new List<InspectionTechnique> { InspectionTechnique.Straight, InspectionTechnique.Angled };
            var straightOnly = new List<InspectionTechnique> { InspectionTechnique.Straight };
            var angledOnly = new List<InspectionTechnique> { InspectionTechnique.Angled };

            // The collection initializer calls Add, which throws on a repeated key. Every
            // ReadingType key must therefore appear only once, or type initialization fails.
            ReadingsRequirements = new Dictionary<ReadingType, ReadingRequirement>
            {
                { ReadingType.NmAmp1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmAmpOppositePhase1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmp1Phase, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HbpTof1, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.InterpolatedTof1a, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.InterpolatedTof1b, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.NmTof1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HpbTofAdjusted1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth2, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepthOppositePhase1, new ReadingRequirement(GateID.GateA, singleElementOnly, straightOnly, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth1Phase, new ReadingRequirement(GateID.GateA, singleElementOnly, straightOnly, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth2Phase, new ReadingRequirement(GateID.GateA, singleElementOnly, straightOnly, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbAcceptableFlaws1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HbpTof2, new ReadingRequirement(GateID.GateA, singleElementOnly, straightOnly, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmp2, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HbpTofAdjusted2, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth3, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmAmp3, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HbpTof3, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmpOppositePhase2, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmAmpOppositePhase3, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.InterpolatedTof2, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HpbTofAdjusted3, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HpbAcceptable, new ReadingRequirement(null, allTechnologies, allTechniques, false, true, PlaybackType.NoPlayback, true) },
                { ReadingType.HbpTofAdjusted1, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth3Phase, new ReadingRequirement(null, utLinkOnly, allTechniques, false, true, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDFullAngle, new ReadingRequirement(null, allTechnologies, allTechniques, false, true, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDHalfAngle, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDSkewFullAngle, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDSkewHalfAngle, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbLeftSideTof, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbLeftSideMainLobePeakArea, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbLeftSideMainLobeCenterArea, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbLeftSideMainLobeTop, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbLeftSideMainLobeBottom, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbRightSideEstimation, new ReadingRequirement(null, elementTechnologies, allTechniques, false, true, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbRightSideMainLobeOpposite, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HpbRightSideMainLobe, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepthOppositePhase2, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmTof2, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmTof3, new ReadingRequirement(GateID.InitialPulse, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTof, new ReadingRequirement(GateID.InitialPulse, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.PatternSlope1, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternSlope2, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.PatternSlope3, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.MaxAmpAcceptable, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth1Opposite, new ReadingRequirement(GateID.InitialPulse, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepthOppositePhase3, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmpOpposite2, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmpOpposite3, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmpOpposite1, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth1Phase_90Degree, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth2Phase_90Degree, new ReadingRequirement(null, elementTechnologies, allTechniques, true, true, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth1Amp_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth2Amp_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.HybridTofAmpDepth2Opposite, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.tofD_Enveloped, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDSkewEnveloped, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.TofEnveloped, new ReadingRequirement(null, utLinkOnly, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.TofSkewEnveloped, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth3Phase_90Degree, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth3Amp_90Degree, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmp1Amp_90Degree, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmTof1_90Degree, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmp2Amp_90Degree, new ReadingRequirement(null, elementTechnologies, angledOnly, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmTof2_90Degree, new ReadingRequirement(null, elementTechnologies, angledOnly, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmp3Amp_90Degree, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmTof3_90Degree, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDebonding_90Degree, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.AmpDebonding_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth2Opposite_90Degree, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.HybridTofAmpDepth1Opposite_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.TofD_90Degree, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.GrainNoise27Db, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.GrainNoise54Db, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDFullAngleEnveloped, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmpOpposite1_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.TofDHalfAngleEnveloped, new ReadingRequirement(null, allTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.InterpolatedTof3a, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.InterpolatedTof3b, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.MaxAmpAcceptable2, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.InterpolatedTof2a, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.InterpolatedTof2b, new ReadingRequirement(null, elementTechnologies, allTechniques, true, false, PlaybackType.AlwaysPlayback, true) },
                { ReadingType.PatternWidth1, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternWidth2, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternWidth3, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternDepth1, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternDepth2, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternDepth3, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternLength1, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternLength2, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.PatternLength3, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NmAmp1Phase_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmAmp2Phase_90Degree, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmTof1Phase_90Degree, new ReadingRequirement(GateID.GateA, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NmTof2Phase_90Degree, new ReadingRequirement(GateID.GateB, elementTechnologies, allTechniques, false, false, PlaybackType.PlaybackIfSupported, true) },
                { ReadingType.NoiseLevel1, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NoiseLevel2, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NoiseLevel3, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) },
                { ReadingType.NoiseLevel4, new ReadingRequirement(null, elementTechnologies, allTechniques, false, false, PlaybackType.NoPlayback, true) }
            };
        }

        /// <summary>
        /// Order matters here: the property factory must exist before SetGroup, and Group must be
        /// set before the index property reads its reading selection.
        /// </summary>
        public ReadingsConfiguratorBase(IReadingAccessorFactory readingAccessorFactory, IReadingSource readingSource, IBusinessPipelineConfigurator businessPipelineConfigurator, IReadingDescriptorFactory readingDescriptorFactory, IInternalSpecimen specimen, IInternalGroup group, int selectedIndex, bool initializeWithGroup, IPlaybackCommandManager playbackCommandManager)
        {
            // specimen and playbackCommandManager are not checked. PlaybackCommandManager is only
            // used through null-conditional calls, so it may be null.
            readingAccessorFactory.ThrowIfNull(nameof(readingAccessorFactory));
            if (readingSource == null)
            {
                throw new ArgumentNullException(nameof(readingSource));
            }
            businessPipelineConfigurator.ThrowIfNull(nameof(businessPipelineConfigurator));
            readingDescriptorFactory.ThrowIfNull(nameof(readingDescriptorFactory));
            @group.ThrowIfNull(nameof(group));
            _readingAccessorFactory = readingAccessorFactory;
            ReadingSource = readingSource;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            ReadingDescriptorFactory = readingDescriptorFactory;
            _specimen = specimen;
            PlaybackCommandManager = playbackCommandManager;
            // Created before SetGroup because SetGroup calls UpdateGroup on it.
            _readingPropertyFactory = new ReadingPropertyFactory(@group);
            // Group is still null at this point, so any non-null group passes SetGroup's
            // inequality check and gate subscriptions are set up here.
            SetGroup(@group);
            // Two empty lists are created for the readings, one per selectable index, and derived
            // classes fill them.
            ActiveReadingList = new LocalObservableList<ObservableList<ActiveReading>>
            {
                new LocalObservableList<ActiveReading>(),
                new LocalObservableList<ActiveReading>()
            };
            CurrentActiveReadings = new LocalObservableList<IReading>();
            // Filled from the reading source once; CreateActiveReading searches this cache rather
            // than the source.
            ReadingDefinitionByCategoryCache = ReadingSource.GetReadingDefinitionsByCategory();
            // Must run last, since the upper bound is read from Group.Readings.ReadingSelection
            // when initializeWithGroup is true.
            InitializeCurrentReadingListIndex(out _currentReadingListIndex, selectedIndex, initializeWithGroup);
        }

        public void Dispose()
        {
            // Only the managed path exists; no GC.SuppressFinalize is needed because the class has
            // no finalizer.
            Dispose(disposing: true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
            {
                return;
            }
            // Readings are disposed before the lists that hold them, and the gate triggers are
            // dropped so no later change can call ConfigureCurrentReadingsAction on disposed
            // lists.
            DisposeAllActiveReadings();
            ActiveReadingList?.Dispose();
            CurrentActiveReadings?.Dispose();
            ((PresenterProperty)_currentReadingListIndex)?.Dispose();
            _gatesObserver?.Dispose();
            // Detaches OnGatesCollectionChanged from the last gate list, which _gatesObserver does
            // not cover.
            UnregisterFromGatesCollectionEvent();
            _cursorsObserver?.Dispose();
        }

        /// <summary>
        /// Same-reference calls are ignored. A new group updates the property factory and rebuilds
        /// every gate subscription against that group's gate selector.
        /// </summary>
        public void SetGroup(IInternalGroup group)
        {
            if (group != Group)
            {
                Group = group;
                _readingPropertyFactory.UpdateGroup(group);
                // A null formation value gives a null accessor, which leaves _gates null and no
                // gate or group triggers registered.
                SetCscanGateAccessor(Group.FormationSettings.UltrasoundFormation.Value?.CScanGateAccessor);
            }
        }

        /// <summary>
        /// Returns null for a reading type with no entry, because TryGetValue leaves the out value
        /// at its default.
        /// </summary>
        public static ReadingRequirement GetReadingRequirement(ReadingType readingType)
        {
            ReadingsRequirements.TryGetValue(readingType, out var value);
            return value;
        }

        /// <summary>
        /// Keyed by the current Group.ID, so after SetGroup this returns the new group's
        /// configurator.
        /// </summary>
        public ISingleContextAScanConfigurator GetSingleContextAScanDataConfigurator()
        {
            return _businessPipelineConfigurator.GetReadingAScanConfigurator(Group.ID);
        }

        public ISingleContextCScanDataConfigurator GetSingleContextCScanDataConfigurator()
        {
            return _businessPipelineConfigurator.GetSingleContextCScanDataConfigurator(Group.ID);
        }

        /// <summary>
        /// Returns the same mutable object as ActiveReadings, typed as the concrete list for
        /// internal callers.
        /// </summary>
        internal ObservableList<ObservableList<ActiveReading>> GetActiveReadings()
        {
            return ActiveReadingList;
        }

        /// <summary>
        /// With CallerMemberName, the event carries the caller's member name, such as
        /// "SelectReadingList", unless a name is passed in.
        /// </summary>
        protected void RaiseCurrentReadingSelectionChanged([CallerMemberName] string propertyName = null)
        {
            this.CurrentReadingSelectionChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void DisposeAllActiveReadings()
        {
            // Disposes every reading, then clears and disposes each inner list. The inner lists
            // still sit in ActiveReadingList afterwards, but in a disposed state.
            foreach (ObservableList<ActiveReading> readingList in ActiveReadingList)
            {
                foreach (ActiveReading item in readingList)
                {
                    // Entries may be null; they are skipped rather than failing the loop.
                    item?.Dispose();
                }
                readingList.Clear();
                readingList.Dispose();
            }
        }

        /// <summary>
        /// Builds one reading from its definition. It combines the type's requirement, a fresh
        /// accessor and a presentation property that shares a single notification lock with the
        /// reading.
        /// </summary>
        protected ActiveReading CreateActiveReading(ReadingDefinition readingDefinition, string caption, ReadingDescriptor readingDescriptor)
        {
            ReadingRequirement readingRequirement = GetReadingRequirement(readingDefinition.Type);
            // A type with no requirement entry is treated as unavailable. Otherwise availability
            // is decided by the requirement against the current Group and specimen.
            bool isReadingAvailable = readingRequirement?.IsReadingAvailable(Group, _specimen) ?? false;
            var readingAccessor = _readingAccessorFactory.CreateReadingAccessor(readingDefinition.Type);
            // The same lock instance goes to both the property and the ActiveReading, so both use
            // one lock for their change notifications.
            var notifyLock = new NotificationLock(NotificationLockProvider.Instance.PropertyChangedLock);
            var readingValue = readingAccessor.GetReadingValue();
            // The property starts from the accessor's current value, with the definition's decimal
            // digits cast to int and its color.
            var property = _readingPropertyFactory.Create(readingDefinition.Type, readingValue.Value, (int)readingDefinition.DecimalDigits, readingDefinition.Color, notifyLock);
            // Falls back to NoPlayback when the type has no requirement entry.
            Minoza.Model.Playback.PlaybackType playbackType = readingRequirement?.PlaybackType ?? Minoza.Model.Playback.PlaybackType.NoPlayback;

            // When IsExecutingTests is true, DispatchToMainThread is false for this reading.
            return new ActiveReading(readingAccessor, readingDefinition.Type, caption, readingDescriptor, isReadingAvailable, property, notifyLock, playbackType)
            {
                DispatchToMainThread = !IsExecutingTests
            };
        }

        /// <summary>
        /// Collects descriptors of available readings from both lists, first list first, keeping
        /// each list's order. Unavailable readings add nothing.
        /// </summary>
        protected IEnumerable<ReadingDescriptor> GetReadingDescriptors()
        {
            var readingDescriptors = new List<ReadingDescriptor>();
            foreach (ObservableList<ActiveReading> activeReadings in ActiveReadingList)
            {
                // Deferred LINQ query; it is evaluated by AddRange before the next list is
                // visited.
                IEnumerable<ReadingDescriptor> enumerable = from activeReading in activeReadings
                                                            where activeReading.IsReadingAvailable
                                                            select activeReading.ReadingDescriptor;
                readingDescriptors.AddRange(enumerable);
            }
            return readingDescriptors;
        }

        protected void CreateActiveReading(List<ActiveReading> newActiveReadings, ReadingType readingType)
        {
            // Find the currentDefinition
            IEnumerable<ReadingDefinition> currentDefinition = ReadingDefinitionByCategoryCache.Values.FirstOrDefault((IEnumerable<ReadingDefinition> definitions) => definitions.Any((ReadingDefinition definition) => definition.Type == readingType));

            // No category contains this type, so the method throws instead of adding anything.
            if (currentDefinition == null)
            {
                throw new InvalidOperationException($"Unable to find definition for {readingType}.");
            }
            // When newActiveReadings already holds a reading of this type, that same instance is
            // added again, and no new reading or descriptor is created.
            ActiveReading activeReading = newActiveReadings.FirstOrDefault((ActiveReading x) => x.Type == readingType);
            if (activeReading == null)
            {
                // A new reading gets a fresh descriptor, and its caption is derived from the type,
                // the reading source and that descriptor.
                ReadingDescriptor readingDescriptor = ReadingDescriptorFactory.Create(readingType);
                string caption = ReadingCaptionUtils.GetReadingCaption(readingType, ReadingSource, readingDescriptor);
                // Uses the first definition with this type inside the first matching category.
                activeReading = CreateActiveReading(currentDefinition.First((ReadingDefinition definition) => definition.Type == readingType), caption, readingDescriptor);
            }
            // Runs in both branches, so the reused or newly created reading is always appended.
            newActiveReadings.Add(activeReading);
        }

        /// <summary>
        /// Steps run in a fixed order: detach the old gate list, switch to the new one, attach to
        /// it, then rebuild the per-gate triggers.
        /// </summary>
        private void SetCscanGateAccessor(ICScanGateAccessor cscanGateAccessor)
        {
            UnregisterFromGatesCollectionEvent();
            // Either the accessor or its gate selector may be null. In both cases _gates becomes
            // null and the register calls do nothing beyond clearing the observer.
            _gates = cscanGateAccessor?.GetCurrentGateSelector()?.AvailableValues;
            RegisterToGatesCollectionEvent();
            RegisterToGatesEvent();
        }

        private void UnregisterFromGatesCollectionEvent()
        {
            if (_gates != null)
            {
                _gates.CollectionChanged -= OnGatesCollectionChanged;
            }
        }

        private void RegisterToGatesCollectionEvent()
        {
            if (_gates != null)
            {
                _gates.CollectionChanged += OnGatesCollectionChanged;
            }
        }

        /// <summary>
        /// Rebuilds all gate and group triggers from scratch. It is called on group change and on
        /// every change to the gate collection.
        /// </summary>
        private void RegisterToGatesEvent()
        {
            // Drops previous triggers first, so a rebuild does not add a second trigger for the
            // same gate.
            _gatesObserver.Clear();
            if (_gates != null)
            {
                // Only these three gates are watched. Gates of other IDs in the collection get no
                // triggers.
                GateID[] gateIds = new GateID[3]
                {
                    GateID.InitialPulse,
                    GateID.GateA,
                    GateID.GateB
                };
                foreach (GateID gateId in gateIds)
                {
                    // Gates are matched by numeric ID. A gate that is absent, or that does not
                    // implement IInternalGate, is skipped without error.
                    if (_gates.FirstOrDefault(delegate (IGate g)
                    {
                        return g.ID == (uint)gateId;
                    }) is IInternalGate internalGate)
                    {
                        // An event type change reconfigures readings and may also replay data,
                        // depending on the thickness source (see OnGateEventTypeChanged).
                        _gatesObserver.Add(internalGate.EventType.CreateValueActionTrigger(delegate
                        {
                            OnGateEventTypeChanged(internalGate);
                        }));
                        // Enabled state and synchronization type changes only reconfigure readings
                        // and do not replay.
                        _gatesObserver.Add(internalGate.IsEnabled.CreateValueActionTrigger(delegate
                        {
                            ConfigureCurrentReadingsAction();
                        }));
                        _gatesObserver.Add(internalGate.SynchronizationType.CreateValueActionTrigger(delegate
                        {
                            ConfigureCurrentReadingsAction();
                        }));
                        // The delegate is kept in a variable so the same instance can later be
                        // removed from the gate's ConfigureReadings event.
                        Action configureReadings = delegate
                        {
                            ConfigureCurrentReadingsAction();
                        };
                        internalGate.ConfigureReadings += configureReadings;
                        // The unsubscription is held as a disposable ScopeWrapper inside
                        // _gatesObserver, tied to the lifetime of the gate triggers.
                        Action action = delegate
                        {
                            internalGate.ConfigureReadings -= configureReadings;
                        };
                        _gatesObserver.Add(new ScopeWrapper(delegate
                        {
                        }, action));
                    }
                }
                // Group triggers are also re-added here because the Clear above removed them. When
                // _gates is null they are not registered at all.
                RegisterToThicknessAndAscanSynchronizationEvent();
            }
        }

        /// <summary>
        /// A thickness source change reconfigures and always replays. An A-scan synchronization
        /// change only reconfigures.
        /// </summary>
        private void RegisterToThicknessAndAscanSynchronizationEvent()
        {
            _gatesObserver.Add(Group.ThicknessSource.CreateValueActionTrigger(delegate
            {
                OnThicknessSourceChanged();
            }));
            _gatesObserver.Add(Group.AScanSynchronization.CreateValueActionTrigger(delegate
            {
                ConfigureCurrentReadingsAction();
            }));
        }

        private void OnGateEventTypeChanged(IInternalGate gate)
        {
            ConfigureCurrentReadingsAction();
            // Replay happens only when the gate is not part of the group's thickness source. For
            // example, with a thickness source built on GateA, a GateB event type change replays
            // but a GateA change does not.
            if (!Group.ThicknessSource.Value.IsGateInThicknessSource((ushort)gate.ID))
            {
                PlaybackCommandManager?.PlayAtCurrentDataCursor();
            }
        }

        /// <summary>
        /// Readings are reconfigured before replaying at the current data cursor, so the replay
        /// runs against the updated configuration.
        /// </summary>
        private void OnThicknessSourceChanged()
        {
            ConfigureCurrentReadingsAction();
            PlaybackCommandManager?.PlayAtCurrentDataCursor();
        }

        /// <summary>
        /// Any add, remove, replace or reset rebuilds every gate trigger rather than patching the
        /// changed items.
        /// </summary>
        private void OnGatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            RegisterToGatesEvent();
        }

        /// <summary>
        /// Builds the selection index property with step 1 and a lower bound of 0.
        /// SelectReadingList is its value callback.
        /// </summary>
        protected void InitializeCurrentReadingListIndex(out NumericProperty<int> numericProperty, int selectedIndex, bool initializeWithGroup)
        {
            // The upper bound is the group's reading selection count when initializeWithGroup is
            // true, else 0, and Math.Max keeps it non-negative. For example, a count of 3 gives
            // the range 0 to 3, and false gives the range 0 to 0.
            numericProperty = PropertyBuilderPool.Instance.GetLocalNumericPropertyBuilderInstance<int>(new Action<string>(Minoza.Model.Diagnostic.DiagnosticSingleton.HandlePropertyLogging), "InitializeCurrentReadingListIndex").SetResolution(1).SetBoundary(0, Math.Max(0, initializeWithGroup ? Group.Readings.ReadingSelection.Value.Count : 0))
                .SetReadOnly(isReadOnly: false)
                .SetValue(selectedIndex)
                .SetCallback(new Action<int, int>(SelectReadingList))
                .AddUnitParameters(default(UnitType), new int[] { 1 }, 1, 0)
                .SetUnit(default(UnitType))
                .BuildResult("CurrentReadingListIndex_Property");
        }

        /// <summary>
        /// Called by the index property when its value changes. previousValue is not used.
        /// </summary>
        private void SelectReadingList(int index, int previousValue)
        {
            // Index selects one of the two inner lists of ActiveReadingList for the published
            // CurrentActiveReadings.
            CurrentActiveReadings.Swap(ActiveReadingList[index]);
            // The group is told the index after the readings are swapped, so both agree before
            // listeners are notified.
            Group.Readings.SetReadingListsIndex(index);
            // Raised last, so handlers see the swapped list and the updated group index.
            RaiseCurrentReadingSelectionChanged();
        }
    }
}
