namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// A gate measure: the gate, the event it detects and the peak it measures.
    /// </summary>
    public interface IThicknessMeasure
    {
        /// <summary>
        /// Gets the gate.
        /// </summary>
        GateID Gate { get; }

        /// <summary>
        /// Gets the event the gate detects.
        /// </summary>
        GateEventType Event { get; }

        /// <summary>
        /// Gets the peak the gate measures.
        /// </summary>
        GatePeakType PeakType { get; }
    }
}
