using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// The solids that draw the probes of an assembly.
    /// </summary>
    public interface IProbeSolids
    {
        /// <summary>
        /// Gets the casing of the pulsing transducer.
        /// </summary>
        ITransformableSolid PulserTransducerCasingSolid { get; }

        /// <summary>
        /// Gets the casing of the receiving transducer, or null.
        /// </summary>
        ITransformableSolid ReceiverTransducerCasingSolid { get; }

        /// <summary>
        /// Gets the wedge of the pulser.
        /// </summary>
        ITransformableSolid PulserWedgeSolid { get; }

        /// <summary>
        /// Gets the wedge of the receiver, or null.
        /// </summary>
        ITransformableSolid ReceiverWedgeSolid { get; }

        /// <summary>
        /// Gets whether the solids are visible.
        /// </summary>
        IValueProperty<bool> AreSolidsVisible { get; }

        /// <summary>
        /// Gets whether the elements are visible.
        /// </summary>
        IValueProperty<bool> AreElementsVisible { get; }

        /// <summary>
        /// Gets the elements of the pulser.
        /// </summary>
        IObservableList<ITransformableSolid> PulserElementSolids { get; }

        /// <summary>
        /// Gets the elements of the receiver.
        /// </summary>
        IObservableList<ITransformableSolid> ReceiverElementSolids { get; }
    }
}
