/*
 * Keeps the positioning segments of one gate, for the currently selected context, in an observable
 * dictionary that a two-dimensional layout can draw. The constructor checks its four reference
 * arguments, fills the segments once, and then subscribes to gate-collection, gate and
 * beam-formation change events. Each of those events rebuilds the whole dictionary through
 * UpdateSegments. Color and configuration type are read live from whichever gate the C-scan
 * accessor currently resolves. Dispose detaches the three handlers and disposes the two owned flag
 * properties.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Lock;
using Color = BaseUtil.Net.Value.Presentation.Color;
using Minoza.Model.Layout.Axes;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout
{
    internal sealed class EndScanLayoutGate : ITwoDimensionalGate, IDisposable
    {
        private readonly IBeamFormationPositioningProvider _positioningProvider;
        private readonly ISynchronizedBusinessContextAndGateList _contextAndGatesList;
        private readonly ValueProperty<bool> _isSelected = PropertiesUtils.CreateValueProperty(false);
        private readonly ValueProperty<bool> _isVisible = PropertiesUtils.CreateValueProperty(true);

        /// <summary>
        /// Resolved on every read, so Color and GateConfigurationType follow the current selection
        /// and gate mode. When gates are kept by context, the key pairs the selected context ID,
        /// cast to uint, with this gate's ID. Otherwise the gate is looked up by its ID alone among
        /// the group gates.
        /// </summary>
        private IGate CurrentContextGate
        {
            get
            {
                IInternalCscanGateAccessor cscanGateAccessor = _contextAndGatesList.CScanGateAccessor;

                return cscanGateAccessor.AreGatesByContext.Value
                           ? cscanGateAccessor.ByContextGates[new ContextGateID(
                                 (uint)_contextAndGatesList.Contexts.ContextSelector.SelectedContextID.Value, Id)]
                           : cscanGateAccessor.ByGroupGates[Id];
            }
        }

        /// <summary>
        /// Initializes a new instance 
        /// </summary>
        /// <param name="id">The identifier of the gate</param>
        /// <param name="volumetricIndexAxis">ScanAxis</param>
        /// <param name="volumetricDepthAxis">DataAxis</param>
        /// <param name="volumetricPositioningProvider">VolumetricPositioner</param>
        /// <param name="contextAndGatesList">Holder of contexts and gates</param>
        public EndScanLayoutGate(
            GateID id,
            IAxis volumetricIndexAxis,
            IAxis volumetricDepthAxis,
            IBeamFormationPositioningProvider volumetricPositioningProvider,
            ISynchronizedBusinessContextAndGateList contextAndGatesList)
        {
            // Each reference argument is checked before any field is set, so a failed check throws
            // before any event subscription happens.
            if (volumetricIndexAxis == null)
            {
                throw new ArgumentNullException("volumetricIndexAxis");
            }

            if (volumetricDepthAxis == null)
            {
                throw new ArgumentNullException("volumetricDepthAxis");
            }

            if (volumetricPositioningProvider == null)
            {
                throw new ArgumentNullException("volumetricPositioningProvider");
            }

            if (contextAndGatesList == null)
            {
                throw new ArgumentNullException("contextAndGatesList");
            }

            Id = id;
            XAxis = volumetricIndexAxis;
            YAxis = volumetricDepthAxis;
            _positioningProvider = volumetricPositioningProvider;
            _contextAndGatesList = contextAndGatesList;

            // The segments are filled before the handlers are attached, so the dictionary holds
            // data even if no change event ever fires.
            UpdateSegments();

            // These subscriptions keep this gate reachable from the event sources until Dispose
            // removes them.
            _contextAndGatesList.GateCollectionChanged += HandleGateCollectionChanged;
            _contextAndGatesList.GatesChanged += HandleGatesChanged;
            _positioningProvider.FormationChanged += HandleFormationChanged;
        }

        /// <summary>
        ///   Gets the gate ID.
        /// </summary>
        public GateID Id { get; }

        /// <summary>
        /// The color
        /// </summary>
        public Color Color => CurrentContextGate.Start.Color;

        /// <summary>
        /// The gate configuration type.
        /// </summary>
        public GateConfigurationType GateConfigurationType => CurrentContextGate.ConfigurationType.Value;

        /// <summary>
        /// Gets the horizontal axis.
        /// </summary>
        public IAxis XAxis { get; }

        /// <summary>
        /// Gets the vertical axis.
        /// </summary>
        public IAxis YAxis { get; }

        /// <summary>
        /// Gets a value indicating whether it is selected.
        /// </summary>
        public IValueProperty<bool> IsSelected => _isSelected;

        /// <summary>
        ///   Gets whether the layout window corresponding to layout is visible or not for this gate.
        /// </summary>
        public IValueProperty<bool> IsVisible => _isVisible;

        /// <summary>
        ///   Gets the segments.
        /// </summary>
        public IObservableReadOnlyDictionary<int, TwoDimensionalSegment> Segments => SegmentsInternal;

        public bool DisplayOnCursor { get; }

        public ObservableDictionary<int, TwoDimensionalSegment> SegmentsInternal { get; } = new ObservableDictionary<int, TwoDimensionalSegment>();

        /// <summary>
        /// Dispose
        /// </summary>
        public void Dispose()
        {
            // Removes exactly the three handlers added in the constructor. Without this, the
            // sources would keep calling UpdateSegments on a gate the layout no longer uses.
            _contextAndGatesList.GateCollectionChanged -= HandleGateCollectionChanged;
            _contextAndGatesList.GatesChanged -= HandleGatesChanged;
            _positioningProvider.FormationChanged -= HandleFormationChanged;
            _isSelected.Dispose();
            _isVisible.Dispose();
        }

        /// <summary>
        /// Rebuilds every segment from the provider for the selected context and this gate's ID,
        /// replacing the previous contents. An empty positioning list leaves the dictionary empty.
        /// </summary>
        public void UpdateSegments()
        {
            int contextId = _contextAndGatesList.Contexts.ContextSelector.SelectedContextID.Value;
            IReadOnlyList<TwoDimensionalSegment> positioning =
                _positioningProvider.GetContextGatePositions(contextId, (int)Id);

            // Keys are assigned in the provider's order, so three positions become keys 0, 1 and
            // 2.
            int index = 0;
            var newInternalSegments = new Dictionary<int, TwoDimensionalSegment>();
            foreach (TwoDimensionalSegment segment in positioning)
            {
                // Each entry gets new segment and point objects built from the provider's
                // coordinates, rather than the provider's segment instance itself.
                TwoDimensionalSegment internalSegment = segment;
                newInternalSegments.Add(
                    index++,
                    new TwoDimensionalSegment
                        {
                            Start = new TwoDimensionalPoint(internalSegment.Start.X, internalSegment.Start.Y),
                            End = new TwoDimensionalPoint(internalSegment.End.X, internalSegment.End.Y)
                        });
            }

            // The full set is built first and then handed over in one Swap call, so the dictionary
            // is never left half filled while the loop runs.
            SegmentsInternal.Swap(newInternalSegments);
        }

        /// <summary>
        /// Every event handler ignores its arguments and does a full rebuild, because any of these
        /// changes can move or remove the gate's segments.
        /// </summary>
        private void HandleGatesChanged(object sender, EventArgs e)
        {
            UpdateSegments();
        }

        private void HandleGateCollectionChanged(object sender, EventArgs e)
        {
            UpdateSegments();
        }

        private void HandleFormationChanged(object sender, EventArgs e)
        {
            UpdateSegments();
        }
    }
}
