namespace Minoza.Model.File
{
    /// <summary>
    /// The storage locations the host gives the model's file operations; the model only hands them on.
    /// </summary>
    public interface IModelStorageLocations
    {
    }
}
