namespace Minoza.Model.Inspection.Encoder
{
    /// <summary>
    /// How an encoder decodes its signals.
    /// </summary>
    public enum DirectionMode
    {
        /// <summary>
        /// One direction.
        /// </summary>
        UniDirectional,

        /// <summary>
        /// Both directions.
        /// </summary>
        BiDirectional,

        /// <summary>
        /// Quadrature signals.
        /// </summary>
        Quadrature
    }
}
