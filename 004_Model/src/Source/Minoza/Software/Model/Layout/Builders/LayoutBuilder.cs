/*
 * Turns a layout disposition root into an internal layout. Build first constructs the node tree
 * with a new LayoutTreeBuilder, then passes that tree, the root's id and debug name, and the
 * collaborators injected here to a new Layout. The builder keeps no per-build state, so one
 * instance can build several layouts, and each layout shares the same injected service instances.
 */
using System;
using BaseUtil.Net.Extensions;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Builders
{
    internal class LayoutBuilder : ILayoutBuilder
    {
        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly IZoomCommand _zoomCommand;
        private readonly Func<bool> _showCursors;
        private readonly IScanConfigurationFactory _scanConfigurationFactory;
        private readonly IBusinessPipelineConfigurator _businessPipelineConfigurator;
        private readonly Action _configureGlobalPipelineThings;
        private readonly IMergedAxisUpdater _mergedAxisUpdater;

        public LayoutBuilder(
            IScanConfigurationFactory scanConfigurationFactory,
            IMergedAxisUpdater mergedAxisUpdater,
            IBusinessPipelineConfigurator businessPipelineConfigurator,
            Action configureGlobalPipelineThings,
            IPlaybackCommandManager playbackCommandManager,
            IZoomCommand zoomCommand,
            Func<bool> showCursors)
        {
            // ThrowIfNull is applied to the merged-axis updater alone; the other arguments are
            // stored exactly as passed.
            mergedAxisUpdater.ThrowIfNull(nameof(mergedAxisUpdater));

            _playbackCommandManager = playbackCommandManager;
            _zoomCommand = zoomCommand;
            _showCursors = showCursors;
            _scanConfigurationFactory = scanConfigurationFactory;
            _businessPipelineConfigurator = businessPipelineConfigurator;
            _configureGlobalPipelineThings = configureGlobalPipelineThings;
            _mergedAxisUpdater = mergedAxisUpdater;
        }

        public IInternalLayout Build(Disposition.LayoutRoot layoutRoot)
        {
            // A new tree builder is made for each call, so the Layout property set here is never
            // shared between builds. Its constructor rejects a null zoom command, so Build throws
            // if _zoomCommand is null.
            var layoutTreeBuilder = new LayoutTreeBuilder(_zoomCommand, _playbackCommandManager, _showCursors) { Layout = layoutRoot };
            var tree = layoutTreeBuilder.Build();
            // The layout gets the same playback manager and zoom command that the tree's scans
            // were created with, so both work on one shared instance of each.
            return new Layout(
                layoutRoot.LayoutId,
                layoutRoot.DebugName,
                tree,
                _scanConfigurationFactory,
                _mergedAxisUpdater,
                _businessPipelineConfigurator,
                _configureGlobalPipelineThings,
                _playbackCommandManager,
                _zoomCommand);
        }
    }
}
