// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// A new position.
    /// </summary>
    public class GeoPositionChangedEventArgs<T> : EventArgs
    {
        /// <summary>The new position <paramref name="position"/>.</summary>
        public GeoPositionChangedEventArgs(GeoPosition<T> position)
        {
            Position = position;
        }

        /// <summary>The new position.</summary>
        public GeoPosition<T> Position { get; }
    }
}
