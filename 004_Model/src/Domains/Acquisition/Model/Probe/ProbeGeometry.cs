/*
 * Holds the renderable solids of a probe: the transducer, receiver and wedge outlines, plus
 * observable lists of per-element solids. It is built from either a phased-array or a conventional
 * probe. UpdateGeometry refreshes the outer solids in place through Update. The element lists are
 * either rebuilt, with old items disposed and a new list swapped in, or updated in place for
 * wedge-only changes. Receiver geometry is filled only when the receiver is a different object
 * from the pulser. RemoveGeometry empties the content but keeps the objects for reuse, while
 * Dispose releases them.
 */
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.PhasedArray;
using Minoza.Model.Tool;
using System;
using System.Collections.Generic;
using Lock = BaseUtil.Net.Lock;

namespace Minoza.Model.Probe
{
    /// <summary>
    /// Owns all probe geometry information. We copy those informations from cross product not to open a market to outside world.
    /// </summary>
    public class ProbeGeometry : IProbeGeometry, IDisposable
    {
        /// <summary>
        /// Pulser element solids. For a conventional probe this list holds at most one item.
        /// </summary>
        private readonly LocalObservableList<ITransformableSolid> _transducerElementShapes = new LocalObservableList<ITransformableSolid>(null);

        /// <summary>
        /// Stays empty for conventional probes and when the receiver is the same object as the
        /// pulser.
        /// </summary>
        private readonly LocalObservableList<ITransformableSolid> _receiverElementShapes = new LocalObservableList<ITransformableSolid>(null);

        public IObservableList<ITransformableSolid> TransducerElementShapes
        {
            get { return _transducerElementShapes; }
        }

        public IObservableList<ITransformableSolid> ReceiverElementShapes
        {
            get { return _receiverElementShapes; }
        }

        private readonly TransformableSolid _transducerShape;
        public ITransformableSolid TransducerShape
        {
            get { return _transducerShape; }
        }

        /// <summary>
        /// Assigned only by the phased-array constructor, so it is null for conventional instances.
        /// RemoveGeometry and Dispose therefore use ?. on it.
        /// </summary>
        private readonly TransformableSolid _receiverShape;
        public ITransformableSolid ReceiverShape
        {
            get { return _receiverShape; }
        }

        private readonly TransformableSolid _wedgeShape;
        public ITransformableSolid WedgeShape
        {
            get { return _wedgeShape; }
        }

        /// <summary>
        /// True only when a distinct receiver and a dual wedge both exist.
        /// </summary>
        public bool IsDualProbe { get; private set; }

        /// <summary>
        /// Precondition: the probe needs either a Wedge or a DualWedge. The single Wedge is used
        /// when present, and DualWedge only when Wedge is null.
        /// </summary>
        public ProbeGeometry(IPhasedArrayProbe phasedArrayProbe)
        {
            phasedArrayProbe.ThrowIfNull();

            var transducer = phasedArrayProbe.Pulser;
            // Example: a probe whose Receiver is the same reference as Pulser gets a null
            // receiver. Its receiver solid then holds only nulls and the receiver element list
            // stays empty.
            var receiver = ReferenceEquals(phasedArrayProbe.Receiver, transducer) ? null : phasedArrayProbe.Receiver;
            IsDualProbe = receiver != null && phasedArrayProbe.DualWedge != null;

            var wedgeShape = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.Shape.Solid : phasedArrayProbe.Wedge.Shape.Solid;
            var wedgeTopCountour = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.TopContour : phasedArrayProbe.Wedge.TopContour;
            var wedgeSideCountour = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.SideContour : phasedArrayProbe.Wedge.SideContour;
            var wedgeTransform = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.Shape.Transform : phasedArrayProbe.Wedge.Shape.Transform;
            var probeTransform = phasedArrayProbe.Shape.Transform;

            _transducerShape = new TransformableSolid(transducer.Shape.Solid, transducer.TopContour.Contour, transducer.SideContour.Contour, null, transducer.Shape.Transform);
            _wedgeShape = new TransformableSolid(wedgeShape, wedgeTopCountour.Contour, wedgeSideCountour.Contour, null, wedgeTransform);

            BuildPhasedArrayElements(transducer, _transducerElementShapes);

            // Created even when the receiver is null, so that later UpdateGeometry calls have an
            // object to Update.
            _receiverShape = new TransformableSolid(receiver?.Shape.Solid, receiver?.TopContour.Contour, receiver?.SideContour.Contour, null, receiver?.Shape.Transform);
            BuildPhasedArrayElements(receiver, _receiverElementShapes);
        }

