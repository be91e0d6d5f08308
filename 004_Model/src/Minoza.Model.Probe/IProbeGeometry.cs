using BaseUtil.Net.Collections;
using Minoza.Model.Tool;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// The shapes of a probe: transducer, elements and wedge.
    /// </summary>
    public interface IProbeGeometry
    {
        /// <summary>
        /// Gets the elements of the transducer.
        /// </summary>
        IObservableList<ITransformableSolid> TransducerElementShapes { get; }

        /// <summary>
        /// Gets the elements of the receiving transducer of a dual probe.
        /// </summary>
        IObservableList<ITransformableSolid> ReceiverElementShapes { get; }

        /// <summary>
        /// Gets the transducer.
        /// </summary>
        ITransformableSolid TransducerShape { get; }

        /// <summary>
        /// Gets the receiving transducer of a dual probe.
        /// </summary>
        ITransformableSolid ReceiverShape { get; }

        /// <summary>
        /// Gets the wedge.
        /// </summary>
        ITransformableSolid WedgeShape { get; }

        /// <summary>
        /// Gets whether the probe is a dual one.
        /// </summary>
        bool IsDualProbe { get; }
    }
}
