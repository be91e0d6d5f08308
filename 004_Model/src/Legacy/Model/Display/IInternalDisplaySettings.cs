namespace Minoza.Model.Display
{
    /// <summary>
    /// Interface to internal display settings
    /// </summary>
    public interface IInternalDisplaySettings : IDisplaySettings
    {
        /// <summary>
        /// The display file name
        /// </summary>
        IInternalFileName DisplayFileName { get; }

        /// <summary>
        /// Sets whether or not its a setup change.
        /// </summary>
        /// <param name="setupChanged">Boolean value for setup changed or not.</param>
        void SetIsSetupChange(bool setupChanged);

        /// <summary>
        /// Go back to the default value
        /// </summary>
        void ResetToDefaultSetup();
    }
}
