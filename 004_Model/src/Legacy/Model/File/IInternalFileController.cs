namespace Minoza.Model.File
{
    /// <summary>
    /// Interface for the internal file controller
    /// </summary>
    public interface IInternalFileController : IFileController
    {
        /// <summary>
        /// Unlike IFileAccess.CreateNewStream, this returns no success flag.
        /// </summary>
        void CreateNewStream(bool forceNewFile);
    }
}
