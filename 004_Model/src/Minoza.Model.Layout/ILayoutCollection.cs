namespace Minoza.Model.Layout
{
    /// <summary>
    /// A set of layouts and the selector that chooses the one shown.
    /// </summary>
    public interface ILayoutCollection
    {
        /// <summary>
        /// Gets the selector of the layouts.
        /// </summary>
        ILayoutSelector Selector { get; }

        /// <summary>
        /// Gets or sets whether the layout selected is activated at once.
        /// </summary>
        bool ActivateOnSelection { get; set; }

        /// <summary>
        /// Makes sure the selected layout is not active.
        /// </summary>
        void EnsureSelectionDeactivated();

        /// <summary>
        /// Makes sure the selected layout is active.
        /// </summary>
        void EnsureSelectionActivated();
    }
}
