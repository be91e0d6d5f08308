using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Selects the current context (beam) among the contexts of a formation.
    /// </summary>
    public interface IContextSelector
    {
        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IChoiceProperty<IContext> Contexts { get; }

        /// <summary>
        /// Gets the current context angle.
        /// </summary>
        INumericProperty<double> CurrentContextAngle { get; }

        /// <summary>
        /// Gets the current context vpa.
        /// </summary>
        INumericProperty<double> CurrentContextVPA { get; }

        /// <summary>
        /// Gets the selected context id.
        /// </summary>
        INumericProperty<int> SelectedContextID { get; }

        /// <summary>
        /// Gets whether angle selection available.
        /// </summary>
        bool IsAngleSelectionAvailable { get; }
    }
}
