namespace Minoza.Model.Specimen
{
    /// <summary>
    /// A counterbore of a welded part; the parts of this model have none yet.
    /// </summary>
    public interface ICounterbore
    {
    }
}
