using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The gates of a formation.
    /// </summary>
    public interface IGateCollection : IObservableReadOnlyList<IInternalGate>
    {
        /// <summary>
        /// Gets a gate by its identifier, or null.
        /// </summary>
        IInternalGate GetGate(GateID gateId);
    }
}
