// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// Whether positions may be read.
    /// </summary>
    public enum GeoPositionPermission
    {
        /// <summary>Not known yet.</summary>
        Unknown,

        /// <summary>Positions may be read.</summary>
        Granted,

        /// <summary>Positions may not be read.</summary>
        Denied
    }
}
