// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// A gate of a group, as the stand-in pipeline lays out its echoes and readings.
    /// </summary>
    public class GateLayout
    {
        /// <summary>Gets or sets the gate identifier.</summary>
        public ushort Id { get; set; } = 1;

        /// <summary>Gets or sets the gate start, in seconds from the pulse.</summary>
        public double Start { get; set; } = 2e-6;

        /// <summary>Gets or sets the gate range, in seconds.</summary>
        public double Range { get; set; } = 4e-6;

        /// <summary>Gets or sets the gate threshold, in percent of the full screen height.</summary>
        public double Threshold { get; set; } = 20.0;
    }
}
