// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// A position and when it was taken.
    /// </summary>
    public class GeoPosition<T>
    {
        /// <summary>The position <paramref name="location"/> taken at <paramref name="timestamp"/>.</summary>
        public GeoPosition(DateTimeOffset timestamp, T location)
        {
            Timestamp = timestamp;
            Location = location;
        }

        /// <summary>When the position was taken.</summary>
        public DateTimeOffset Timestamp { get; }

        /// <summary>The position.</summary>
        public T Location { get; }
    }
}
