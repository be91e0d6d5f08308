/*
 * Represents one layout: a tree of scan nodes whose configurable scans are bound to configuration
 * and to a shared business pipeline when the layout is activated, and released when it is
 * deactivated. Activate, Show, Hide and Deactivate keep IsActivated and IsVisible in step: showing
 * activates first, deactivating also hides, and Activate, Deactivate, Show and Hide each return
 * early when already in their target state. Data is replayed through the playback manager only
 * while visible. Group ids of ICScan, IBScan and ITotalFocusingMethodScrollingScan scans are
 * pushed to the merged axis updater at construction, on activation and on a group change. The
 * zooming mode flag is fanned out to every IScan and IScanPlan.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Extensions;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;


namespace Minoza.Model.Layout
{
    internal sealed partial class Layout : IInternalLayout, ILayout, IDisposable
    {
        #region --- Fields ---

        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly IZoomCommand _zoomCommand;
        private readonly LayoutTree _treeProperty;
        /// <summary>
        /// Receives the group ids of the visible scan axes plus a current-group flag, recomputed by
        /// UpdateMergedScanAxis.
        /// </summary>
        private readonly IMergedAxisUpdater _mergedAxisUpdater;

        private ChoiceProperty<IScanNode> _currentScanChoice;

        /// <summary>
        /// Starts false. Each change is pushed to the scans' zoom settings by
        /// OnIsZoomingModeEnabledPropertyChanged.
        /// </summary>
        private readonly ValueProperty<bool> _isZoomingModeEnabledProperty;

        #endregion

        public event Action Activated;

        public int Id { get; }

        public string Name { get; }

        public bool IsActivated { get; private set; }

        /// <summary>
        /// Goes through GetScansOfType, so reading it throws InvalidOperationException while the
        /// tree has no root node.
        /// </summary>
        public bool ContainZoomableScan => GetScansOfType<IScanBase>()
            .Any(scan => scan.ContainZoomableAxis);

        public bool IsVisible { get; private set; }

        public ILayoutTree Tree => _treeProperty;

        public IChoiceProperty<IScanNode> CurrentScan => _currentScanChoice;

        public IScanConfigurationFactory ScanConfigurationFactory { get; }

        public IBusinessPipelineConfigurator BusinessPipelineConfigurator { get; }

        public Action ConfigureGlobalPipelineThings { get; }

        public IValueProperty<bool> IsZoomingModeEnabled => _isZoomingModeEnabledProperty;

        /// <summary>
        /// Only mergedAxisUpdater is checked for null. The pipeline configurator, the global action
        /// and the playback manager are tested at each use and may be null. UpdateMergedScanAxis
        /// reads scans through GetScansOfType, so the tree must already have a root node or
        /// construction throws.
        /// </summary>
        public Layout(int id, string name, LayoutTree tree,
                      IScanConfigurationFactory scanConfigurationFactory,
                      IMergedAxisUpdater mergedAxisUpdater,
                      IBusinessPipelineConfigurator businessPipelineConfigurator,
                      Action configureGlobalPipelineThings,
                      IPlaybackCommandManager playbackCommandManager,
                      IZoomCommand zoomCommand)
        {
            mergedAxisUpdater.ThrowIfNull(nameof(mergedAxisUpdater));

            _treeProperty = tree;
            _mergedAxisUpdater = mergedAxisUpdater;

            Id = id;
            Name = name;
            ScanConfigurationFactory = scanConfigurationFactory;
            BusinessPipelineConfigurator = businessPipelineConfigurator;
            ConfigureGlobalPipelineThings = configureGlobalPipelineThings;

            _playbackCommandManager = playbackCommandManager;
            _zoomCommand = zoomCommand;

            _isZoomingModeEnabledProperty = PropertiesUtils.CreateValueProperty(false);
            _isZoomingModeEnabledProperty.PropertyChanged += OnIsZoomingModeEnabledPropertyChanged;

            UpdateScanListFromTree();
            UpdateMergedScanAxis();
        }

        #region --- Public methods ---

        public IReadOnlyList<T> GetScansOfType<T>()
        {
            if (!IsTreeBuilt())
                throw new InvalidOperationException("Layout tree is not built, unable to find scans");

            // Nodes are filtered with IsScanOfType and then cast. An empty list is returned when
            // no node matches.
            return _treeProperty.ScanNodes.Where(node => node.IsScanOfType<T>()).Select(node => node.GetScanAsType<T>()).ToList();
        }

        public T GetScanOfTypeAndId<T>(int scanId)
        {
            if (!IsTreeBuilt())
                throw new InvalidOperationException("Layout tree is not built, unable to find scans");

            // First throws InvalidOperationException when no node of type T has this id.
            return _treeProperty.ScanNodes.First(node => node.IsScanOfType<T>() && node.Id == scanId).GetScanAsType<T>();
        }

        /// <summary>
        /// Order matters. The configuration is cleared, the merged axis is recomputed, each
        /// configurable scan is bound and adds its part to the pipeline, then the global step runs
        /// and the configuration is applied once for all scans. IsActivated is set before
        /// PlaybackData, which plays only if the layout is already visible, and before Activated is
        /// raised.
        /// </summary>
        public void Activate(bool clearConfiguration, bool show, bool updateMergedScanAxis = true)
        {
            if (IsActivated)
                return;

            if (clearConfiguration)
                BusinessPipelineConfigurator?.ClearConfiguration();

            if (updateMergedScanAxis)
                UpdateMergedScanAxis();
            foreach (var scan in GetScansOfType<IConfigurableScan>())
            {
                scan.BindToConfiguration(ScanConfigurationFactory);
                if (BusinessPipelineConfigurator != null)
                    scan.ConfigurePipeline(BusinessPipelineConfigurator);
            }

            if (BusinessPipelineConfigurator != null)
            {
                ConfigureGlobalPipelineThings?.Invoke();
                BusinessPipelineConfigurator.ApplyConfiguration();
            }

            IsActivated = true;

            PlaybackData();

            Activated?.Invoke();

            // Show now sees IsActivated as true, so it does not re-enter Activate.
            if (show)
                Show();
        }

        /// <summary>
        /// Rebinds only the scans that follow the current group, but reconfigures the pipeline for
        /// every scan because ClearConfiguration drops all of it. The merged axis is recomputed in
        /// between because current-group scans feed its flag. Does nothing without a pipeline
        /// configurator.
        /// </summary>
        public void ChangeCurrentGroup()
        {
            if (BusinessPipelineConfigurator == null)
                return;

            var scans = GetScansOfType<IConfigurableScan>();
            foreach (var scan in scans)
            {
                if (scan.UseCurrentGroup)
                    scan.UnbindConfiguration();
            }

            BusinessPipelineConfigurator.ClearConfiguration();
            UpdateMergedScanAxis();

            foreach (var scan in scans)
            {
                if (scan.UseCurrentGroup)
                    scan.BindToConfiguration(ScanConfigurationFactory);
                scan.ConfigurePipeline(BusinessPipelineConfigurator);
            }
            ConfigureGlobalPipelineThings?.Invoke();
            BusinessPipelineConfigurator.ApplyConfiguration();
        }

        /// <summary>
        /// Unbinds and releases every configurable scan before the pipeline is cleared and
        /// deactivated. It also clears IsVisible, so a later Show activates again.
        /// </summary>
        public void Deactivate()
        {
            if (!IsActivated)
                return;

            foreach (var scan in GetScansOfType<IConfigurableScan>())
            {
                scan.UnbindConfiguration();
                scan.ReleasePipelineConfiguration();
            }

            BusinessPipelineConfigurator?.ClearConfiguration();
            BusinessPipelineConfigurator?.DeactivatePipeline();
            IsActivated = false;
            IsVisible = false;
        }

        public void Show()
        {
            if (IsVisible)
                return;

            // Activates without clearing configuration and with show set to false, so Activate
            // does not call back into Show.
            if (!IsActivated)
                Activate(false, false);

            BusinessPipelineConfigurator?.ActivatePipeline();
            IsVisible = true;
            PlaybackData();
        }

        /// <summary>
        /// Only clears the flag. The layout stays activated and its pipeline is not deactivated.
        /// </summary>
        public void Hide()
        {
            if (!IsVisible)
                return;

            IsVisible = false;
        }

        /// <summary>
        /// Resets zoom on IScan and IScanPlan nodes in two passes. Unlike GetScansOfType, it does
        /// not check that the tree is built.
        /// </summary>
        public void ResetZoom()
        {
            foreach (var scan in _treeProperty.ScanNodes.Where(node => node.IsScanOfType<IScan>())
                                                        .Select(node => node.GetScanAsType<IScan>())
                                                        .ToList())
                scan.Zoom.ResetAll();

            foreach (var scan in _treeProperty.ScanNodes.Where(node => node.IsScanOfType<IScanPlan>())
                                                        .Select(node => node.GetScanAsType<IScanPlan>())
                                                        .ToList())
                scan.Zoom.ResetAll();
        }

        /// <summary>
        /// Plan scans whose perspective is Plan always get false. With the layout flag true, a plan
        /// scan in Plan perspective gets false and one in any other perspective gets true.
        /// </summary>
        private void OnIsZoomingModeEnabledPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var scan in _treeProperty.ScanNodes.Where(node => node.IsScanOfType<IScan>())
                                                        .Select(node => node.GetScanAsType<IScan>())
                                                        .ToList())
                scan.Zoom.IsZoomingModeEnabled.Value = IsZoomingModeEnabled.Value;

            foreach (var scan in _treeProperty.ScanNodes.Where(node => node.IsScanOfType<IScanPlan>())
                                                        .Select(node => node.GetScanAsType<IScanPlan>())
                                                        .ToList())
                scan.Zoom.IsZoomingModeEnabled.Value = IsZoomingModeEnabled.Value && (scan.Perspective.Value != Perspective.Plan);
        }

        /// <summary>
        /// The HashSet keeps each scan type once. A null tree yields an empty set.
        /// </summary>
        public IEnumerable<ScanType> GetScanTypes()
        {
            var set = new HashSet<ScanType>();
            if (_treeProperty != null)
            {
                foreach (var node in _treeProperty.ScanNodes)
                {
                    set.Add(node.ScanType);
                }
            }
            return set;
        }

        /// <summary>
        /// Only the first IScan that has a Scan data axis whose first element has a ruler is
        /// changed, and then the method returns. The zoom is the ruler range divided by
        /// scanDefaultZoom: a range of 200 and a scanDefaultZoom of 4 give 50. That zoom is applied
        /// with the current pan factor, then KeepValueInZoom is called with scanPosition and 0.5.
        /// </summary>
        public void DefaultScanAxisZoom(double scanPosition, double scanDefaultZoom)
        {
            foreach (var scan in _treeProperty.ScanNodes.Where(node => node.IsScanOfType<IScan>())
                                                        .Select(node => node.GetScanAsType<IScan>())
                                                        .ToList())
            {
                if (scan.DisplayAxes.DataAxes.TryGetValue(AxisType.Scan, out var axis))
                {
                    var element = axis.Elements.FirstOrDefault();
                    if (element?.Ruler != null)
                    {
                        var defaultZoom = element.Ruler.Range.Value / scanDefaultZoom;
                        axis.Zoom.SetZoomPan(defaultZoom, axis.Zoom.PanFactor.Value);
                        axis.Zoom.KeepValueInZoom(scanPosition, 0.5);
                        return;
                    }
                }
            }
        }

        #endregion

        #region --- Private methods ---

        /// <summary>
        /// Deactivates first so scans release their configuration before their nodes are disposed,
        /// then disposes the current scan choice and the zooming mode property.
        /// </summary>
        public void Dispose()
        {
            if (IsActivated)
                Deactivate();

            DisposeScanNodes();

            _currentScanChoice?.Dispose();
            _isZoomingModeEnabledProperty?.Dispose();
        }

        /// <summary>
        /// Disposes the nodes offered by the current scan choice. Returns without action when the
        /// choice or its available values are null.
        /// </summary>
        private void DisposeScanNodes()
        {
            var displayedAreaNodeList = _currentScanChoice?.AvailableValues;
            if (displayedAreaNodeList == null)
                return;

            foreach (var scanNode in displayedAreaNodeList)
                scanNode.Dispose();
        }

        /// <summary>
        /// Plays all data and then plays at the current data cursor. This happens only while
        /// visible and only when a playback manager was supplied.
        /// </summary>
        private void PlaybackData()
        {
            if (_playbackCommandManager != null && IsVisible)
            {
                _playbackCommandManager.PlayAll();
                _playbackCommandManager.PlayAtCurrentDataCursor();
            }
        }

        /// <summary>
        /// The tree counts as built once it has a root node.
        /// </summary>
        private bool IsTreeBuilt()
        {
            return _treeProperty.RootNode != null;
        }

        private void UpdateMergedScanAxis()
        {
            var groupIds = GetVisibleScanAxisGroupIds(out var includeCurrentGroup);
            _mergedAxisUpdater.SetGroupIds(groupIds, includeCurrentGroup);
        }

        /// <summary>
        /// Collects ICScan, IBScan and ITotalFocusingMethodScrollingScan scans. Other scan types do
        /// not affect the merged axis.
        /// </summary>
        private IEnumerable<uint> GetVisibleScanAxisGroupIds(out bool includeCurrentGroup)
        {
            var scans = new List<IScan>();
            scans.AddRange(GetScansOfType<ICScan>());
            scans.AddRange(GetScansOfType<IBScan>());
            scans.AddRange(GetScansOfType<ITotalFocusingMethodScrollingScan>());

            return GetVisibleScanAxisGroupIds(scans, out includeCurrentGroup);
        }

        /// <summary>
        /// A scan that uses the current group only sets the flag; every other scan adds its
        /// GroupId. For three scans, one using the current group and two with group id 3, the
        /// result is [3, 3] with includeCurrentGroup true. Duplicates are kept, and an empty input
        /// gives an empty list and false.
        /// </summary>
        private static IEnumerable<uint> GetVisibleScanAxisGroupIds(IEnumerable<IScan> scans, out bool includeCurrentGroup)
        {
            includeCurrentGroup = false;
            var groupIds = new List<uint>();
            foreach (var scan in scans)
            {
                if (scan.UseCurrentGroup)
                    includeCurrentGroup = true;
                else
                    groupIds.Add(scan.GroupId.Value);
            }

            return groupIds;
        }

        #endregion
    }
}
