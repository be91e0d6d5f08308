using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Tool;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// Represents a transducer element (one piezoelectric crystal in a phased array probe).
    /// </summary>
    public class TransducerElement : ITransducerElement
    {
        private readonly ValueProperty<bool> _isEnabled;

        /// <summary>
        /// Gets whether this element is enabled to be generated/received.
        /// </summary>
        public IValueProperty<bool> IsEnabled => _isEnabled;

        /// <summary>
        /// Public constructor.
        /// </summary>
        public TransducerElement(IPhasedArrayElement element)
        {
            // element.Enabled is read once, here. The shown code writes nothing back to the
            // element when IsEnabled changes.
            var isEnabledValue =
                new ObservableValueBuilder<bool>().SetValue(element.Enabled)
                                                  .BuildResult();

            _isEnabled =
                PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>()
                                            .SetSourceValue(isEnabledValue)
                                            .BuildResult();
        }
    }
}
