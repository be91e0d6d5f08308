namespace Minoza.Model.Display
{
    /// <summary>
    /// Interface for internal file name.
    /// </summary>
    public interface IInternalFileName
    {
        /// <summary>
        /// Sets the data file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void SetDataFileName(string fileName);

        /// <summary>
        /// Sets the setup file name.
        /// </summary>
        /// <param name="fileName">Name of the file.</param>
        void SetSetupFileName(string fileName);

        /// <summary>
        /// Displays the name of the setup.
        /// </summary>
        void DisplaySetupName();

        /// <summary>
        /// Displays the name of the data file.
        /// </summary>
        void DisplayDataFileName();

        /// <summary>
        /// Resets the setup file name.
        /// </summary>
        void ResetSetupFileName();
    }
}
