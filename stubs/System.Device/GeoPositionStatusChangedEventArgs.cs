// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// A new state of the position source.
    /// </summary>
    public class GeoPositionStatusChangedEventArgs : EventArgs
    {
        /// <summary>The new state <paramref name="status"/>.</summary>
        public GeoPositionStatusChangedEventArgs(GeoPositionStatus status)
        {
            Status = status;
        }

        /// <summary>The new state.</summary>
        public GeoPositionStatus Status { get; }
    }
}
