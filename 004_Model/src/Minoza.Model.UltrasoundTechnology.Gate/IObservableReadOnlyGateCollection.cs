using BaseUtil.Net.Collections;

namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// A read-only observable collection of gates by key.
    /// </summary>
    public interface IObservableReadOnlyGateCollection<TKey> : IObservableReadOnlyDictionary<TKey, IGate>
    {
    }
}
