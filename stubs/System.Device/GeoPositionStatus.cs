// Stand-in for System.Device.Location (the GPS receiver behind .NET's System.Device, which Mono does not have): a plain
// stand-in whose receiver is given its positions by the host (GeoPositionReceiver); permission is granted at once.
namespace System.Device.Location
{
    /// <summary>
    /// State of a position source.
    /// </summary>
    public enum GeoPositionStatus
    {
        /// <summary>Positions are given.</summary>
        Ready,

        /// <summary>The source is starting.</summary>
        Initializing,

        /// <summary>The source gives no position.</summary>
        NoData,

        /// <summary>The source is off.</summary>
        Disabled
    }
}
