// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// An echo of an A-scan, as the stand-in pipeline writes it: its time and its height.
    /// </summary>
    public class EchoLayout
    {
        /// <summary>Gets or sets the time of the echo, in seconds from the pulse.</summary>
        public double Time { get; set; }

        /// <summary>Gets or sets the height of the echo, in percent of the full screen height.</summary>
        public double Amplitude { get; set; }
    }
}
