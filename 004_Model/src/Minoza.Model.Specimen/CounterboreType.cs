namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The counterbores a welded part can have; the parts of this model have none yet.
    /// </summary>
    public enum CounterboreType
    {
    }
}
