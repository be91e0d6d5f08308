namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// A connector of the instrument, on which probe assemblies are plugged.
    /// </summary>
    public interface IConnector
    {
    }
}
