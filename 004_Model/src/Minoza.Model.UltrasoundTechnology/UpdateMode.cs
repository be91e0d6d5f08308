namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// How a value is updated: fixed, set by the user or automatically.
    /// </summary>
    public enum UpdateMode
    {
        /// <summary>
        /// The value is fixed.
        /// </summary>
        Fixed,

        /// <summary>
        /// The value is set by the user.
        /// </summary>
        UserDefined,

        /// <summary>
        /// The value is computed automatically.
        /// </summary>
        Automatic
    }
}
