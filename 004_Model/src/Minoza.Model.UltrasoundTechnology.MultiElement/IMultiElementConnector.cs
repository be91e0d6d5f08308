namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// The phased array connectors of the instrument.
    /// </summary>
    public interface IMultiElementConnector : IConnector
    {
    }
}
