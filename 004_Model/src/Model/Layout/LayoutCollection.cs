/*
 * Wraps a LayoutSelector built from the given layouts and shared services. Selection activation,
 * the ActivateOnSelection setting and disposal are all forwarded to it. No state is kept here
 * beyond the selector, so Selector and InternalSelector return the same object.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Layout.Scans;
using Minoza.Model.Playback;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Zoom;


namespace Minoza.Model.Layout
{
    internal class LayoutCollection : ILayoutCollection, IDisposable
    {
        public ILayoutSelector Selector => InternalSelector;

        internal LayoutSelector InternalSelector { get; }

        public bool ActivateOnSelection
        {
            get => InternalSelector.ActivateOnSelection;
            set => InternalSelector.ActivateOnSelection = value;
        }

        public LayoutCollection(List<IInternalLayout> layouts,
                                IScanConfigurationFactory scanConfigurationFactory,
                                IBusinessPipelineConfigurator businessPipelineConfigurator,
                                IInternalGroups groups,
                                IPlaybackCommandManager playbackCommandManager,
                                IZoomCommand zoomCommand,
                                IMergedAxisUpdater mergedAxisUpdater,
                                Func<bool> showCursors)
        {
            // The dependencies are passed to the selector unchanged, and the final argument is
            // passed as null.
            InternalSelector = new LayoutSelector(layouts, scanConfigurationFactory, mergedAxisUpdater, businessPipelineConfigurator, groups, playbackCommandManager, zoomCommand, showCursors, null);
        }

        /// <summary>
        /// Disposal goes only to the selector. The layouts list is not touched here directly.
        /// </summary>
        public void Dispose()
        {
            InternalSelector.Dispose();
        }

        public void EnsureSelectionDeactivated()
        {
            InternalSelector.EnsureSelectionDeactivated();
        }

        public void EnsureSelectionActivated()
        {
            InternalSelector.EnsureSelectionActivated();
        }
    }
}
