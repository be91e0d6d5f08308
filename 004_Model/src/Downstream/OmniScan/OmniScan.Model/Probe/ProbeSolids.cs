/*
 * Collects the 3D solids of a pulser and an optional receiver from their geometries, for display.
 * When a separate receiver geometry is given, its casing, wedge and element solids are used. When
 * it is not, the pulser geometry's own receiver casing and element shapes fill the receiver slots,
 * and the receiver wedge stays null. Solids and elements both start visible.
 */
using Minoza.BusinessCore.Mechanical;
using Minoza.Model.Tool;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// Represent probe solid data visualization.
    /// </summary>
    internal sealed class ProbeSolids : IProbeSolids
    {
        public ProbeSolids(IProbeGeometry pulser, IProbeGeometry receiver)
        {
            // The pulser geometry is required; the receiver may be null.
            pulser.ThrowIfNull();

            PulserTransducerCasingSolid = pulser.TransducerShape;
            ReceiverTransducerCasingSolid = receiver?.TransducerShape;

            PulserWedgeSolid = pulser.WedgeShape;
            ReceiverWedgeSolid = receiver?.WedgeShape;

            PulserElementSolids = pulser.TransducerElementShapes;
            ReceiverElementSolids = receiver?.TransducerElementShapes;

            // With no separate receiver geometry, the pulser geometry supplies the receiver casing
            // and elements, and ReceiverWedgeSolid stays null.
            if (receiver == null)
            {
                ReceiverTransducerCasingSolid = pulser.ReceiverShape;
                ReceiverElementSolids = pulser.ReceiverElementShapes;
            }

            AreSolidsVisible = PropertiesUtils.CreateValueProperty(true);

            AreElementsVisible = PropertiesUtils.CreateValueProperty(true);
        }

        public ITransformableSolid PulserTransducerCasingSolid { get; }
        public ITransformableSolid ReceiverTransducerCasingSolid { get; }
        public ITransformableSolid PulserWedgeSolid { get; }
        public ITransformableSolid ReceiverWedgeSolid { get; }
        public IValueProperty<bool> AreSolidsVisible { get; }
        public IValueProperty<bool> AreElementsVisible { get; }
        public IObservableList<ITransformableSolid> PulserElementSolids { get; }
        public IObservableList<ITransformableSolid> ReceiverElementSolids { get; }
    }
}
