using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// Chooses the layout shown among several, by identifier or by name.
    /// </summary>
    public interface ILayoutSelector
    {
        /// <summary>
        /// Gets the identifier of the selected layout, among the available ones.
        /// </summary>
        IChoiceProperty<int> IdSelector { get; }

        /// <summary>
        /// Gets the name of the selected layout, among the available ones.
        /// </summary>
        IChoiceProperty<string> NameSelector { get; }

        /// <summary>
        /// Gets the selected layout.
        /// </summary>
        IReadOnlyValueProperty<ILayout> Selected { get; }

        /// <summary>
        /// Gets or sets whether the layout selected is activated at once.
        /// </summary>
        bool ActivateOnSelection { get; set; }
    }
}
