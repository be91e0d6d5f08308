/*
 * Chooses which display layout is active and which layouts the user may pick, based on the current
 * group, the set of groups, the gates enabled, the probe skew, the data source and the machine
 * state. A fixed table of layout definitions decides availability, the technologies each layout
 * supports, and the fallback used when a layout becomes unavailable. Event handlers on the group
 * selector, group-mode property, skew, thickness source, data source and gate settings rebuild the
 * available list and call LayoutConditionChanged, which picks the requested layout or its
 * fallback. A per-technology memory restores the last layout for a technology and group mode when
 * the group or mode changes. Two flags stop these handlers from undoing each other's changes, and
 * a third stops internal changes from being recorded in that memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Data;
using Minoza.Model.Diagnostic;
using Minoza.Model.File;
using Minoza.Model.Layout;
using Minoza.Model.Playback;
using Minoza.Model.Setup;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.UltrasoundTechnology.SingleElement;
using ScopeWrapper = BaseUtil.Net.ScopeWrapper;
using ThicknessSourceType = Minoza.Model.UltrasoundTechnology.Gate.IThicknessSource;
using InspectionTechnique = Minoza.Model.UltrasoundTechnology.SingleElement.InspectionTechnique;
using Technology = Minoza.Model.UltrasoundTechnology.Technology;

namespace Minoza.Model.Display
{
    internal sealed class LayoutSettings : IDisposable
    {
        #region Private Attributes

        /// <summary>
        /// The user-facing layout choice; its value is read and written through _layoutId via
        /// SetLayouId, and its choices come from _availableLayouts.
        /// </summary>
        private readonly ChoiceProperty<LayoutType> _layoutIdProperty;
        /// <summary>
        /// Shared list of selectable layouts; it is swapped in place by UpdateLayoutList, so the
        /// choice value built on it sees the new items.
        /// </summary>
        private readonly LocalObservableList<LayoutType> _availableLayouts;

        private readonly IChoiceProperty<IGroup> _groupSelector;
        private readonly IProbePositioning _probePositioning;
        /// <summary>
        /// Static table from BuildSupportedLayouts; a layout missing from it is treated as
        /// unsupported and has no fallback.
        /// </summary>
        private readonly Dictionary<LayoutType, LayoutDefinition> _supportedLayouts;

        /// <summary>
        /// Holds either [Separate] or [Separate, Joined], depending on how many groups exist.
        /// </summary>
        private readonly LocalObservableList<LayoutGroupMode> _layoutGroupModes;
        private readonly ChoiceProperty<LayoutGroupMode> _layoutGroupMode;
        private readonly ChoiceProperty<LayoutScreenMode> _layoutScreenMode;
        /// <summary>
        /// Remembers the last layout chosen per technology and group mode, so that switching back
        /// restores it.
        /// </summary>
        private readonly LayoutByTechnology _layoutSelectionByTechnology;
        private readonly IBusinessCore _businessCore;

        /// <summary>
        /// Cached result of IsProbeAlignedWithIndexAxis, so the skew handler only reacts when
        /// alignment actually flips.
        /// </summary>
        private bool _isProbeAlignedWithIndexAxis;

        private IChoiceProperty<IThicknessSource> _thicknessSource;
        private IChoiceProperty<DataSourceType> _dataSourceType;
        /// <summary>
        /// Backing value for the layout choice; the choice value reads it through a getter delegate
        /// and writes it through SetLayouId.
        /// </summary>
        private LayoutType _layoutId;
        /// <summary>
        /// When false, SetLayouId stores the layout without recording it in
        /// _layoutSelectionByTechnology; it is cleared during internal changes such as fallbacks
        /// and list swaps.
        /// </summary>
        private bool _updateLayoutByTechnology;
        /// <summary>
        /// Set while LayoutIdProperty_PropertyChanged switches group, so OnCurrentGroupChanged does
        /// not apply the remembered layout over the one just chosen.
        /// </summary>
        private bool _isChangingGroupBecauseLayoutNotSupported;
        /// <summary>
        /// Set while LayoutConditionChanged refreshes the list and will reassign the original group
        /// afterwards; it makes LayoutIdProperty_PropertyChanged leave the group alone.
        /// </summary>
        private bool _willRestoreGroup;
        private IInternalFormationSettings _formationSettings;

        private const bool RequiresAGateOnCurrentGroup = true;
        private const bool DoesNotRequireAGateOnCurrentGroup = false;
        private const bool DoesNotRequireProbeAlignedWithIndexAxis = false;
        private const bool RequiresAGateOnAPaGroup = true;
        private const bool DoesNotRequireAGateOnAPaGroup = false;
        private const bool RequiresAtLeastOnePaAndOneUtGroup = true;
        private const bool DoesNotRequireAtLeastOnePaAndOneUtGroup = false;
        private const bool DoesNotRequireContextTrackingNormal = false;
        private const bool RequireContextTrackingNormal = true;

        #endregion

        #region Public Properties

        public IChoiceProperty<LayoutType> LayoutId { get => _layoutIdProperty; }
        public IChoiceProperty<LayoutGroupMode> LayoutGroupMode { get => _layoutGroupMode; }
        public IChoiceProperty<LayoutScreenMode> LayoutScreenMode { get => _layoutScreenMode; }
        public IInternalLayoutSelector Layout { get; }

        #endregion

        #region Constructor - Destructor

        public LayoutSettings(ModelSetup modelSetup,
                              IChoiceProperty<IGroup> groupSelector,
                              IBusinessCore businessCore,
                              IInternalLayoutSelector layoutSelector)
        {
            modelSetup.ThrowIfNull(nameof(modelSetup));
            groupSelector.ThrowIfNull(nameof(groupSelector));
            businessCore.ThrowIfNull(nameof(businessCore));
            layoutSelector.ThrowIfNull(nameof(layoutSelector));

            _businessCore = businessCore;
            // Read before any handlers are attached; it is only used to look up the probe
            // positioning for this group.
            var currentGroup = groupSelector.Value as IInternalGroup;

            _groupSelector = groupSelector;
            // Must come before SetCurrentGroup and GetAvailableLayouts, which both depend on the
            // table.
            _supportedLayouts = BuildSupportedLayouts();
            // Binds the thickness-source, formation and data-source handlers of the group that is
            // current at construction.
            SetCurrentGroup();
            Layout = layoutSelector;

            var valueBuilderPool = ValueBuilderPool.Instance;
            var propertyBuilderPool = PropertyBuilderPool.Instance;

            // The probe positioning is filled through the ref argument; the next line and the skew
            // subscription assume it is set afterwards.
            businessCore.Mechanical.TryGetProbePositioning(currentGroup?.BusinessGroup, ref _probePositioning);
            _isProbeAlignedWithIndexAxis = IsProbeAlignedWithIndexAxis(_probePositioning.Skew.Value);

            // The group-mode property must exist before GetAvailableLayouts runs, because that
            // method reads LayoutGroupMode.Value.
            InitializeLayoutGroupMode(out _layoutGroupMode, out _layoutGroupModes, modelSetup.GeneralDisplay.LayoutGroupMode.Convert());

            _availableLayouts = new LocalObservableList<LayoutType>();
            // The initial list uses the skew alignment computed above and the business core's
            // current state.
            _availableLayouts.AddRange(GetAvailableLayouts(_businessCore.CurrentState));

            _layoutId = modelSetup.GeneralDisplay.CurrentLayout.Convert();

            // The getter and setter delegates make _layoutId the single store; setting the value
            // goes through SetLayouId. _updateLayoutByTechnology is still false here, so any set
            // made while building is not recorded.
            var layoutIdValue = ValueBuilderPool.Instance
                                                .GetChoiceValueBuilderInstance<LayoutType>()
                                                .SetAvailableItemsExternal(_availableLayouts)
                                                .SetValue(() => _layoutId, SetLayouId)
                                                .BuildResult();
            // Any change of the layout value is pushed to the layout selector through
            // UpdateLayoutSelector.
            layoutIdValue.ValueChanged += OnLayoutIdValueChanged;

            _layoutIdProperty = PropertyBuilderPool.Instance
                                                   .GetChoicePropertyBuilderInstance<LayoutType>()
                                                   .SetSourceValue(layoutIdValue)
                                                   .BuildResult(nameof(Layout));
            _layoutIdProperty.UpdateDebugInformation(GetType().FullName, ".ctor");
            // In Joined mode, this handler may switch the group when the chosen layout does not
            // support the current group.
            _layoutIdProperty.PropertyChanged += LayoutIdProperty_PropertyChanged;

            var currentScreenModeValue = valueBuilderPool
                                         .GetChoiceValueBuilderInstance<LayoutScreenMode>(DiagnosticSingleton.HandlePropertyLogging)
                                         .SetValue(modelSetup.GeneralDisplay.LayoutScreenMode.Convert())
                                         .SetAvailableItemsLocal(Enum.GetValues(typeof(LayoutScreenMode)).Cast<LayoutScreenMode>())
                                         .BuildResult();
            _layoutScreenMode = propertyBuilderPool.GetChoicePropertyBuilderInstance<LayoutScreenMode>(DiagnosticSingleton.HandlePropertyLogging)
                                                    .SetSourceValue(currentScreenModeValue)
                                                    .BuildResult(nameof(LayoutScreenMode) + "_Property");
            // From here on, layout changes made through SetLayouId are recorded per technology.
            _updateLayoutByTechnology = true;
            _layoutSelectionByTechnology = new LayoutByTechnology();

            // Seeds the memory with the layout loaded from setup, for the current group's
            // technology and group mode.
            _layoutSelectionByTechnology.SetCurrentLayout(_layoutId,
                                                          _groupSelector.Value.GroupTechnology.Value,
                                                          LayoutGroupMode.Value);

            LayoutGroupMode.PropertyChanged += OnLayoutGroupModePropertyChanged;
            groupSelector.PropertyChanged += OnCurrentGroupChanged;
            groupSelector.AvailableValues.CollectionChanged += OnGroupQuantityChanged;
            _probePositioning.Skew.ValueChanged += OnSkewAngleValueChanged;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unsubscribes every handler attached by this class and disposes the observables it built;
        /// the injected layout selector is not disposed here.
        /// </summary>
        public void Dispose()
        {
            LayoutGroupMode.PropertyChanged -= OnLayoutGroupModePropertyChanged;
            // The per-group sources can be null when the group had none, so they are only
            // unsubscribed when bound.
            if (_thicknessSource != null)
            {
                _thicknessSource.PropertyChanged -= OnThicknessSourcePropertyChanged;
            }
            if (_dataSourceType != null)
            {
                _dataSourceType.PropertyChanged -= OnDataSourceTypePropertyChanged;
            }
            if (_formationSettings != null)
            {
                _formationSettings.IsGateEnabledChanged -= OnGateEnabledChanged;
            }
            _groupSelector.PropertyChanged -= OnCurrentGroupChanged;
            _groupSelector.AvailableValues.CollectionChanged -= OnGroupQuantityChanged;
            _probePositioning.Skew.ValueChanged -= OnSkewAngleValueChanged;
            _layoutIdProperty.PropertyChanged -= LayoutIdProperty_PropertyChanged;
            _layoutIdProperty?.Dispose();
            _availableLayouts?.Dispose();
            _layoutGroupModes?.Dispose();
            _layoutGroupMode?.Dispose();
            _layoutScreenMode?.Dispose();
        }

        #endregion

        #region Other Methods

        /// <summary>
        /// Refreshes the available layouts for the state being entered, because availability
        /// depends on the state passed to LayoutDefinition.IsAvailable.
        /// </summary>
        public void OnStateChanging(State newState)
        {
            UpdateLayoutList(newState);
        }

        /// <summary>
        /// Rebinds the per-group handlers to the group now selected; a null group, or a group that
        /// is not an IInternalGroup, leaves all three unbound.
        /// </summary>
        private void SetCurrentGroup()
        {
            var group = _groupSelector.Value as IInternalGroup;
            SetThicknessSource(group?.ThicknessSource);
            SetFormationSettings(group?.InternalFormationSettings);
            SetDataSource(group?.DataSource);
        }

        /// <summary>
        /// Only value changes in Joined mode matter. If the new layout does not support the current
        /// group's connector technology, the group moves to the first available group that supports
        /// it. The flag around the assignment tells OnCurrentGroupChanged not to restore a
        /// remembered layout over the user's choice.
        /// </summary>
        private void LayoutIdProperty_PropertyChanged(object sender,
                                                      PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals(nameof(IValueProperty<LayoutType>.Value)))
            {
                return;
            }
            if (LayoutGroupMode.Value != Display.LayoutGroupMode.Joined)
            {
                return;
            }
            if (_willRestoreGroup)
            {
                // Let the last change be defined by groups
                return;
            }

            // A layout missing from the table has no technology list to check, so the group is
            // left as is.
            if (!_supportedLayouts.TryGetValue(_layoutIdProperty.Value, out var layoutDefinition))
            {
                return;
            }
            if (!layoutDefinition.SupportedTechnologies
                                 .Contains(_groupSelector.Value.ConnectorTechnology))
            {
                _isChangingGroupBecauseLayoutNotSupported = true;
                _groupSelector.Value = _groupSelector.AvailableValues
                                                     .FirstOrDefault(g => layoutDefinition.SupportedTechnologies.Contains(g.ConnectorTechnology));
                _isChangingGroupBecauseLayoutNotSupported = false;
            }
        }

        /// <summary>
        /// Joined mode only. The layout is kept if it already supports the current group's
        /// connector technology. Otherwise the layout remembered for that technology is used when
        /// it is listed and supported, and failing that the first supported layout in list order.
        /// If none qualifies, the layout stays unchanged.
        /// </summary>
        private void UpdateLayoutOnGroupChanged()
        {
            if (LayoutGroupMode.Value != Display.LayoutGroupMode.Joined)
            {
                return;
            }

            var currentTechnology = _groupSelector.Value.ConnectorTechnology;
            if (!_supportedLayouts.TryGetValue(_layoutIdProperty.Value, out var currentLayoutDefinition))
            {
                return;
            }
            if (currentLayoutDefinition.SupportedTechnologies.Contains(currentTechnology))
            {
                return;
            }

            var previousLayoutByTechnology = _layoutSelectionByTechnology.GetCurrentLayout(currentTechnology,
                                                                                           LayoutGroupMode.Value);
            if (_layoutIdProperty.AvailableValues.Contains(previousLayoutByTechnology)
                    && IsLayoutSupported(previousLayoutByTechnology, currentTechnology))
            {
                _layoutIdProperty.Value = previousLayoutByTechnology;
                return;
            }

            foreach (var layout in _layoutIdProperty.AvailableValues)
            {
                if (IsLayoutSupported(layout, currentTechnology))
                {
                    _layoutIdProperty.Value = layout;
                    return;
                }
            }
        }

        /// <summary>
        /// Builds the group-mode choice on a local list of the allowed modes. The property is made
        /// externally read-only according to
        /// StateMachineAccessor.Instance.NotInAnalysisNorAcquisition.
        /// </summary>
        private void InitializeLayoutGroupMode(out ChoiceProperty<LayoutGroupMode> layoutScreenModeProperty,
                                               out LocalObservableList<LayoutGroupMode> layoutScreenModeList,
                                               LayoutGroupMode initialGroupModeValue)
        {
            layoutScreenModeList = new LocalObservableList<LayoutGroupMode>(GetAvailableGroupModes());
            var layoutGroupModeValue = ValueBuilderPool.Instance
                                                       .GetChoiceValueBuilderInstance<LayoutGroupMode>(DiagnosticSingleton.HandlePropertyLogging)
                                                       .SetValue(initialGroupModeValue)
                                                       .SetAvailableItemsExternal(layoutScreenModeList)
                                                       .BuildResult();
            layoutScreenModeProperty = PropertyBuilderPool.Instance
                                                          .GetChoicePropertyBuilderInstance<LayoutGroupMode>(DiagnosticSingleton.HandlePropertyLogging)
                                                          .SetSourceValue(layoutGroupModeValue)
                                                          .SetExternalReadOnly(StateMachineAccessor.Instance.NotInAnalysisNorAcquisition)
                                                          .BuildResult(nameof(LayoutGroupMode) + "_Property");

            layoutScreenModeProperty.UpdateDebugInformation(GetType().FullName, nameof(InitializeLayoutGroupMode));
        }

        private void OnLayoutIdValueChanged(object sender,
                                            EventArgs e)
        {
            UpdateLayoutSelector();
        }

        /// <summary>
        /// Pairs with DetachFromBusiness: it re-adds the skew and group handlers that
        /// DetachFromBusiness removes.
        /// </summary>
        internal void AttachToBusiness()
        {
            _probePositioning.Skew.ValueChanged += OnSkewAngleValueChanged;
            _groupSelector.PropertyChanged += OnCurrentGroupChanged;
        }

        internal void DetachFromBusiness()
        {
            _probePositioning.Skew.ValueChanged -= OnSkewAngleValueChanged;
            _groupSelector.PropertyChanged -= OnCurrentGroupChanged;
            // Also deactivates the selected layout, if one is selected.
            Layout.Selected.Value?.Deactivate();
        }

        /// <summary>
        /// Applies a saved setup. The group mode is set first because the available list depends on
        /// it. LayoutConditionChanged then picks the saved layout or its fallback, the memory is
        /// updated only when the saved layout was actually taken, and the underlying choice value
        /// is finally set to the saved layout.
        /// </summary>
        internal void ApplySetup(ModelSetup setup)
        {
            LayoutGroupMode.Value = setup.GeneralDisplay.LayoutGroupMode.Convert();
            LayoutConditionChanged(setup.GeneralDisplay.CurrentLayout.Convert());

            var layoutType = setup.GeneralDisplay.CurrentLayout.Convert();
            // _layoutId equals the saved layout here only if LayoutConditionChanged selected it or
            // it was already current; a fallback is not recorded under the saved layout's
            // technology.
            if (layoutType == _layoutId)
            {
                _layoutSelectionByTechnology.SetCurrentLayout(layoutType,
                                                              _groupSelector.Value.GroupTechnology.Value,
                                                              LayoutGroupMode.Value);
            }

            _layoutIdProperty.ChoiceValue.Value = layoutType;
            LayoutScreenMode.Value = setup.GeneralDisplay.LayoutScreenMode.Convert();
        }

        internal void UpdateLayoutSelector()
        {
            Layout.ChangeLayout(_layoutId);
        }

        /// <summary>
        /// Nothing is replayed while the selected layout is hidden. In Separate mode all data is
        /// replayed before the current-cursor replay; in Joined mode only the current-cursor replay
        /// runs.
        /// </summary>
        public void PlaybackDataAfterCurrentGroupChange(IPlaybackCommandManager playbackCommandManager)
        {
            if (!Layout.Selected.Value.IsVisible)
            {
                return;
            }

            if (_layoutGroupMode.Value == Display.LayoutGroupMode.Separate)
            {
                playbackCommandManager.PlayAll();
            }
            // Play gates of the current group
            playbackCommandManager.PlayAtCurrentDataCursor();
        }

        /// <summary>
        /// The swap is done with recording disabled, so any layout change it triggers is not stored
        /// as the technology's preferred layout.
        /// </summary>
        private void UpdateLayoutList(State state)
        {
            var availableLayouts = GetAvailableLayouts(state);

            using (GetDisableUpdateOnLayoutTechnologyScopeWrapper())
            {
                _availableLayouts.Swap(availableLayouts);
            }
        }

        /// <summary>
        /// Returns an empty list when no group is selected. In Joined mode the result is the union
        /// over all groups, with no duplicates; in Separate mode it covers only the current group.
        /// </summary>
        private IEnumerable<LayoutType> GetAvailableLayouts(State state)
        {
            var availableLayouts = new List<LayoutType>();
            if (_groupSelector?.Value == null)
            {
                return availableLayouts;
            }

            if (LayoutGroupMode.Value == Display.LayoutGroupMode.Joined)
            {
                foreach (var group in _groupSelector.AvailableValues)
                {
                    FillAvailableLayoutsFromGroup(group, availableLayouts, state);
                }
            }
            else
            {
                // In Joined mode the first group's entries come first, then new entries from later
                // groups, each in the enumeration order of _supportedLayouts.
                FillAvailableLayoutsFromGroup(_groupSelector?.Value, availableLayouts, state);
            }
            return availableLayouts;
        }

        /// <summary>
        /// Adds each table layout that LayoutDefinition.IsAvailable accepts for this group and is
        /// not already in the list, so calling it for several groups builds a union.
        /// </summary>
        private void FillAvailableLayoutsFromGroup(IGroup group,
                                                   ICollection<LayoutType> availableLayouts,
                                                   State state)
        {
            // When the conventional formation uses the ZScanLike technique, the three gate and
            // group-combination conditions below are all forced to false for this group.
            bool ysiScanFormationInPhasedArrayMode = group.FormationSettings.Conventional?.Value?.InspectionTechnique.Value == InspectionTechnique.ZScanLike;
            bool gateEnabledOnAnyPaGroup = !ysiScanFormationInPhasedArrayMode && IsAnyGateEnabledOnAnyPhasedArrayGroup();
            bool containAtLeastOnePaAndOneUtGroup = !ysiScanFormationInPhasedArrayMode && IsAtLeastOnePaAndOneUtGroup();
            var gateEnabledOnCurrentGroup = !ysiScanFormationInPhasedArrayMode && IsAnyGateEnabledOnCurrentGroup(group);

            foreach (var layoutDefinitionPair in _supportedLayouts)
            {
                if (!availableLayouts.Contains(layoutDefinitionPair.Value.LayoutType) &&
                        layoutDefinitionPair.Value.IsAvailable(group.GroupTechnology.Value,
                                                               LayoutGroupMode.Value,
                                                               gateEnabledOnCurrentGroup,
                                                               _isProbeAlignedWithIndexAxis,
                                                               gateEnabledOnAnyPaGroup,
                                                               containAtLeastOnePaAndOneUtGroup,
                                                               group.DataSource.Value,
                                                               state))
                {
                    availableLayouts.Add(layoutDefinitionPair.Value.LayoutType);
                }
            }
        }

        /// <summary>
        /// Rebuilds the available list, reassigns the original group if asked, then selects a
        /// layout. The requested layout is selected if it is available and differs from the layout
        /// read before the refresh. If it is unavailable but in the table, its fallback is
        /// selected. Otherwise nothing is set. Returns true whenever the layout property was
        /// assigned.
        /// </summary>
        private bool LayoutConditionChanged(LayoutType layout,
                                            bool restoreInitialGroup = false)
        {
            var currentLayout = _layoutIdProperty.Value;
            var initialGroup = _groupSelector.Value;

            // _willRestoreGroup is true only during the refresh, and only when restoring was
            // requested; the wrapper resets it to false afterwards.
            using (new ScopeWrapper(() => _willRestoreGroup = restoreInitialGroup,
                                    () => _willRestoreGroup = false))
            {
                UpdateLayoutList(_businessCore.CurrentState);
            }

            if (restoreInitialGroup)
            {
                // Puts back the group captured before the refresh, in case something during the
                // refresh changed the selection.
                _groupSelector.Value = initialGroup;
            }

            if (_availableLayouts.Contains(layout)
                && currentLayout != layout)
            {
                _layoutIdProperty.Value = layout;
                return true;
            }

            // Example: if LayoutNoZoom is requested but not available, the table gives
            // AnalysisLayout as its fallback, and that is assigned even if it is already current.
            if (!_availableLayouts.Contains(layout)
                && _supportedLayouts.ContainsKey(layout))
            {
                _layoutIdProperty.Value = _supportedLayouts[layout].FallbackLayout;
                return true;
            }
            // Reached when the requested layout is already current and available, or when it is
            // not in the table at all.
            return false;
        }

        /// <summary>
        /// True when the skew is an odd multiple of 90 degrees within 1e-6: 90, 270 and -90 give a
        /// remainder of 0 (or -0 for -90, which Abs handles), while 0 and 180 give ±90 and return
        /// false.
        /// </summary>
        private static bool IsProbeAlignedWithIndexAxis(double skew)
        {
            return Math.Abs((skew - 90) % 180) < 1.0E-6;
        }

        private static bool IsAnyGateEnabledOnCurrentGroup(IGroup group)
        {
            return GateHelper.IsAnyGateEnabledOnGroup(group);
        }

        /// <summary>
        /// True if any phased-array group among all available groups, not only the current one, has
        /// an enabled gate.
        /// </summary>
        private bool IsAnyGateEnabledOnAnyPhasedArrayGroup()
        {
            if (_groupSelector == null)
            {
                return false;
            }
            foreach (var group in _groupSelector.AvailableValues)
            {
                if (group.GroupTechnology.Value == Technology.PhasedArray
                        && GateHelper.IsAnyGateEnabledOnGroup(group))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// True only when the groups include at least one PhasedArray and at least one Conventional
        /// group; groups of any other technology are ignored.
        /// </summary>
        private bool IsAtLeastOnePaAndOneUtGroup()
        {
            if (_groupSelector == null)
            {
                return false;
            }
            bool paFound = false;
            bool utFound = false;
            foreach (var group in _groupSelector.AvailableValues)
            {
                if (group.GroupTechnology.Value == Technology.PhasedArray)
                {
                    paFound = true;
                }
                if (group.GroupTechnology.Value == Technology.Conventional)
                {
                    utFound = true;
                }
            }
            return paFound && utFound;
        }

        /// <summary>
        /// False for a layout that is not in the table.
        /// </summary>
        private bool IsLayoutSupported(LayoutType layoutId,
                                       Technology technology)
        {
            return _supportedLayouts.TryGetValue(layoutId, out var layoutDefinition)
                   && layoutDefinition.SupportedTechnologies.Contains(technology);
        }

        /// <summary>
        /// Setter delegate of the layout choice value. The layout is always stored. It is recorded
        /// for the current group's technology and group mode only while recording is enabled and
        /// the layout supports that technology.
        /// </summary>
        private void SetLayouId(LayoutType layoutId)
        {
            _layoutId = layoutId;
            if (_updateLayoutByTechnology)
            {
                var currentTechnology = _groupSelector.Value.GroupTechnology.Value;
                if (IsLayoutSupported(layoutId, currentTechnology))
                {
                    _layoutSelectionByTechnology.SetCurrentLayout(layoutId,
                                                                  currentTechnology,
                                                                  LayoutGroupMode.Value);
                }
            }
        }

        /// <summary>
        /// Moves the value-changed subscription from the previous thickness source to the new one;
        /// passing null just drops the old subscription.
        /// </summary>
        private void SetThicknessSource(IChoiceProperty<IThicknessSource> thicknessSource)
        {
            if (_thicknessSource != null)
            {
                _thicknessSource.PropertyChanged -= OnThicknessSourcePropertyChanged;
            }
            _thicknessSource = thicknessSource;
            if (_thicknessSource != null)
            {
                _thicknessSource.PropertyChanged += OnThicknessSourcePropertyChanged;
            }
        }

        /// <summary>
        /// Same subscription swap for the gate-enabled notification of the formation settings.
        /// </summary>
        private void SetFormationSettings(IInternalFormationSettings formationSettings)
        {
            if (_formationSettings != null)
            {
                _formationSettings.IsGateEnabledChanged -= OnGateEnabledChanged;
            }
            _formationSettings = formationSettings;
            if (_formationSettings != null)
            {
                _formationSettings.IsGateEnabledChanged += OnGateEnabledChanged;
            }
        }

        /// <summary>
        /// Same subscription swap for the data-source choice; its value changes re-run the layout
        /// conditions.
        /// </summary>
        private void SetDataSource(IChoiceProperty<DataSourceType> dataSourceType)
        {
            if (_dataSourceType != null)
            {
                _dataSourceType.PropertyChanged -= OnDataSourceTypePropertyChanged;
            }
            _dataSourceType = dataSourceType;
            if (_dataSourceType != null)
            {
                _dataSourceType.PropertyChanged += OnDataSourceTypePropertyChanged;
            }
        }

        /// <summary>
        /// Each entry gives the layout, its fallback, the technologies it supports, the group mode
        /// it belongs to and five flags read by LayoutDefinition. BothCscansSingleRecordSync,
        /// CscanATopX and CscanATopXCW fall back to themselves, so an unavailable one stays
        /// requested.
        /// </summary>
        private static Dictionary<LayoutType, LayoutDefinition> BuildSupportedLayouts()
        {
            var paTechnology = new[] { Technology.PhasedArray };
            var utTechnology = new[] { Technology.Conventional };
            var paUtTechnology = new[]
            {
                Technology.PhasedArray,
                Technology.Conventional
            };
            // Contains only NonConventionalGate.
            var phasedArrayAndNCG = new[] { Technology.NonConventionalGate };
            // Same members as paUtTechnology, in the other order.
            var utPaTechnology = new[]
            {
                Technology.Conventional,
                Technology.PhasedArray
            };
            return new Dictionary<LayoutType, LayoutDefinition>
            {
                // BothCscansSingleRecordSync
                {LayoutType.BothCscansSingleRecordSync, new LayoutDefinition(LayoutType.BothCscansSingleRecordSync, LayoutType.BothCscansSingleRecordSync, utPaTechnology, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // SingleUtCscan
                {LayoutType.SingleUtCscan, new LayoutDefinition(LayoutType.SingleUtCscan, LayoutType.BothCscansSingleRecordSync, utTechnology, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // SingleUtCscanWithRuler
                {LayoutType.SingleUtCscanWithRuler, new LayoutDefinition(LayoutType.SingleUtCscanWithRuler, LayoutType.BothCscansSingleRecordSync, utTechnology, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // SingleUtCscanFullTies
                {LayoutType.SingleUtCscanFullTies, new LayoutDefinition(LayoutType.SingleUtCscanFullTies, LayoutType.BothCscansSingleRecordSync, utPaTechnology, Display.LayoutGroupMode.Separate, true, false, false, false, false) },
                // SingleUtCscanPartialTies
                {LayoutType.SingleUtCscanPartialTies, new LayoutDefinition(LayoutType.SingleUtCscanPartialTies, LayoutType.BothCscansSingleRecordSync, utPaTechnology, Display.LayoutGroupMode.Separate, true, false, false, false, false) },
                // SingleUtCscanFullTiesWithRuler
                {LayoutType.SingleUtCscanFullTiesWithRuler, new LayoutDefinition(LayoutType.SingleUtCscanFullTiesWithRuler, LayoutType.BothCscansSingleRecordSync, utPaTechnology, Display.LayoutGroupMode.Separate, true, false, false, false, false) },
                // AnalysisLayout
                {LayoutType.AnalysisLayout, new LayoutDefinition(LayoutType.AnalysisLayout, LayoutType.BothCscansSingleRecordSync, paTechnology, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // LayoutNoZoom
                {LayoutType.LayoutNoZoom, new LayoutDefinition(LayoutType.LayoutNoZoom, LayoutType.AnalysisLayout, paTechnology, Display.LayoutGroupMode.Separate, false, false, false, false, true) },
                // LayoutCscanViewOnly
                {LayoutType.LayoutCscanViewOnly, new LayoutDefinition(LayoutType.LayoutCscanViewOnly, LayoutType.AnalysisLayout, paTechnology, Display.LayoutGroupMode.Separate, true, false, false, false, false) },
                // LayoutBscanView
                {LayoutType.LayoutBscanView, new LayoutDefinition(LayoutType.LayoutBscanView, LayoutType.BothCscansSingleRecordSync, utTechnology, Display.LayoutGroupMode.Separate, true, false, false, false, false) },
                // LayoutBigAscanView
                {LayoutType.LayoutBigAscanView, new LayoutDefinition(LayoutType.LayoutBigAscanView, LayoutType.AnalysisLayout, paTechnology, Display.LayoutGroupMode.Separate, true, false, false, false, true) },

                // CscanATopX
                {LayoutType.CscanATopX, new LayoutDefinition(LayoutType.CscanATopX, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // CscanASideZ
                {LayoutType.CscanASideZ, new LayoutDefinition(LayoutType.CscanASideZ, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // CscanAFrontY
                {LayoutType.CscanAFrontY, new LayoutDefinition(LayoutType.CscanAFrontY, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // LayoutViewOnlyBothAScans
                {LayoutType.LayoutViewOnlyBothAScans, new LayoutDefinition(LayoutType.LayoutViewOnlyBothAScans, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // LayoutAscanViewOnlyWithoutText
                {LayoutType.LayoutAscanViewOnlyWithoutText, new LayoutDefinition(LayoutType.LayoutAscanViewOnlyWithoutText, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // LayoutAscanViewOnlyWithText
                {LayoutType.LayoutAscanViewOnlyWithText, new LayoutDefinition(LayoutType.LayoutAscanViewOnlyWithText, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },
                // LayoutCalibAScanView
                {LayoutType.LayoutCalibAScanView, new LayoutDefinition(LayoutType.LayoutCalibAScanView, LayoutType.CscanATopX, phasedArrayAndNCG, Display.LayoutGroupMode.Separate, false, false, false, false, false) },

                // AnalysisLayoutJoined
                {LayoutType.AnalysisLayoutJoined, new LayoutDefinition(LayoutType.AnalysisLayoutJoined, LayoutType.BothCscansSingleRecordSync, paTechnology, Display.LayoutGroupMode.Joined, false, false, false, false, false) },
                // AnalysisLayoutJoinedWithRuler
                {LayoutType.AnalysisLayoutJoinedWithRuler, new LayoutDefinition(LayoutType.AnalysisLayoutJoinedWithRuler, LayoutType.BothCscansSingleRecordSync, utTechnology, Display.LayoutGroupMode.Joined, false, false, false, false, false) },
                // AnalysisLayoutFullScreenJoined
                {LayoutType.AnalysisLayoutFullScreenJoined, new LayoutDefinition(LayoutType.AnalysisLayoutFullScreenJoined, LayoutType.BothCscansSingleRecordSync, paUtTechnology, Display.LayoutGroupMode.Joined, false, false, true, true, false) },
                // BothCscansSingleRecordSyncJoined
                {LayoutType.BothCscansSingleRecordSyncJoined, new LayoutDefinition(LayoutType.BothCscansSingleRecordSyncJoined, LayoutType.BothCscansSingleRecordSync, paUtTechnology, Display.LayoutGroupMode.Joined, false, false, false, true, false) },
                // BothCscansSingleRecordSyncFullTiesJoined
                {LayoutType.BothCscansSingleRecordSyncFullTiesJoined, new LayoutDefinition(LayoutType.BothCscansSingleRecordSyncFullTiesJoined, LayoutType.AnalysisLayoutJoined, paTechnology, Display.LayoutGroupMode.Joined, false, false, true, false, false) },

                // CscanATopXCW
                {LayoutType.CscanATopXCW, new LayoutDefinition(LayoutType.CscanATopXCW, LayoutType.CscanATopXCW, phasedArrayAndNCG, Display.LayoutGroupMode.Joined, false, false, false, false, false) },
                // CscanASideZCW
                {LayoutType.CscanASideZCW, new LayoutDefinition(LayoutType.CscanASideZCW, LayoutType.CscanATopXCW, phasedArrayAndNCG, Display.LayoutGroupMode.Joined, false, false, false, false, false) },
                // CscanAFrontYCW
                {LayoutType.CscanAFrontYCW, new LayoutDefinition(LayoutType.CscanAFrontYCW, LayoutType.CscanATopXCW, phasedArrayAndNCG, Display.LayoutGroupMode.Joined, false, false, false, false, false) }
            };
        }

        /// <summary>
        /// When the group mode changes, the layout remembered for the current technology under the
        /// new mode is applied, or its fallback.
        /// </summary>
        private void OnLayoutGroupModePropertyChanged(object sender,
                                                      PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IValueProperty<LayoutType>.Value))
            {
                return;
            }
            SetLayoutByTechnology();
        }

        /// <summary>
        /// The thickness source can change layout availability, so the current layout is
        /// re-checked. Recording is disabled, so a fallback picked here is not remembered as the
        /// technology's layout.
        /// </summary>
        private void OnThicknessSourcePropertyChanged(object sender,
                                                      PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IValueProperty<ThicknessSourceType>.Value))
            {
                return;
            }

            using (GetDisableUpdateOnLayoutTechnologyScopeWrapper())
            {
                LayoutConditionChanged(_layoutId);
            }
        }

        /// <summary>
        /// The data source is passed to IsAvailable, so a change re-checks the current layout the
        /// same way, without recording.
        /// </summary>
        private void OnDataSourceTypePropertyChanged(object sender,
                                                     PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IValueProperty<DataSourceType>.Value))
            {
                return;
            }

            using (GetDisableUpdateOnLayoutTechnologyScopeWrapper())
            {
                LayoutConditionChanged(_layoutId);
            }
        }

        private void OnGateEnabledChanged()
        {
            UpdateLayoutIfCscansCountChanged();
        }

        /// <summary>
        /// Only Joined layouts are asked to react to a gate being enabled or disabled; in Separate
        /// mode the event is ignored.
        /// </summary>
        private void UpdateLayoutIfCscansCountChanged()
        {
            if (_layoutGroupMode.Value == Display.LayoutGroupMode.Joined)
            {
                Layout.UpdateLayoutIfCscansCountChanged();
            }
        }

        /// <summary>
        /// Rebinds the per-group handlers, lets UpdateLayoutGroupMode drop Joined mode or adjust
        /// the layout, then decides whether to restore the remembered layout. In Joined mode the
        /// remembered layout is restored only when the current layout does not support the new
        /// group's technology. The step is skipped entirely when the group change came from
        /// LayoutIdProperty_PropertyChanged.
        /// </summary>
        private void OnCurrentGroupChanged(object sender,
                                           PropertyChangedEventArgs e)
        {
            if (e.PropertyName != nameof(IValueProperty<IGroup>.Value))
            {
                return;
            }

            SetCurrentGroup();

            UpdateLayoutGroupMode();

            // Short-circuit evaluation means SetLayoutByTechnology runs, and may change the
            // layout, only when the first two conditions hold.
            bool layoutChanged = !_isChangingGroupBecauseLayoutNotSupported &&
                                 (LayoutGroupMode.Value != Display.LayoutGroupMode.Joined ||
                                  !IsLayoutSupported(_layoutId, _groupSelector.Value.GroupTechnology.Value)) &&
                                 SetLayoutByTechnology();

            var currentLayout = Layout.Selected.Value;
            // If the layout did not change and the current one is activated and visible, only its
            // group is retargeted; any other case goes through a full ChangeLayout.
            if (!layoutChanged
                && currentLayout.IsActivated
                && currentLayout.IsVisible)
            {
                Layout.ChangeCurrentGroup();
                return;
            }
            UpdateLayoutSelector();
        }

        /// <summary>
        /// In Joined mode, switches to Separate when no table layout is available for the current
        /// group under Joined conditions, then lets UpdateLayoutOnGroupChanged pick a layout that
        /// supports the group. If the mode was just set to Separate, that call returns at once.
        /// </summary>
        private void UpdateLayoutGroupMode()
        {
            if (LayoutGroupMode.Value != Display.LayoutGroupMode.Joined)
                return;

            var gateEnabledOnAnyPaGroup = IsAnyGateEnabledOnAnyPhasedArrayGroup();
            // At least one layout can be shown in joined
            if (!_supportedLayouts.Any(x => x.Value.IsAvailable(_groupSelector.Value.GroupTechnology.Value,
                                                                LayoutGroupMode.Value,
                                                                IsAnyGateEnabledOnCurrentGroup(_groupSelector?.Value),
                                                                _isProbeAlignedWithIndexAxis,
                                                                gateEnabledOnAnyPaGroup,
                                                                IsAtLeastOnePaAndOneUtGroup(),
                                                                _groupSelector.Value.DataSource.Value,
                                                                _businessCore.CurrentState)))
            {
                LayoutGroupMode.Value = Display.LayoutGroupMode.Separate;
            }

            UpdateLayoutOnGroupChanged();
        }

        /// <summary>
        /// Looks up the layout remembered for the current group's technology and group mode, and
        /// applies it or its fallback; returns whether the layout property was assigned.
        /// </summary>
        private bool SetLayoutByTechnology()
        {
            LayoutType layout = _layoutSelectionByTechnology.GetCurrentLayout(_groupSelector.Value.GroupTechnology.Value,
                                                                              LayoutGroupMode.Value);
            return FallBackToValidLayoutIfNecessary(layout);
        }

        /// <summary>
        /// Recording is disabled so the restored or fallback layout is not stored as a new
        /// preference. restoreInitialGroup keeps the current group selected, and
        /// LayoutIdProperty_PropertyChanged does not switch it during the refresh.
        /// </summary>
        private bool FallBackToValidLayoutIfNecessary(LayoutType currentLayoutByTechnology)
        {
            bool isChanged;

            using (GetDisableUpdateOnLayoutTechnologyScopeWrapper())
            {
                isChanged = LayoutConditionChanged(currentLayoutByTechnology, restoreInitialGroup: true);
            }

            return isChanged;
        }

        /// <summary>
        /// Because the mode list is either [Separate] or [Separate, Joined], comparing lengths is
        /// enough. For example, when the groups drop from two to one, the list shrinks to
        /// [Separate].
        /// </summary>
        private void OnGroupQuantityChanged(object sender,
                                            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            LayoutGroupMode[] availableGroupModes = GetAvailableGroupModes();

            if (availableGroupModes.Length != _layoutGroupModes.Count)
            {
                _layoutGroupModes.Swap(availableGroupModes);
            }
        }

        /// <summary>
        /// Joined is offered only when there are at least two groups; with zero or one group only
        /// Separate is returned.
        /// </summary>
        private LayoutGroupMode[] GetAvailableGroupModes()
        {
            return _groupSelector.AvailableValues.Count <= 1
                ? new[] { Display.LayoutGroupMode.Separate }
                : new[]
                {
                    Display.LayoutGroupMode.Separate,
                    Display.LayoutGroupMode.Joined
                };
        }

        /// <summary>
        /// Reacts only when the skew crosses into or out of index-axis alignment, for example from
        /// 90 to 0, and then re-checks the current layout against the new availability.
        /// </summary>
        private void OnSkewAngleValueChanged(object sender,
                                             EventArgs e)
        {
            bool isProbeAlignedWithIndexAxis = IsProbeAlignedWithIndexAxis(_probePositioning.Skew.Value);
            if (isProbeAlignedWithIndexAxis == _isProbeAlignedWithIndexAxis)
            {
                return;
            }

            _isProbeAlignedWithIndexAxis = isProbeAlignedWithIndexAxis;
            LayoutConditionChanged(LayoutId.Value);
        }

        /// <summary>
        /// The flag value is captured when the wrapper is created and put back on dispose. This way
        /// nested scopes leave the flag as the outer scope set it, instead of forcing it back to
        /// true.
        /// </summary>
        private IDisposable GetDisableUpdateOnLayoutTechnologyScopeWrapper()
        {
            bool backupValue = _updateLayoutByTechnology;
            return new ScopeWrapper(() => _updateLayoutByTechnology = false,
                                    () => _updateLayoutByTechnology = backupValue);
        }
        #endregion
    }
}
