using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Disposition;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// A layout: a tree of areas that show scans, which can be activated and shown.
    /// </summary>
    public interface ILayout
    {
        /// <summary>
        /// Raised when the layout is activated.
        /// </summary>
        event Action Activated;

        /// <summary>
        /// Gets the identifier of the layout.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the name of the layout.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets whether the layout is active.
        /// </summary>
        bool IsActivated { get; }

        /// <summary>
        /// Gets whether one of the scans can be zoomed.
        /// </summary>
        bool ContainZoomableScan { get; }

        /// <summary>
        /// Gets whether the layout is shown.
        /// </summary>
        bool IsVisible { get; }

        /// <summary>
        /// Gets the tree of the layout.
        /// </summary>
        ILayoutTree Tree { get; }

        /// <summary>
        /// Gets the selected scan.
        /// </summary>
        IChoiceProperty<IScanNode> CurrentScan { get; }

        /// <summary>
        /// Gets whether the zooming mode of the scans is on.
        /// </summary>
        IValueProperty<bool> IsZoomingModeEnabled { get; }

        /// <summary>
        /// Gets the scans of a given type.
        /// </summary>
        /// <typeparam name="T">The type of scan.</typeparam>
        /// <returns>The scans of that type.</returns>
        IReadOnlyList<T> GetScansOfType<T>();

        /// <summary>
        /// Gets the scan of a given type and identifier.
        /// </summary>
        /// <typeparam name="T">The type of scan.</typeparam>
        /// <param name="scanId">The identifier of the scan.</param>
        /// <returns>The scan.</returns>
        T GetScanOfTypeAndId<T>(int scanId);

        /// <summary>
        /// Activates the layout: binds its scans to the model and configures the data pipeline.
        /// </summary>
        /// <param name="clearConfiguration">Whether the pipeline configuration is cleared first.</param>
        /// <param name="show">Whether the layout is shown.</param>
        /// <param name="updateMergedScanAxis">Whether the merged scan axis is updated.</param>
        void Activate(bool clearConfiguration, bool show, bool updateMergedScanAxis = true);

        /// <summary>
        /// Deactivates the layout.
        /// </summary>
        void Deactivate();

        /// <summary>
        /// Shows the layout.
        /// </summary>
        void Show();

        /// <summary>
        /// Hides the layout.
        /// </summary>
        void Hide();

        /// <summary>
        /// Shows the whole axes of all the scans again.
        /// </summary>
        void ResetZoom();

        /// <summary>
        /// Gets the kinds of scan the layout shows.
        /// </summary>
        /// <returns>The kinds of scan.</returns>
        IEnumerable<ScanType> GetScanTypes();

        /// <summary>
        /// Zooms the scan axes of the scans on a position.
        /// </summary>
        /// <param name="scanPosition">The position on the scan axis.</param>
        /// <param name="scanDefaultZoom">The zoom applied.</param>
        void DefaultScanAxisZoom(double scanPosition, double scanDefaultZoom);
    }
}
