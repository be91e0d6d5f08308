using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// A gate as an A-scan draws it: its position in the units and in the ratios of the A-scan axes.
    /// </summary>
    public interface IGate
    {
        /// <summary>
        /// Gets the identifier of the gate.
        /// </summary>
        int Id { get; }

        /// <summary>
        /// Gets the start of the gate on the ultrasound axis.
        /// </summary>
        double AbsoluteStart { get; }

        /// <summary>
        /// Gets the width of the gate on the ultrasound axis.
        /// </summary>
        double AbsoluteWidth { get; }

        /// <summary>
        /// Gets the threshold of the gate on the amplitude axis.
        /// </summary>
        double AbsoluteThreshold { get; }

        /// <summary>
        /// Gets the start of the gate as a ratio of the ultrasound axis.
        /// </summary>
        double RatioOfUltrasoundAxisStart { get; }

        /// <summary>
        /// Gets the width of the gate as a ratio of the ultrasound axis.
        /// </summary>
        double RatioOfUltrasoundAxisWidth { get; }

        /// <summary>
        /// Gets the threshold of the gate as a ratio of the amplitude axis.
        /// </summary>
        double RatioOfAmplitudeAxisThreshold { get; }

        /// <summary>
        /// Gets whether the gate is on.
        /// </summary>
        bool IsEnabled { get; }

        /// <summary>
        /// Gets whether the gate is being edited.
        /// </summary>
        bool IsEditing { get; }

        /// <summary>
        /// Gets whether the gate is synchronized on another event.
        /// </summary>
        bool IsSynchronized { get; }

        /// <summary>
        /// Gets how the A-scan is synchronized.
        /// </summary>
        AScanSynchronizationType AscanSynchronizationType { get; }

        /// <summary>
        /// Gets whether the position of the gate comes from the data cycles.
        /// </summary>
        bool IsUpdatedFromDataCycle { get; }
    }
}
