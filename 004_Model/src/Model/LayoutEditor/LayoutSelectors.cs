/*
 * Builds and owns three scan-plan layout collections: specimen and weld, probe and wedge, and
 * focal law. Each collection holds one layout, and the class exposes the collections' selectors to
 * callers. It also follows the currently selected group: when that group's formation type is
 * GroupTransparent, a shared boolean mode property is forced to true and made read-only. Every
 * scan configuration factory built here gets that same property, so the layouts see the lock. The
 * constructor builds the collections, subscribes to group selection and then syncs once. Dispose
 * detaches both handlers and disposes the collections.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;

using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.Setup;
using Minoza.Model.Setup.Layout;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;
using Minoza.Model.Specimen;


namespace Minoza.Model.Layout
{
    /// <summary>
    /// 特定レイアウト用の ILayout を作って自身で持つ. UI からの注文を請ける.
    /// </summary>.
    internal class LayoutSelectors : ILayoutSelectors
    {
        /// <summary>
        /// Passed unchanged, as start and range, to every ScanPlanScanConfigurationFactory this
        /// class creates.
        /// </summary>
        private const double TFMZoneOfInfluenceAmplitudeAxisStart = -15; // [dB]
        private const double TFMZoneOfInfluenceAmplitudeAxisRange = 15; // [dB]

        /// <summary>
        /// The three collections are created in the constructor and owned here, so Dispose releases
        /// each one.
        /// </summary>
        private readonly LayoutCollection _specimenLayoutCollection;
        private readonly LayoutCollection _probeLayoutCollection;
        private readonly LayoutCollection _focalLawLayoutCollection;
        /// <summary>
        /// One updater instance is shared by every collection and by each layout inside them.
        /// </summary>
        private readonly IMergedAxisUpdater _mergedAxisUpdater;
        /// <summary>
        /// Read on demand through ShowCursors, so only the focal-law layout and collection follow
        /// its current value.
        /// </summary>
        private readonly IReadOnlyValueProperty<bool> _showCursors;
        /// <summary>
        /// Handed to every scan configuration factory built in CreateLayoutFromDisposition.
        /// </summary>
        private readonly DisplaySettings _displaySettings;

        private readonly IInternalGroups _groups;
        /// <summary>
        /// Remembers the group whose formation Type carries OnCurrentGroupFormationChanged, so that
        /// handler can be detached on a selection change or on Dispose. It is null when nothing is
        /// selected.
        /// </summary>
        private IGroup _currentGroup;

        /// <inheritdoc cref="ILayoutSelectors.LayoutFocalLawSets"/>
        public ILayoutSelector LayoutFocalLawSets { get; }

        /// <inheritdoc cref="ILayoutSelectors.LayoutSpecimen"/>
        public ILayoutSelector LayoutSpecimen { get; }

        /// <inheritdoc cref="ILayoutSelectors.LayoutProbe"/>
        public ILayoutSelector LayoutProbe { get; }

        /// <summary>
        /// The writable backing for the mode property. UpdateCurrentFormation may set it true and
        /// lock it, or only unlock it.
        /// </summary>
        private ValueProperty<bool> _isGroupProbeVisualizationModeCurrent;
        /// <summary>
        /// This same instance is given to every scan configuration factory, so a change here is
        /// visible to all three layouts.
        /// </summary>
        public IValueProperty<bool> IsGroupProbeVisualizationModeCurrent => _isGroupProbeVisualizationModeCurrent;
        
        /// <summary>
        /// Only showCursors is checked for null here. The other arguments are passed on to the
        /// factories and collections as given.
        /// </summary>
        internal LayoutSelectors(IScanConfigurationFactory factory,
                                 IBusinessPipelineConfigurator businessPipelineConfigurator,
                                 IInternalGroups groups,
                                 IZoomCommand zoomCommand,
                                 ISpecimen specimen,
                                 IChoiceProperty<IProbeAssembly> probeAssemblySelector,
                                 IPalettes palettes,
                                 IMergedAxisUpdater mergedAxisUpdater, 
                                 IReadOnlyValueProperty<bool> showCursors,
                                 DisplaySettings displaySettings)
        {
            _groups = groups;
            if (showCursors == null)
            {
                throw new ArgumentNullException(nameof(showCursors));
            }

            // Created before the collections, starting at false, because
            // CreateLayoutFromDisposition reads IsGroupProbeVisualizationModeCurrent for each
            // factory it builds.
            _isGroupProbeVisualizationModeCurrent = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<bool>().SetValue(false).BuildResult();

            // Assigned before the Create calls, which read _mergedAxisUpdater and
            // _displaySettings. The focal-law layout reads _showCursors through ShowCursors.
            _mergedAxisUpdater = mergedAxisUpdater;
            _showCursors = showCursors;
            _displaySettings = displaySettings;

            // No playback command manager is supplied, so each layout and collection gets null for
            // playbackCommands.
            _specimenLayoutCollection = CreateSpecimenLayoutCollection(factory,
                                                                       businessPipelineConfigurator,
                                                                       groups,
                                                                       playbackCommands: null,
                                                                       zoomCommand,
                                                                       specimen,
                                                                       probeAssemblySelector,
                                                                       palettes);
            LayoutSpecimen = _specimenLayoutCollection.Selector;
            // Selects by name within a collection that contains only the layout built from
            // ScanPlanSpecimenWeld.
            LayoutSpecimen.NameSelector.Value = "ScanPlanSpecimenWeld";

            _probeLayoutCollection = CreateProbeLayoutCollection(factory,
                                                                 businessPipelineConfigurator,
                                                                 groups,
                                                                 playbackCommands: null,
                                                                 zoomCommand,
                                                                 specimen,
                                                                 probeAssemblySelector,
                                                                 palettes);
            LayoutProbe = _probeLayoutCollection.Selector;
            // Selects by name within a collection that contains only the ScanPlanProbeWedge
            // layout.
            LayoutProbe.NameSelector.Value = "ScanPlanProbeWedge";

            _focalLawLayoutCollection = CreateFocalLawLayoutCollection(factory,
                                                                       businessPipelineConfigurator,
                                                                       groups,
                                                                       playbackCommands: null,
                                                                       zoomCommand,
                                                                       specimen,
                                                                       probeAssemblySelector,
                                                                       palettes);
            LayoutFocalLawSets = _focalLawLayoutCollection.Selector;
            // Selects by name within a collection that contains only the ScanPlanFocalLaw layout.
            LayoutFocalLawSets.NameSelector.Value = "ScanPlanFocalLaw";

            // Subscribed only after all three collections exist, so a selection change never meets
            // half-built state.
            _groups.CurrentSelection.PropertyChanged += OnCurrentGroupChanged;

            // Initial sync: a group already selected before construction gets its formation
            // handler, and its formation can lock the mode property at once.
            UpdateCurrentGroup();
        }

        /// <summary>
        /// Reacts only to "Value" notifications from the group selection. Other property
        /// notifications are ignored.
        /// </summary>
        private void OnCurrentGroupChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Value"))
            {
                return;
            }

            UpdateCurrentGroup();
        }

        /// <summary>
        /// Detaches from the old group's formation Type before switching, so a group that is no
        /// longer current can't change the mode property. If the selection is null, no handler is
        /// attached and the mode property ends up unlocked.
        /// </summary>
        private void UpdateCurrentGroup()
        {
            if (_currentGroup?.FormationSettings != null)
            {
                _currentGroup.FormationSettings.Type.PropertyChanged -= OnCurrentGroupFormationChanged;
            }

            _currentGroup = _groups.CurrentSelection.Value;

            if (_currentGroup?.FormationSettings != null)
            {
                _currentGroup.FormationSettings.Type.PropertyChanged += OnCurrentGroupFormationChanged;
            }

            // Recomputed even when the new group has no formation settings, so a lock left by the
            // previous GroupTransparent group is released.
            UpdateCurrentFormation();
        }

        /// <summary>
        /// The same "Value" filter as the selection handler, applied to the current group's
        /// formation Type.
        /// </summary>
        private void OnCurrentGroupFormationChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Value"))
            {
                return;
            }

            UpdateCurrentFormation();
        }

        /// <summary>
        /// Example: if the current group's Type becomes GroupTransparent, the property goes to true
        /// and read-only. If it later changes to any other type, only IsReadOnly is cleared and the
        /// value stays true until someone changes it.
        /// </summary>
        private void UpdateCurrentFormation()
        {
            if (_currentGroup?.FormationSettings != null && _currentGroup.FormationSettings.Type.Value == FormationType.GroupTransparent)
            {
                _isGroupProbeVisualizationModeCurrent.SetValue(true);
                _isGroupProbeVisualizationModeCurrent.IsReadOnly = true;
                
            }
            else
            {
                // The value is left unchanged, so a true forced by an earlier GroupTransparent
                // group persists after unlocking.
                _isGroupProbeVisualizationModeCurrent.IsReadOnly = false;
            }
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            // The selection handler is removed first, so no UpdateCurrentGroup can re-attach a
            // formation handler during teardown.
            _groups.CurrentSelection.PropertyChanged -= OnCurrentGroupChanged;
            if (_currentGroup?.FormationSettings != null)
            {
                _currentGroup.FormationSettings.Type.PropertyChanged -= OnCurrentGroupFormationChanged;
            }
            
            // The collections were created by this class, so it disposes them after detaching its
            // own handlers.
            _specimenLayoutCollection.Dispose();
            _probeLayoutCollection.Dispose();
            _focalLawLayoutCollection.Dispose();
        }

        #region レイアウト作成

        /// <summary>
        /// Builds a one-layout collection from the ScanPlanSpecimenWeld disposition. Both the
        /// layout and the collection get () =&gt; false, so cursors are never shown here.
        /// </summary>
        private LayoutCollection CreateSpecimenLayoutCollection(IScanConfigurationFactory scanConfigurationFactory,
                                                                IBusinessPipelineConfigurator businessPipelineConfigurator,
                                                                IInternalGroups groups,
                                                                IPlaybackCommandManager playbackCommands,
                                                                IZoomCommand zoomCommand,
                                                                ISpecimen specimen,
                                                                IChoiceProperty<IProbeAssembly> probeAssemblySelector,
                                                                IPalettes palettes)
        {           
            var layouts = new List<IInternalLayout>
            {
                CreateLayoutFromDisposition(LayoutDispositionDatabase.ScanPlanSpecimenWeld,
                                            groups,
                                            playbackCommands,
                                            zoomCommand,
                                            specimen,                                            
                                            probeAssemblySelector,
                                            palettes,
                                            () => false)
            };

            // The collection gets the constructor's scan configuration factory and business
            // pipeline configurator. The layout inside uses its own
            // ScanPlanScanConfigurationFactory instead.
            var result = new LayoutCollection(layouts, scanConfigurationFactory, businessPipelineConfigurator, groups, playbackCommands, zoomCommand, this._mergedAxisUpdater, () => false);

            return result;
        }

        /// <summary>
        /// Same shape as the specimen collection, built from ScanPlanProbeWedge, with cursors
        /// always off for both the layout and the collection.
        /// </summary>
        private LayoutCollection CreateProbeLayoutCollection(IScanConfigurationFactory scanConfigurationFactory,
                                                                IBusinessPipelineConfigurator businessPipelineConfigurator,
                                                                IInternalGroups groups,
                                                                IPlaybackCommandManager playbackCommands,
                                                                IZoomCommand zoomCommand,
                                                                ISpecimen specimen,
                                                                IChoiceProperty<IProbeAssembly> probeAssemblySelector,
                                                                IPalettes palettes)
        {
            var layouts = new List<IInternalLayout>
            {
                CreateLayoutFromDisposition(LayoutDispositionDatabase.ScanPlanProbeWedge,
                                            groups,
                                            playbackCommands,
                                            zoomCommand,
                                            specimen,                                            
                                            probeAssemblySelector,
                                            palettes,
                                            () => false),
            };

            var result = new LayoutCollection(layouts, scanConfigurationFactory, businessPipelineConfigurator, groups, playbackCommands, zoomCommand, this._mergedAxisUpdater, () => false);

            return result;
        }

        /// <summary>
        /// Same shape as the other two collections, built from ScanPlanFocalLaw. It is the only
        /// collection whose cursor visibility is live, because it passes the ShowCursors method
        /// instead of a constant false.
        /// </summary>
        private LayoutCollection CreateFocalLawLayoutCollection(IScanConfigurationFactory scanConfigurationFactory,
                                                                IBusinessPipelineConfigurator businessPipelineConfigurator,
                                                                IInternalGroups groups,
                                                                IPlaybackCommandManager playbackCommands,
                                                                IZoomCommand zoomCommand,
                                                                ISpecimen specimen,
                                                                IChoiceProperty<IProbeAssembly> probeAssemblySelector,
                                                                IPalettes palettes)
        {
            var layouts = new List<IInternalLayout>
            {
                CreateLayoutFromDisposition(LayoutDispositionDatabase.ScanPlanFocalLaw,
                                            groups,
                                            playbackCommands,
                                            zoomCommand,
                                            specimen,
                                            probeAssemblySelector,
                                            palettes,
                                            ShowCursors)
            };

            // ShowCursors is passed as a delegate, so each call reads _showCursors.Value at that
            // moment rather than a value captured at construction.
            var result = new LayoutCollection(layouts,
                                              scanConfigurationFactory,
                                              businessPipelineConfigurator,
                                              groups,
                                              playbackCommands,
                                              zoomCommand,
                                              _mergedAxisUpdater,
                                              ShowCursors);

            return result;
        }
        #endregion

        /// <summary>
        /// Wraps the property read in a Func&lt;bool&gt;, so layouts can poll the current cursor
        /// setting.
        /// </summary>
        private bool ShowCursors()
        {
            return _showCursors.Value;
        }


        /// <summary>
        /// Each call builds a fresh ScanPlanScanConfigurationFactory, then hands it to
        /// LayoutSelector.CreateLayoutFromDisposition. That factory shares the mode property, the
        /// dB constants, the palettes and the display settings.
        /// </summary>
        private IInternalLayout CreateLayoutFromDisposition(LayoutDisposition layoutDisposition,
                                                            IInternalGroups groups,
                                                            IPlaybackCommandManager playbackCommands,
                                                            IZoomCommand zoomCommand,
                                                            ISpecimen specimen,
                                                            IChoiceProperty<IProbeAssembly> probeAssemblySelector,
                                                            IPalettes palettes,
                                                            Func<bool> showCursors )
        {
            // The group-probe mode property and the TFM amplitude axis values are passed to the
            // factory, which then carries them for this layout.
            var scanConfigurationFactory = new ScanPlanScanConfigurationFactory(specimen,
                                                                                probeAssemblySelector,
                                                                                groups,
                                                                                IsGroupProbeVisualizationModeCurrent,
                                                                                TFMZoneOfInfluenceAmplitudeAxisStart,
                                                                                TFMZoneOfInfluenceAmplitudeAxisRange,
                                                                                palettes,
                                                                                _displaySettings);
            // The layout is built with null business pipeline configurator and null global
            // pipeline configuration. The business pipeline configurator reaches only the
            // surrounding LayoutCollection.
            var layout = LayoutSelector.CreateLayoutFromDisposition(layoutDisposition,
                                                                    scanConfigurationFactory,
                                                                    _mergedAxisUpdater,
                                                                    businessPipelineConfigurator: null,
                                                                    configureGlobalPipelineThings: null,
                                                                    playbackCommands,
                                                                    zoomCommand,
                                                                    showCursors);

            return layout;
        }


    }
}
