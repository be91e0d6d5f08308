using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The sound velocity settings of a group.
    /// </summary>
    public interface IVelocity
    {
        /// <summary>
        /// Gets the total velocity.
        /// </summary>
        INumericProperty<double> TotalVelocity { get; }

        /// <summary>
        /// Gets the wave type.
        /// </summary>
        IChoiceProperty<WaveType> WaveType { get; }

        /// <summary>
        /// Gets the wave type velocities.
        /// </summary>
        IObservableReadOnlyDictionary<WaveType, IWaveTypeVelocity> WaveTypeVelocities { get; }
    }
}