        /// <summary>
        /// No receiver exists here: _receiverShape stays null and IsDualProbe stays false.
        /// </summary>
        public ProbeGeometry(IConventionalProbe conventionalProbe)
        {
            conventionalProbe.ThrowIfNull();

            var transducer = conventionalProbe.Pulser;
            var wedge = conventionalProbe.Wedge;
            var probeTransform = conventionalProbe.Shape.Transform;

            _transducerShape = new TransformableSolid(transducer.Shape.Solid, transducer.TopContour.Contour, transducer.SideContour.Contour, null, transducer.Shape.Transform);
            _wedgeShape = new TransformableSolid(wedge.Shape.Solid, wedge.TopContour.Contour, wedge.SideContour.Contour, null, wedge.Shape.Transform);

            BuildConventionalElements(transducer);
        }

        /// <summary>
        /// Calls _receiverShape.Update without a null check, so this needs an instance built by the
        /// phased-array constructor. With isWedge false, it refreshes the transducer and receiver
        /// solids and rebuilds both element lists, and leaves the wedge untouched. With isWedge
        /// true, it refreshes the wedge and updates element solids in place, and leaves the outer
        /// transducer and receiver solids untouched.
        /// </summary>
        public void UpdateGeometry(IPhasedArrayProbe phasedArrayProbe, bool isWedge)
        {
            phasedArrayProbe.ThrowIfNull();

            var transducer = phasedArrayProbe.Pulser;
            var receiver = ReferenceEquals(phasedArrayProbe.Receiver, transducer) ? null : phasedArrayProbe.Receiver;
            IsDualProbe = receiver != null && phasedArrayProbe.DualWedge != null;

            // Unlike the constructor, this takes the whole Shape, whose Solid and Transform are
            // read at the update below.
            var wedgeShape = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.Shape : phasedArrayProbe.Wedge.Shape;
            var wedgeTopCountour = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.TopContour : phasedArrayProbe.Wedge.TopContour;
            var wedgeSideCountour = phasedArrayProbe.Wedge == null ? phasedArrayProbe.DualWedge.SideContour : phasedArrayProbe.Wedge.SideContour;
            var probeTransform = phasedArrayProbe.Shape.Transform;

            if (!isWedge)
            {
                _transducerShape.Update(transducer.Shape.Solid, transducer.TopContour.Contour, transducer.SideContour.Contour, null, transducer.Shape.Transform);
                _receiverShape.Update(receiver?.Shape.Solid, receiver?.TopContour.Contour, receiver?.SideContour.Contour, null, receiver?.Shape.Transform);
                BuildPhasedArrayElements(transducer, _transducerElementShapes);
                BuildPhasedArrayElements(receiver, _receiverElementShapes);
            }
            else
            {
                // The in-place path changes the existing items and does not modify either list.
                ConformTransducerShapeToWedge(transducer, _transducerElementShapes);
                ConformTransducerShapeToWedge(receiver, _receiverElementShapes);
                _wedgeShape.Update(wedgeShape.Solid, wedgeTopCountour.Contour, wedgeSideCountour.Contour, null, wedgeShape.Transform);
            }
        }

        /// <summary>
        /// Conventional refresh: the receiver is never touched and the single element is rebuilt.
        /// </summary>
        public void UpdateGeometry(IConventionalProbe conventionalProbe)
        {
            conventionalProbe.ThrowIfNull();

            var transducer = conventionalProbe.Pulser;
            var wedge = conventionalProbe.Wedge;
            var probeTransform = conventionalProbe.Shape.Transform;

            _transducerShape.Update(transducer.Shape.Solid, transducer.TopContour.Contour, transducer.SideContour.Contour, null, transducer.Shape.Transform);
            _wedgeShape.Update(wedge.Shape.Solid, wedge.TopContour.Contour, wedge.SideContour.Contour, null, wedge.Shape.Transform);

            BuildConventionalElements(transducer);
        }

