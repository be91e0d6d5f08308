namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The orientations of layout splits and axes (saved form of the model's Layout.Orientation, the two swapped).
    /// </summary>
    public enum OrientationType
    {
        /// <summary>Horizontal.</summary>
        Horizontal,

        /// <summary>Vertical.</summary>
        Vertical
    }
}
