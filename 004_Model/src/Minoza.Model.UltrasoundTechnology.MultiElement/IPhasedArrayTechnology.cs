namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// The phased array technology: its connectors and the groups it creates.
    /// </summary>
    public interface IPhasedArrayTechnology
    {
        /// <summary>
        /// Gets the multi element connector.
        /// </summary>
        IMultiElementConnector MultiElementConnector { get; }
    }
}
