/*
 * Keeps a list of layouts and tracks which one is selected, exposing the selection as an
 * observable value plus id and name choice properties that switch layouts when set. Setting the id
 * or name picks an existing layout from the list, while ChangeLayout(LayoutType) builds a fresh
 * layout from a disposition and puts it in the selected layout's slot. Dispositions for the
 * multi-group layout types are built from the current groups' technology, beam index offset,
 * context count and gate state. Every switch deactivates the outgoing layout and reactivates the
 * new one only when ActivateOnSelection is set. The selected value is shared by the id and name
 * selectors, so both follow each layout change.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Lock;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Value.Presentation.Builder;
using Minoza.Model.Data;
using Minoza.Model.Display;
using Minoza.Model.Layout.Builders;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Playback;
using Minoza.Model.Setup.Layout;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Layout.Scans;

#endregion

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Owns the layouts in _layoutList and disposes them in Dispose, including the ones swapped in
    /// by ChangeLayout(LayoutType).
    /// </summary>
    internal sealed class LayoutSelector : IInternalLayoutSelector, ILayoutSelector, IDisposable
    {
        /// <summary>
        /// Order matters: the id and name choice items are projected from this list in the same
        /// order.
        /// </summary>
        private readonly List<IInternalLayout> _layoutList;
        private readonly NotificationLock _valueNotificationLock;
        private readonly NotificationLock _propertyNotificationLock;

        /// <summary>
        /// The single source of truth for the current layout; the read-only Selected property and
        /// both selectors read through it.
        /// </summary>
        private readonly BaseUtil.Net.Value.ObservableValue<IInternalLayout> _selectedValue;
        private readonly ValueProperty<IInternalLayout> _selectedProperty;

        private readonly IScanConfigurationFactory _scanConfigurationFactory;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly IInternalGroups _groups;
        private readonly Action _configureGlobalPipelineThings;
        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly IZoomCommand _zoomCommand;
        private readonly Func<bool> _showCursors;

        public IChoiceProperty<int> IdSelector => _idSelectorProperty;
        public IChoiceProperty<string> NameSelector => _nameSelectorProperty;
        public IReadOnlyValueProperty<ILayout> Selected => _selectedProperty;
        /// <summary>
        /// When false, a switch only deactivates the old layout and leaves the new one inactive
        /// until EnsureSelectionActivated is called.
        /// </summary>
        public bool ActivateOnSelection { get; set; }
        private readonly ChoiceValue<int> _idSelectorValue;
        private readonly ChoiceProperty<int> _idSelectorProperty;
        private readonly ChoiceValue<string> _nameSelectorValue;
        private readonly ChoiceProperty<string> _nameSelectorProperty;

        /// <summary>
        /// Remembers the type last passed to ChangeLayout(LayoutType), so
        /// UpdateLayoutIfCscansCountChanged can rebuild the same kind of layout from fresh group
        /// state.
        /// </summary>
        private LayoutType _layoutId;
        private readonly IMergedAxisUpdater _mergedAxisUpdater;

        public LayoutSelector(
            List<IInternalLayout> layoutList,
            IScanConfigurationFactory scanConfigurationFactory,
            IMergedAxisUpdater mergedAxisUpdater,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            IInternalGroups groups,
            IPlaybackCommandManager playbackCommandManager,
            IZoomCommand zoomCommand,
            Func<bool> showCursors,
            Action configureGlobalPipelineThings = null)
        {
            layoutList.ThrowIfNull(nameof(layoutList));
            scanConfigurationFactory.ThrowIfNull(nameof(scanConfigurationFactory));
            scanConfigurationFactory.ThrowIfNull(nameof(businessPipelineConfigurator));
            groups.ThrowIfNull(nameof(groups));
            zoomCommand.ThrowIfNull(nameof(zoomCommand));

            _layoutList = layoutList;
            _scanConfigurationFactory = scanConfigurationFactory;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _groups = groups;
            _configureGlobalPipelineThings = configureGlobalPipelineThings;
            _playbackCommandManager = playbackCommandManager;
            _zoomCommand = zoomCommand;
            _showCursors = showCursors;
            _mergedAxisUpdater = mergedAxisUpdater;

            ActivateOnSelection = false;

            // The locks must exist before the Build* calls below, because every value and property
            // builder is created against one of them.
            _valueNotificationLock = new NotificationLock(BaseUtil.Net.Utilities.ValueBuilderPool.Instance
                                                                 .NotificationLock);
            _propertyNotificationLock = new NotificationLock(BaseUtil.Net.Utilities.PropertyBuilderPool.Instance
                                                                    .NotificationLock);
            // BuildSelected runs first because the selector getters read Selected; it also takes
            // _layoutList.First(), so an empty list throws here.
            BuildSelected(out _selectedValue, out _selectedProperty);
            BuildIdSelector(out _idSelectorValue, out _idSelectorProperty);
            BuildNameSelector(out _nameSelectorValue, out _nameSelectorProperty);
        }

        public void Dispose()
        {
            // The notification locks are released before the values and properties built with
            // them, and the layouts are disposed last.
            _valueNotificationLock.Dispose();
            _propertyNotificationLock.Dispose();

            _selectedValue.Dispose();
            _selectedProperty.Dispose();
            _idSelectorValue.Dispose();
            _idSelectorProperty.Dispose();
            _nameSelectorValue.Dispose();
            _nameSelectorProperty.Dispose();

            // Disposes every layout in the list, not only the selected one, then empties the list.
            _layoutList.ForEach(layout => layout.Dispose());
            _layoutList.Clear();
        }

        /// <summary>
        /// Does nothing when no layout is selected or the selected one is already inactive, so it
        /// can be called repeatedly.
        /// </summary>
        public void EnsureSelectionDeactivated()
        {
            IInternalLayout layout = _selectedValue.Value;
            if (layout != null && layout.IsActivated)
            {
                layout.Deactivate();
            }
        }

        public void EnsureSelectionActivated()
        {
            IInternalLayout layout = _selectedValue.Value;
            if (layout != null && !layout.IsActivated)
            {
                // Activation clears the layout configuration and updates the merged scan axis, but
                // passes show: false.
                layout.Activate(clearConfiguration: true, show: false, updateMergedScanAxis: true);
            }
        }

        /// <summary>
        /// Rebuilds the selected slot with a new layout of the given type, built from the current
        /// group state, instead of choosing among existing layouts.
        /// </summary>
        public void ChangeLayout(LayoutType layoutId)
        {
            LayoutDisposition layoutDisposition = GetLayoutDisposition(layoutId);
            IInternalLayout layout = CreateLayoutFromDisposition(layoutDisposition);

            _layoutId = layoutId;

            // The index must be read before ChangeLayout, because afterwards the selected value
            // refers to the new layout, which is not yet in the list.
            int index = _layoutList.IndexOf(_selectedValue.Value);
            // The new layout is not in the list yet, so ChangeLayout disposes the outgoing layout
            // before selecting the new one.
            ChangeLayout(layout);
            _layoutList[index] = layout;
            // The choice items are swapped after the list slot is replaced, so the id and name
            // choices match the new list contents.
            _idSelectorValue.Items.Swap(_layoutList.Select(l => l.Id));
            _nameSelectorValue.Items.Swap(_layoutList.Select(l => l.Name));
        }

        public void ChangeCurrentGroup() { _selectedValue.Value.ChangeCurrentGroup();}

        /// <summary>
        /// Static so a layout can be built from a disposition without a selector: the disposition
        /// is converted to a LayoutRoot tree, which LayoutBuilder turns into a layout wired to the
        /// given services.
        /// </summary>
        public static IInternalLayout CreateLayoutFromDisposition(LayoutDisposition layoutDisposition,
            IScanConfigurationFactory scanConfigurationFactory, IMergedAxisUpdater mergedAxisUpdater,
            IBusinessPipelineConfigurator businessPipelineConfigurator, Action configureGlobalPipelineThings,
            IPlaybackCommandManager playbackCommandManager, IZoomCommand zoomCommand, Func<bool> showCursors)
        {
            var converter = new SetupLayoutDispositionConverter();
            LayoutRoot layoutRoot = converter.Convert(layoutDisposition);
            var builder = new LayoutBuilder(
                scanConfigurationFactory, mergedAxisUpdater, businessPipelineConfigurator, configureGlobalPipelineThings,
                playbackCommandManager, zoomCommand, showCursors);
            return builder.Build(layoutRoot);
        }

        /// <summary>
        /// Rebuilds the current layout type when the C-scans shown no longer match the gated
        /// phased-array groups. Both lists are sorted by group id before comparing, so order is
        /// ignored: C-scans for groups 2 and 1 give [1, 2]; if gated groups are 1, 2 and 3 the
        /// sequences differ and the layout is rebuilt. Nothing happens when the layout has no
        /// C-scans or when no phased-array group has an enabled gate.
        /// </summary>
        public void UpdateLayoutIfCscansCountChanged()
        {
            IReadOnlyList<ICScan> cscans = Selected.Value.GetScansOfType<ICScan>();
            if (cscans.Any())
            {
                List<uint> graphedGroups =
                    cscans.Select(x => x.GroupId.Value).OrderBy(groupId => groupId).ToList();
                List<uint> phasedArrayGatedGroupIds = GetOrderedPhasedArrayGroupIdsAndContextCountWithGates()
                    .Select(tuple => tuple.Item1)
                    .OrderBy(groupId => groupId)
                    .ToList();

                if (phasedArrayGatedGroupIds.Any() && !graphedGroups.SequenceEqual(phasedArrayGatedGroupIds))
                {
                    ChangeLayout(_layoutId);
                }
            }
        }

        private void BuildSelected(out BaseUtil.Net.Value.ObservableValue<IInternalLayout> selectedValue, out ValueProperty<IInternalLayout> selectedProperty)
        {
            using (BuilderUtils.CreateObservableValueBuilder(out ObservableValueBuilder<IInternalLayout> builder,
                _valueNotificationLock))
            {
                // The first layout in the list is selected initially.
                selectedValue = builder.Reset().SetValue(_layoutList.First()).BuildResult("Selected_Value");
            }

            using (BuilderUtils.CreateValuePropertyBuilder(out ValuePropertyBuilder<IInternalLayout> builder,
                _propertyNotificationLock))
            {
                // Read-only, so outside callers can observe the selection but can only change it
                // through the id or name selectors.
                selectedProperty = builder.Reset()
                                          .SetReadOnly(true)
                                          .SetSourceValue(selectedValue)
                                          .BuildResult("Selected_Property");
            }
        }

        private void BuildIdSelector(out ChoiceValue<int> choiceValue, out ChoiceProperty<int> choiceProperty)
        {
            using (BuilderUtils.CreateChoiceValueBuilder(out ChoiceValueBuilder<int> builder, _valueNotificationLock))
            {
                // Reading the choice returns the selected layout's id; setting it calls
                // ChangeLayout(int), which switches to the existing layout with that id.
                choiceValue = builder.Reset()
                                     .SetAvailableItemsLocal(_layoutList.Select(l => l.Id))
                                     .SetValue(() => Selected.Value.Id, ChangeLayout)
                                     .BuildResult("IdSelector_Value");
            }

            using (BuilderUtils.CreateChoicePropertyBuilder(out ChoicePropertyBuilder<int> builder,
                _propertyNotificationLock))
            {
                choiceProperty = builder.Reset().SetSourceValue(choiceValue).BuildResult("IdSelector_Property");
            }
        }

        private void BuildNameSelector(out ChoiceValue<string> choiceValue, out ChoiceProperty<string> choiceProperty)
        {
            using (BuilderUtils.CreateChoiceValueBuilder(out ChoiceValueBuilder<string> builder, _valueNotificationLock))
            {
                // Same pattern as the id selector, keyed by layout name and routed to
                // ChangeLayout(string).
                choiceValue = builder.Reset()
                                     .SetAvailableItemsLocal(_layoutList.Select(l => l.Name))
                                     .SetValue(() => Selected.Value.Name, ChangeLayout)
                                     .BuildResult("NameSelector_Value");
            }

            using (BuilderUtils.CreateChoicePropertyBuilder(out ChoicePropertyBuilder<string> builder,
                _propertyNotificationLock))
            {
                choiceProperty = builder.Reset().SetSourceValue(choiceValue).BuildResult("NameSelector_Property");
            }
        }

        private void ChangeLayout(int id)
        {
            // First throws when no layout has this id; with duplicate ids the earliest one in the
            // list wins.
            IInternalLayout match = _layoutList.First(layout => layout.Id == id);
            ChangeLayout(match);
        }

        private void ChangeLayout(string name)
        {
            // Same lookup rule as the id overload: throws on no match and takes the earliest
            // layout when names repeat.
            IInternalLayout match = _layoutList.First(layout => layout.Name == name);
            ChangeLayout(match);
        }

        /// <summary>
        /// Maps a layout type to its disposition. Some cases call a factory, some return a member
        /// directly, and the Multi cases pass in group ids computed from the current groups, so the
        /// result depends on group state at call time. Types without a case throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        private LayoutDisposition GetLayoutDisposition(LayoutType layoutId)
        {
            switch (layoutId)
            {
                case LayoutType.A:
                    return LayoutDispositionDatabase.CreateA(false);
                case LayoutType.B:
                    return LayoutDispositionDatabase.CreateB(false);
                case LayoutType.C:
                    return LayoutDispositionDatabase.CreateC(false);
                case LayoutType.R:
                    return LayoutDispositionDatabase.CreateR();
                case LayoutType.S:
                    return LayoutDispositionDatabase.CreateS();
                case LayoutType.AB:
                    return LayoutDispositionDatabase.CreateAB();
                case LayoutType.AC:
                    return LayoutDispositionDatabase.CreateAC(false);
                case LayoutType.AEnd:
                    return LayoutDispositionDatabase.CreateAEnd();
                case LayoutType.Empty:
                    return LayoutDispositionDatabase.CreateEmptyLayout();
                case LayoutType.AS:
                    return LayoutDispositionDatabase.CreateAS(false);
                case LayoutType.ABS:
                    return LayoutDispositionDatabase.CreateABS();
                case LayoutType.ACC:
                    return LayoutDispositionDatabase.CreateACC(false);
                case LayoutType.ACS:
                    return LayoutDispositionDatabase.CreateACS(false);
                case LayoutType.ABC:
                    return LayoutDispositionDatabase.CreateABC(false);
                case LayoutType.ABCS:
                    return LayoutDispositionDatabase.CreateABCS();
                case LayoutType.ACRS:
                    return LayoutDispositionDatabase.CreateACRS();
                case LayoutType.SensitivityCalibration:
                    return LayoutDispositionDatabase.SensitivityCalibration;
                case LayoutType.TFMEnd:
                    return LayoutDispositionDatabase.TotalFocusingMethodEnd;
                case LayoutType.TFMTop:
                    return LayoutDispositionDatabase.TotalFocusingMethodTop;
                case LayoutType.TFMSide:
                    return LayoutDispositionDatabase.TotalFocusingMethodSide;
                case LayoutType.TFMAEnd:
                    return LayoutDispositionDatabase.CreateTfmAEnd();
                case LayoutType.TFMSideEnd:
                    return LayoutDispositionDatabase.TotalFocusingMethodSideEnd;
                case LayoutType.TFMTopEnd:
                    return LayoutDispositionDatabase.TotalFocusingMethodTopEnd;
                case LayoutType.TFMTopSideEnd:
                    return LayoutDispositionDatabase.TotalFocusingMethodTopSideEnd;
                case LayoutType.MultiAS:
                    return LayoutDispositionDatabase.CreateMultiAS(GetOrderedPhasedArrayGroupIds(null, true));
                case LayoutType.MultiABS:
                    return LayoutDispositionDatabase.CreateMultiABS(GetOrderedPhasedArrayGroupIds(null, true),
                        GetGroupIdsForTechnology(Technology.GroupTechnologyUT));
                case LayoutType.MultiAB:
                    return LayoutDispositionDatabase.CreateMultiAB(
                        GetGroupIdsForTechnology(Technology.GroupTechnologyUT));
                case LayoutType.MultiABC:
                    // Splits the gated phased-array groups by adjusted beam index offset: offsets
                    // of zero or below go in the first list, positive offsets in the third.
                    // Offsets -4, 0 and 7 put the first two groups in the first list and the last
                    // group in the third.
                    return LayoutDispositionDatabase.CreateMultiABC(
                        GetOrderedPhasedArrayGroupIdsAndContextCount(offset => offset <= 0, true),
                        GetGroupIdsForTechnology(Technology.GroupTechnologyUT),
                        GetOrderedPhasedArrayGroupIdsAndContextCount(offset => offset > 0, true));
                case LayoutType.MultiACS:
                    return LayoutDispositionDatabase.CreateMultiACS(GetOrderedPhasedArrayGroupIds(null, true),
                        GetOrderedPhasedArrayGroupIdsAndContextCountWithGates());
                case LayoutType.MultiTFMEnd:
                    return LayoutDispositionDatabase.CreateMultiTFMEnd(GetFullMatrixCaptureGroupIds());
                case LayoutType.MultiTFMSideEnd:
                    return LayoutDispositionDatabase.CreateMultiTFMSideEnd(GetFullMatrixCaptureGroupIds());
                case LayoutType.MultiTFMTopEnd:
                    return LayoutDispositionDatabase.CreateMultiTFMTopEnd(GetFullMatrixCaptureGroupIds());

                default:
                    throw new ArgumentOutOfRangeException($"{nameof(layoutId)}", layoutId, "Unsupported layout id");
            }
        }

        private IReadOnlyList<uint> GetGroupIdsForTechnology(Technology technology)
        {
            // Groups are kept in enumeration order, without sorting.
            return _groups.Where(group => group.GroupTechnology.Value == technology).Select(group => group.ID).ToList();
        }

        /// <summary>
        /// Returns phased-array group ids sorted by ascending adjusted beam index offset, after
        /// optionally dropping groups with one context or fewer and groups whose offset fails the
        /// filter. A null filter keeps every group. Offsets 5, -3 and 0 give the order -3, 0, 5;
        /// OrderBy is stable, so groups with equal offsets keep their enumeration order.
        /// </summary>
        private IReadOnlyList<uint> GetOrderedPhasedArrayGroupIds(Predicate<double> beamIndexOffsetFilter = null, bool skipSingleContextGroup = false)
        {
            var groups = _groups.ToList();
            if (skipSingleContextGroup)
                groups = groups.Where(g => g.FormationSettings.Contexts.Value.Count > 1).ToList();
            return groups.Where(group => group.GroupTechnology.Value == Technology.GroupTechnologyPA)
                         .Select(group =>
                             new
                             {
                                 GroupId = group.ID,
                                 BeamIndexOffset = GetProbeSkewAdjustedFirstBeamIndexOffset(group)
                             })
                         .Where(groupAndOffset => beamIndexOffsetFilter?.Invoke(groupAndOffset.BeamIndexOffset) ?? true)
                         .OrderBy(groupAndOffset => groupAndOffset.BeamIndexOffset)
                         .Select(groupAndOffset => groupAndOffset.GroupId)
                         .ToList();
        }

        /// <summary>
        /// Like GetOrderedPhasedArrayGroupIds, but pairs each id with its context count and, when
        /// needOneGate is true, keeps only groups with at least one enabled gate; it does not drop
        /// single-context groups.
        /// </summary>
        private List<Tuple<uint, int>> GetOrderedPhasedArrayGroupIdsAndContextCount(Predicate<double> beamIndexOffsetFilter = null, bool needOneGate = false)
        {
            return _groups.Where(group => group.GroupTechnology.Value == Technology.GroupTechnologyPA)
                         .Where(group => !needOneGate || GateHelper.IsAnyGateEnabledOnGroup(group))
                         .Select(group =>
                             new
                             {
                                 GroupId = group.ID, 
                                 BeamIndexOffset = GetProbeSkewAdjustedFirstBeamIndexOffset(group),
                                 ContextCount = group.FormationSettings.Contexts.Value.Count
                             })
                         .Where(groupAndOffset => beamIndexOffsetFilter?.Invoke(groupAndOffset.BeamIndexOffset) ?? true)
                         .OrderBy(groupAndOffset => groupAndOffset.BeamIndexOffset)
                         .Select(groupAndOffset => new Tuple<uint, int>(groupAndOffset.GroupId, groupAndOffset.ContextCount))
                         .ToList();
        }

        /// <summary>
        /// Takes all phased-array groups with an enabled gate, sorted by adjusted offset, with no
        /// offset filter. UpdateLayoutIfCscansCountChanged compares against these ids, and MultiACS
        /// uses them.
        /// </summary>
        private List<Tuple<uint, int>> GetOrderedPhasedArrayGroupIdsAndContextCountWithGates()
        {
            return _groups.Where(group => group.GroupTechnology.Value == Technology.GroupTechnologyPA)
                         .Where(group => GateHelper.IsAnyGateEnabledOnGroup(group))
                         .OrderBy(GetProbeSkewAdjustedFirstBeamIndexOffset)
                         .Select(group => new Tuple<uint, int>(group.ID, group.FormationSettings.Contexts.Value.Count))
                         .ToList();
        }

        private IReadOnlyList<uint> GetFullMatrixCaptureGroupIds() { return GetGroupIdsForTechnology(Technology.GroupTechnologyTFM); }

        private IInternalLayout CreateLayoutFromDisposition(LayoutDisposition layoutDisposition)
        {
            return CreateLayoutFromDisposition(
                layoutDisposition, _scanConfigurationFactory, _mergedAxisUpdater, _businessPipelineConfigurator, _configureGlobalPipelineThings,
                _playbackCommandManager, _zoomCommand, _showCursors);
        }

        /// <summary>
        /// Shared by every switch path. The outgoing layout is deactivated first; it is disposed
        /// only when the incoming layout is not in the list, which is the rebuild case. Selecting a
        /// layout already in the list keeps the old one alive for later reuse.
        /// </summary>
        private void ChangeLayout(IInternalLayout layout)
        {
            EnsureSelectionDeactivated();
            if (!_layoutList.Contains(layout))
                _selectedValue.Value?.Dispose();
            _selectedValue.Value = layout;
            if (ActivateOnSelection)
                EnsureSelectionActivated();
        }
        
        private static double GetProbeSkewAdjustedFirstBeamIndexOffset(IGroup group)
        {
            // Only the first context's beam positioning is used; with no contexts or no
            // positioning the offset is treated as 0.
            var positioning = group.FormationSettings.Contexts.Value.FirstOrDefault()?.BeamPositioning;
            if (positioning == null)
                return 0;
            double offset = positioning.IndexOffset.Value;
            // Negated when the skew is inverted on the index axis, so offsets from differently
            // oriented probes sort on one scale: an index offset of 12 with inverted skew gives
            // -12.
            return SkewUtils.IsInvertedOnIndex(positioning.SkewRelativeToProbe.Value) ? -offset : offset;
        }
    }
}
