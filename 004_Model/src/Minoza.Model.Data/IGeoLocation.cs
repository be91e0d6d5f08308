using System;
using System.Device.Location;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Data
{
    /// <summary>
    /// The geographic location of the instrument, recorded with the data.
    /// </summary>
    public interface IGeoLocation : IDisposable
    {
        /// <summary>
        /// Raised when a location was received.
        /// </summary>
        event EventHandler LocationReceived;

        /// <summary>
        /// Gets a value indicating whether the location service runs.
        /// </summary>
        IValueProperty<bool> IsServiceActivated { get; }

        /// <summary>
        /// Gets a value indicating whether the location is on.
        /// </summary>
        IValueProperty<bool> IsEnabled { get; }

        /// <summary>
        /// Gets the current location.
        /// </summary>
        IValueProperty<GeoCoordinate> Location { get; }

        /// <summary>
        /// Gets the location recorded in the setup.
        /// </summary>
        IValueProperty<GeoCoordinate> SetupLocation { get; }

        /// <summary>
        /// Gets the status of the location service.
        /// </summary>
        IValueProperty<GeoPositionStatus> Status { get; }

        /// <summary>
        /// Gets the state of the connection to the location service.
        /// </summary>
        IValueProperty<GeoLocationConnectionStatus> ConnectionStatus { get; }

        /// <summary>
        /// Gets or sets whether the next setup extracted takes a fresh location (the service is ready to grab one).
        /// </summary>
        bool CanExtractSetup { get; set; }

        /// <summary>
        /// Asks for the location without waiting; <see cref="LocationReceived"/> tells when it comes.
        /// </summary>
        void TryGetGeoCoordinateAsync();

        /// <summary>
        /// Asks for the location and waits for it.
        /// </summary>
        GeoCoordinate TryGetGeoCoordinate();

        /// <summary>
        /// Formats a location as latitude and longitude texts.
        /// </summary>
        void Format(GeoCoordinate coordinate, out string latitude, out string longitude);
    }
}