        /// <summary>
        /// Disposes the old solids before building new ones. Elements without a shape are skipped,
        /// so the list can be shorter than Elements. Example: 16 elements with 2 lacking a shape
        /// give 14 solids. A later wedge update then sees 14 against 16 and leaves them unchanged.
        /// </summary>
        private void BuildPhasedArrayElements(IPhasedArrayTransducer transducer, LocalObservableList<ITransformableSolid> elementSolids)
        {
            DisposeElements(elementSolids);

            var list = new List<TransformableSolid>();
            // A null transducer, as for a receiver shared with the pulser, leaves the list empty.
            if (transducer?.Elements != null)
            {
                foreach (var element in transducer.Elements)
                {
                    if (element.Shape == null)
                        continue;

                    list.Add(new TransformableSolid(element.Shape.Solid, null, null, null, element.Shape.Transform));
                }
            }
            elementSolids.Swap(list);
        }

        /// <summary>
        /// Pairs list item i with element i. The count check returns early when they differ, which
        /// happens after any element was skipped at build time.
        /// </summary>
        private static void ConformTransducerShapeToWedge(IPhasedArrayTransducer transducer, LocalObservableList<ITransformableSolid> elementSolids)
        {
            if (!IsNumberOfElementsEqual(transducer, elementSolids))
                return;

            for (int i = 0; i < elementSolids.Count; i++)
            {
                var shape = (TransformableSolid)elementSolids[i];
                var element = transducer.Elements[i];

                if (element.Shape == null)
                    continue;

                shape.Update(element.Shape.Solid, null, null, null, element.Shape.Transform);
            }
        }

        private static bool IsNumberOfElementsEqual(IPhasedArrayTransducer transducer, LocalObservableList<ITransformableSolid> elementSolids)
        {
            return transducer != null && elementSolids.Count == transducer.Elements.Count;
        }

        /// <summary>
        /// Prefers the rectangular element. If the rectangular element exists without a shape, the
        /// round element is tried. With neither element present, the list is left empty after the
        /// clear.
        /// </summary>
        private void BuildConventionalElements(IConventionalTransducer transducer)
        {
            DisposeElements(_transducerElementShapes);

            if (transducer.RectangularElement == null && transducer.RoundElement == null)
                return;

            var list = new List<TransformableSolid>();
            if (transducer.RectangularElement?.Shape != null)
                list.Add(new TransformableSolid(transducer.RectangularElement.Shape.Solid, null, null, null, transducer.RectangularElement.Shape.Transform));
            else if (transducer.RoundElement?.Shape != null)
                list.Add(new TransformableSolid(transducer.RoundElement.Shape.Solid, null, null, null, transducer.RoundElement.Shape.Transform));

            _transducerElementShapes.Swap(list);
        }

        /// <summary>
        /// Disposes each solid, then empties the list by swapping in a new empty list.
        /// </summary>
        private void DisposeElements(LocalObservableList<ITransformableSolid> elementSolids)
        {
            if (elementSolids == null)
                return;

            foreach (var item in elementSolids)
                (item as TransformableSolid)?.Dispose();
            elementSolids.Swap(new List<ITransformableSolid>());
        }

        /// <summary>
        /// Leaves the outer solids alive with null content, so that a later UpdateGeometry can
        /// refill them.
        /// </summary>
        public void RemoveGeometry()
        {
            DisposeElements(_transducerElementShapes);
            DisposeElements(_receiverElementShapes);

            _transducerShape.Update(null, null, null, null, null);
            _receiverShape?.Update(null, null, null, null, null);
            _wedgeShape.Update(null, null, null, null, null);
        }

        /// <summary>
        /// Releases the element solids and the outer solids. The ?. allows a null receiver solid on
        /// conventional instances.
        /// </summary>
        public void Dispose()
        {
            DisposeElements(_transducerElementShapes);
            DisposeElements(_receiverElementShapes);

            _transducerShape?.Dispose();
            _wedgeShape?.Dispose();
            _receiverShape?.Dispose();
        }
    }
}
