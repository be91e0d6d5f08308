// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// Watches the position source, the device's <see cref="GeoPositionReceiver"/>: started, it is ready when the receiver has
    /// a fix and tells each position the receiver reports while started, or finds no data.
    /// </summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        /// <summary>Raised when the state of the source changes.</summary>
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>Raised when a new position is known.</summary>
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        /// <summary>Whether positions may be read: granted.</summary>
        public GeoPositionPermission Permission => GeoPositionPermission.Granted;

        /// <summary>State of the source.</summary>
        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.Disabled;

        /// <summary>Starts watching the receiver.</summary>
        public void Start(bool suppressPermissionPrompt)
        {
            GeoPositionReceiver.PositionReported += OnPositionReported;
            ChangeStatus(GeoPositionReceiver.HasFix ? GeoPositionStatus.Ready : GeoPositionStatus.NoData);
        }

        /// <summary>Stops watching.</summary>
        public void Stop()
        {
            GeoPositionReceiver.PositionReported -= OnPositionReported;
            ChangeStatus(GeoPositionStatus.Disabled);
        }

        public void Dispose()
        {
            GeoPositionReceiver.PositionReported -= OnPositionReported;
            StatusChanged = null;
            PositionChanged = null;
        }

        private void OnPositionReported(GeoPosition<GeoCoordinate> position)
        {
            PositionChanged?.Invoke(this, new GeoPositionChangedEventArgs<GeoCoordinate>(position));
        }

        private void ChangeStatus(GeoPositionStatus status)
        {
            if (Status == status)
            {
                return;
            }
            Status = status;
            StatusChanged?.Invoke(this, new GeoPositionStatusChangedEventArgs(status));
        }
    }
}
