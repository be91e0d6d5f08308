namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// How the groups share the layout (saved form of the model's Display.LayoutGroupMode).
    /// </summary>
    public enum LayoutGroupMode
    {
        /// <summary>Separate.</summary>
        Separate,

        /// <summary>Joined.</summary>
        Joined
    }
}
