namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Updates the zoom availability.
    /// </summary>
    internal interface IZoomAvailabilityUpdater
    {
        /// <summary>
        /// Updates all zooms availability.
        /// </summary>
        void UpdateAllZoomsAvailability();
    }
}
