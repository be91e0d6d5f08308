// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The sound velocity a group uses for one wave type: the material velocity and the user offset on it.
    /// </summary>
    public interface IVelocity
    {
        /// <summary>
        /// The velocity used, in metres per second.
        /// </summary>
        IBoundedValue<double> TotalVelocity { get; }

        /// <summary>
        /// The difference between the velocity used and the material velocity, in metres per second.
        /// </summary>
        IBoundedValue<double> Offset { get; }

        /// <summary>
        /// Whether the velocity used differs from the material velocity.
        /// </summary>
        IObservableValue<bool> IsCustomVelocity { get; }

        /// <summary>
        /// Brings the velocity back to the material velocity.
        /// </summary>
        void Reset();
    }
}
