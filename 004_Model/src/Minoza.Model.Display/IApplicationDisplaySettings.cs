using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Display
{
    /// <summary>
    /// The display settings of the application, kept across setups.
    /// </summary>
    public interface IApplicationDisplaySettings
    {
        /// <summary>
        /// Gets the unit system of the values shown.
        /// </summary>
        IChoiceProperty<UnitSystem> CurrentUnitSystem { get; }

        /// <summary>
        /// Gets the colour theme.
        /// </summary>
        IChoiceProperty<ThemeType> Theme { get; }
    }
}
