// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in with no receiver: permission is granted at once and no position is ever known.
namespace System.Device.Location
{
    /// <summary>
    /// Watches the position source. There is no receiver here: started, it finds no data.
    /// </summary>
    public class GeoCoordinateWatcher : IDisposable
    {
        /// <summary>Raised when the state of the source changes.</summary>
        public event EventHandler<GeoPositionStatusChangedEventArgs> StatusChanged;

        /// <summary>Raised when a new position is known (never, without a receiver).</summary>
        public event EventHandler<GeoPositionChangedEventArgs<GeoCoordinate>> PositionChanged;

        /// <summary>Whether positions may be read: granted.</summary>
        public GeoPositionPermission Permission => GeoPositionPermission.Granted;

        /// <summary>State of the source.</summary>
        public GeoPositionStatus Status { get; private set; } = GeoPositionStatus.Disabled;

        /// <summary>Starts watching: the source initializes and finds no receiver.</summary>
        public void Start(bool suppressPermissionPrompt)
        {
            ChangeStatus(GeoPositionStatus.Initializing);
            ChangeStatus(GeoPositionStatus.NoData);
        }

        /// <summary>Stops watching.</summary>
        public void Stop()
        {
            ChangeStatus(GeoPositionStatus.Disabled);
        }

        public void Dispose()
        {
            StatusChanged = null;
            PositionChanged = null;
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
