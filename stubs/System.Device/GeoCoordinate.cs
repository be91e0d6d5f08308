// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// A position on the earth.
    /// </summary>
    public class GeoCoordinate
    {
        /// <summary>A position of no known place.</summary>
        public GeoCoordinate()
        {
            Latitude = double.NaN;
            Longitude = double.NaN;
        }

        /// <summary>The position at <paramref name="latitude"/> and <paramref name="longitude"/>, in degrees.</summary>
        public GeoCoordinate(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        /// <summary>Latitude, in degrees.</summary>
        public double Latitude { get; set; }

        /// <summary>Longitude, in degrees.</summary>
        public double Longitude { get; set; }

        /// <summary>Horizontal accuracy, in meters.</summary>
        public double HorizontalAccuracy { get; set; }

        /// <summary>True when the place is not known.</summary>
        public bool IsUnknown => double.IsNaN(Latitude) || double.IsNaN(Longitude);
    }
}
