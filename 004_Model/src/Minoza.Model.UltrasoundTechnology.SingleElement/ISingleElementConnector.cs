namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// The conventional connectors of the instrument.
    /// </summary>
    public interface ISingleElementConnector : IConnector
    {
    }
}
