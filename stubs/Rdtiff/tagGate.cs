// Stand-in for the legacy RDTIFF file library (device side), which can't be had: a plain reader of a legacy file
// format of its own (see LegacyFileReader).
namespace Rdtiff
{
    /// <summary>
    /// The settings of a legacy gate, as the setup header gives them.
    /// </summary>
    public class tagGate
    {
        /// <summary>The gate.</summary>
        public tagEGate Gate;

        /// <summary>How the gate measures.</summary>
        public tagEGateMeasurementMode MeasurementMode;

        /// <summary>Which peak the gate takes.</summary>
        public tagEGatePeakMode PeakMode;

        /// <summary>The edge that crosses the gate's threshold.</summary>
        public tagFblUTGate_enumThresholdType ThresholdType;

        /// <summary>The geometry the gate follows.</summary>
        public tagEGateGeometry Geometry;
    }
}
