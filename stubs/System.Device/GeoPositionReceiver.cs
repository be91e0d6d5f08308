// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
using System.Threading;

namespace System.Device.Location
{
    /// <summary>
    /// The GPS receiver of the device, which the watchers read. It has no fix until the host gives it the position it
    /// would have a fix on (<see cref="Report"/>); from then on it reports that position to the watchers started, every
    /// <see cref="ReportInterval"/>, on a thread of its own, as a receiver outputs its fix.
    /// </summary>
    public static class GeoPositionReceiver
    {
        /// <summary>The time between two reports of the fix.</summary>
        public static readonly TimeSpan ReportInterval = TimeSpan.FromMilliseconds(200);

        private static readonly object Lock = new object();
        private static GeoCoordinate _fix;
        private static Timer _timer;

        /// <summary>Raised at each report of the fix.</summary>
        internal static event Action<GeoPosition<GeoCoordinate>> PositionReported;

        /// <summary>Gets whether the receiver has a fix.</summary>
        internal static bool HasFix
        {
            get
            {
                lock (Lock)
                {
                    return _fix != null;
                }
            }
        }

        /// <summary>
        /// Gives the receiver the position it has a fix on; it reports it from now on.
        /// </summary>
        /// <param name="latitude">The latitude, in degrees.</param>
        /// <param name="longitude">The longitude, in degrees.</param>
        /// <param name="horizontalAccuracy">The accuracy of the fix, in metres.</param>
        public static void Report(double latitude, double longitude, double horizontalAccuracy)
        {
            lock (Lock)
            {
                _fix = new GeoCoordinate(latitude, longitude) { HorizontalAccuracy = horizontalAccuracy };
                if (_timer == null)
                {
                    _timer = new Timer(state => ReportFix(), null, ReportInterval, ReportInterval);
                }
            }
        }

        private static void ReportFix()
        {
            GeoCoordinate fix;
            lock (Lock)
            {
                fix = _fix;
            }

            PositionReported?.Invoke(new GeoPosition<GeoCoordinate>(DateTimeOffset.Now, fix));
        }
    }
}
