using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// An element of a phased array transducer.
    /// </summary>
    public interface ITransducerElement
    {
        /// <summary>
        /// Gets whether the element is enabled.
        /// </summary>
        IValueProperty<bool> IsEnabled { get; }
    }
}
