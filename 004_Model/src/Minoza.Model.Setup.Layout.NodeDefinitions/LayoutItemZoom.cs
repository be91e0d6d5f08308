namespace Minoza.Model.Setup.Layout.NodeDefinitions
{
    /// <summary>
    /// The zoom of a layout axis.
    /// </summary>
    public class LayoutItemZoom
    {
        /// <summary>
        /// Gets or sets whether the axis can be zoomed.
        /// </summary>
        public bool Enable { get; set; }

        /// <summary>
        /// Gets or sets whether the zoom bar is shown.
        /// </summary>
        public bool Show { get; set; }

        /// <summary>
        /// Gets or sets where the zoom starts.
        /// </summary>
        public double Start { get; set; }

        /// <summary>
        /// Gets or sets the zoom ratio, in percent.
        /// </summary>
        public double Ratio { get; set; }
    }
}
