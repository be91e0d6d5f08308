namespace Minoza.Model.Display
{
    /// <summary>
    /// How the groups share the layout.
    /// </summary>
    public enum LayoutGroupMode
    {
        /// <summary>
        /// The layout shows the current group.
        /// </summary>
        Separate,

        /// <summary>
        /// The layout shows all the groups.
        /// </summary>
        Joined,

        /// <summary>
        /// Same as <see cref="Joined"/>.
        /// </summary>
        GroupBased = Joined
    }
}
