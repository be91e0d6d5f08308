namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The digital filtering of the data of a group.
    /// </summary>
    public interface IDataFilteringConfiguration
    {
    }
}
