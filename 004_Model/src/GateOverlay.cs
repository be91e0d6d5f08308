/*
 * Keeps one gate's drawable segments for a two-dimensional display and rebuilds them through
 * UpdateSegments whenever the gate collection, the gate values, the probe formation, an axis
 * bound, the selected context or the gate's synchronization type changes. Positions come from the
 * positioning provider per context id and gate id. Which segments get built depends on the gate's
 * configuration type, whether curved sound-path display is enabled, and whether the overlay
 * follows the cursor context. The dictionary is replaced with Swap, or cleared when the
 * synchronization type is anything but None, and matching start and end indicators are placed on
 * the vertical axis. Dispose detaches every event and observer attached in the constructor.
 */
using System;
using System.Collections.Generic;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Disposable;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Tool;
using IContext = Minoza.Model.UltrasoundTechnology.IContext;

namespace Minoza.Model.Layout
{
    internal sealed class GateOverlay : ITwoDimensionalGate, IDisposable
    {
        /// <summary>
        /// Holds the trigger on the selected context id and, when DisplayOnCursor is true, the
        /// trigger on the cursor context; Dispose disposes and empties both together.
        /// </summary>
        private readonly List<PropertyChangeActionTrigger> _currentContextObserver = new List<PropertyChangeActionTrigger>();
        private readonly IInternalDisplayAxis _horizontalDisplayAxis;
        private readonly IInternalDisplayAxis _verticalDisplayAxis;
        private readonly IContextGatePositioningProvider _positioningProvider;
        private readonly ISynchronizedBusinessContextAndGateList _contextAndGatesList;
        /// <summary>
        /// Starts false and is never written inside this class; only callers change it through
        /// IsSelected.
        /// </summary>
        private readonly ValueProperty<bool> _isSelected = PropertiesUtils.CreateValueProperty(false);
        private readonly ValueProperty<bool> _isVisible = PropertiesUtils.CreateValueProperty(true);
        /// <summary>
        /// For SoundPath gates this picks between per-context positions and the two vertical edge
        /// segments that UpdateTrueDepthOffCursor builds.
        /// </summary>
        private readonly bool _displayCurvedGateInSoundPath;
        /// <summary>
        /// Unlike the other dependencies this one isn't null-checked; it is only read when
        /// DisplayOnCursor is true.
        /// </summary>
        private readonly IValueProperty<IContext> _currentContext;
        private readonly DisposableComposite _observers = new DisposableComposite();
        /// <summary>
        /// Not readonly because HandleCurrentContextChanged replaces it when the selected context
        /// changes, since CurrentContextGate may then resolve to a different gate.
        /// </summary>
        private PropertyChangeActionTrigger _synchronizationTypeObserver;

        public GateOverlay(GateID id,
            IInternalDisplayAxis horizontalDisplayAxis,
            IInternalDisplayAxis verticalDisplayAxis,
            IContextGatePositioningProvider angleCorrectedPositioningProvider,
            ISynchronizedBusinessContextAndGateList contextAndGatesList,
            IValueProperty<IContext> currentContext,
            bool displayOnCursor,
            bool displayCurvedGateInSoundPath)
        {
            if (horizontalDisplayAxis == null)
            {
                throw new ArgumentNullException("horizontalDisplayAxis");
            }

            if (verticalDisplayAxis == null)
            {
                throw new ArgumentNullException("verticalDisplayAxis");
            }

            if (angleCorrectedPositioningProvider == null)
            {
                throw new ArgumentNullException("angleCorrectedPositioningProvider");
            }

            if (contextAndGatesList == null)
            {
                throw new ArgumentNullException("contextAndGatesList");
            }

            Id = id;
            DisplayOnCursor = displayOnCursor;
            _horizontalDisplayAxis = horizontalDisplayAxis;
            _verticalDisplayAxis = verticalDisplayAxis;
            _positioningProvider = angleCorrectedPositioningProvider;
            _contextAndGatesList = contextAndGatesList;
            _currentContext = currentContext;
            _displayCurvedGateInSoundPath = displayCurvedGateInSoundPath;
            // Runs before any subscription so segments exist from the start; the gate for Id must
            // already resolve here, and an unsupported configuration type makes construction throw
            // NotSupportedException.
            UpdateSegments();

            _contextAndGatesList.GateCollectionChanged += HandleGateCollectionChanged;
            _contextAndGatesList.GatesChanged += HandleGatesChanged;
            _positioningProvider.FormationChanged += HandleFormationChanged;

            // Each bound of either reference axis triggers a full rebuild, because the true-depth
            // edge segments sit at the horizontal axis start and end.
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_horizontalDisplayAxis.InternalReferenceAxis.Start, OnHorizontalAxisStartChanged));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_horizontalDisplayAxis.InternalReferenceAxis.End, OnHorizontalAxisEndChanged));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_verticalDisplayAxis.InternalReferenceAxis.Start, OnVerticalAxisStartChanged));
            _observers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_verticalDisplayAxis.InternalReferenceAxis.End, OnVerticalAxisEndChanged));
            // Watches the synchronization type of the gate resolved at this moment only; a context
            // switch rebinds it.
            _synchronizationTypeObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(CurrentContextGate.SynchronizationType, OnGateSynchronizationTypeChanged);
            _currentContextObserver.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_contextAndGatesList.Contexts.ContextSelector.SelectedContextID, HandleCurrentContextChanged));

            // Only cursor overlays follow the cursor context; other overlays react to the selected
            // context id alone.
            if (DisplayOnCursor)
            {
                _currentContextObserver.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_currentContext, HandleContextGateChanged));
            }
        }

        /// <summary>
        /// Events are detached first, so no handler can start a rebuild while the observers and
        /// properties are being torn down.
        /// </summary>
        public void Dispose()
        {
            _contextAndGatesList.GateCollectionChanged -= HandleGateCollectionChanged;
            _contextAndGatesList.GatesChanged -= HandleGatesChanged;
            _positioningProvider.FormationChanged -= HandleFormationChanged;
            _currentContextObserver.ForEach(observer => observer.Dispose());
            _currentContextObserver.Clear();
            _isSelected.Dispose();
            _isVisible.Dispose();
            _synchronizationTypeObserver.Dispose();
            _observers.Clear();
        }

        public GateID Id { get; }

        /// <summary>
        /// Read on every access, so indicators built later take the colour of whichever gate is
        /// current at that moment.
        /// </summary>
        public BaseUtil.Net.Value.Presentation.Color Color => CurrentContextGate.Start.Color;

        /// <summary>
        /// Resolved afresh on every access: if gates are not per context, the group gate keyed by
        /// Id is used; otherwise the key pairs the selected context id, cast to uint, with Id, so
        /// selected context 3 gives ByContextGates[(3, Id)].
        /// </summary>
        private IGate CurrentContextGate
        {
            get
            {
                IInternalCscanGateAccessor gatesAccessor = _contextAndGatesList.CScanGateAccessor;

                if (!gatesAccessor.AreGatesByContext.Value)
                {
                    return gatesAccessor.ByGroupGates[Id];
                }

                return gatesAccessor.ByContextGates[new ContextGateID((uint)_contextAndGatesList.Contexts.ContextSelector.SelectedContextID.Value, Id)];
            }
        }

        public GateConfigurationType GateConfigurationType => CurrentContextGate.ConfigurationType.Value;

        public IChoiceProperty<GateSynchronizationType> GateSynchronizationType => CurrentContextGate.SynchronizationType;

        public IAxis XAxis => _horizontalDisplayAxis.ReferenceAxis;

        public IAxis YAxis => _verticalDisplayAxis.ReferenceAxis;

        public IValueProperty<bool> IsSelected => _isSelected;
        public IValueProperty<bool> IsVisible => _isVisible;

        public bool DisplayOnCursor { get; }

        /// <summary>
        /// Keys are context ids on the sound-path cursor and per-context paths, and 0 or 0 and 1 on
        /// the true-depth paths.
        /// </summary>
        public IObservableReadOnlyDictionary<int, TwoDimensionalSegment> Segments => SegmentsInternal;

        public ObservableDictionary<int, TwoDimensionalSegment> SegmentsInternal { get; } = new ObservableDictionary<int, TwoDimensionalSegment>();

        /// <summary>
        /// SoundPath with curved display uses per-context positions; SoundPath without it draws the
        /// same two edge segments as TrueDepth off-cursor, whatever DisplayOnCursor says; TrueDepth
        /// splits on DisplayOnCursor; any other type throws.
        /// </summary>
        public void UpdateSegments()
        {
            if (GateConfigurationType == GateConfigurationType.SoundPath && _displayCurvedGateInSoundPath)
            {
                UpdateSoundPathSegments();
            }
            else if (GateConfigurationType == GateConfigurationType.SoundPath && !_displayCurvedGateInSoundPath)
            {
                UpdateTrueDepthOffCursor();
            }
            else if (GateConfigurationType == GateConfigurationType.TrueDepth)
            {
                UpdateTrueDepthSegments();
            }
            else
            {
                throw new NotSupportedException($"Invalid or unsupported gate configuration type '{GateConfigurationType}'.");
            }
        }

        private void UpdateSoundPathSegments()
        {
            if (DisplayOnCursor)
            {
                UpdateSoundPathOnCursor();
            }
            else
            {
                UpdateSoundPathOffCursor();
            }
        }

        /// <summary>
        /// Builds a single entry keyed by the cursor context id from the first position the
        /// provider returns; unlike the off-cursor path, it swaps the segment in even when
        /// synchronization is not None, and only the indicators are removed.
        /// </summary>
        private void UpdateSoundPathOnCursor()
        {
            Dictionary<int, TwoDimensionalSegment> segments = new Dictionary<int, TwoDimensionalSegment>();

            IContext context = _currentContext.Value;
            int contextID = (Int32)context.ID;
            TwoDimensionalSegment absoluteGatePosition = _positioningProvider.GetContextGatePositions(contextID, (int)Id)[0];
            // New points are built from the provider's coordinates, so the dictionary does not
            // hold the provider's segment instances.
            segments.Add(contextID, new TwoDimensionalSegment { Start = new TwoDimensionalPoint(absoluteGatePosition.Start.X, absoluteGatePosition.Start.Y), End = new TwoDimensionalPoint(absoluteGatePosition.End.X, absoluteGatePosition.End.Y) });
            UpdateIndicators(absoluteGatePosition);
            SegmentsInternal.Swap(segments);
        }

        /// <summary>
        /// Adds one entry per context in the collection but places indicators only for the selected
        /// context; if no context carries the selected id, the indicators stay as they were.
        /// </summary>
        private void UpdateSoundPathOffCursor()
        {
            Dictionary<int, TwoDimensionalSegment> segments = new Dictionary<int, TwoDimensionalSegment>();
            int selectedID = _contextAndGatesList.Contexts.ContextSelector.SelectedContextID.Value;

            // Two contexts with the same ID would make Dictionary.Add throw ArgumentException.
            foreach (IContext context in _contextAndGatesList.Contexts)
            {
                int contextID = (Int32)context.ID;
                TwoDimensionalSegment absoluteGatePosition = _positioningProvider.GetContextGatePositions(contextID, (int)Id)[0];
                segments.Add(contextID, new TwoDimensionalSegment { Start = new TwoDimensionalPoint(absoluteGatePosition.Start.X, absoluteGatePosition.Start.Y), End = new TwoDimensionalPoint(absoluteGatePosition.End.X, absoluteGatePosition.End.Y) });

                if (context.ID != selectedID)
                {
                    continue;
                }

                UpdateIndicators(absoluteGatePosition);
            }

            // A synchronized gate shows no segments at all, so everything built above is
            // discarded.
            if (GateSynchronizationType.Value != UltrasoundTechnology.Gate.GateSynchronizationType.None)
            {
                SegmentsInternal.Clear();
            }
            else
            {
                SegmentsInternal.Swap(segments);
            }
        }

        private void UpdateTrueDepthSegments()
        {
            if (DisplayOnCursor)
            {
                UpdateTrueDepthOnCursor();
            }
            else
            {
                UpdateTrueDepthOffCursor();
            }
        }

        /// <summary>
        /// Produces a single segment under key 0 from the cursor context's first gate position.
        /// </summary>
        private void UpdateTrueDepthOnCursor()
        {
            int contextID = (Int32)_currentContext.Value.ID;
            TwoDimensionalSegment trueDepthGatePosition = _positioningProvider.GetContextGatePositions(contextID, (int)Id)[0];
            SegmentsInternal.Swap(new Dictionary<int, TwoDimensionalSegment>() {
                { 0, new TwoDimensionalSegment { Start = new TwoDimensionalPoint(trueDepthGatePosition.Start.X, trueDepthGatePosition.Start.Y), End = new TwoDimensionalPoint(trueDepthGatePosition.End.X, trueDepthGatePosition.End.Y) } }
            });
            UpdateIndicators(trueDepthGatePosition);
        }

        /// <summary>
        /// Draws two vertical segments at the horizontal axis start and end, spanning the gate's
        /// start Y to end Y and ignoring the provider's X values; with an X axis of 0 to 100 and a
        /// gate of 10 to 25 the result is (0,10)-(0,25) and (100,10)-(100,25).
        /// </summary>
        private void UpdateTrueDepthOffCursor()
        {
            int contextID = _contextAndGatesList.Contexts.ContextSelector.SelectedContextID.Value;
            TwoDimensionalSegment trueDepthGatePosition = _positioningProvider.GetContextGatePositions(contextID, (int)Id)[0];

            if (GateSynchronizationType.Value != UltrasoundTechnology.Gate.GateSynchronizationType.None)
            {
                SegmentsInternal.Clear();
            }
            else
            {
                SegmentsInternal.Swap(new Dictionary<int, TwoDimensionalSegment>() {
                    { 0, new TwoDimensionalSegment { Start = new TwoDimensionalPoint(XAxis.Start.Value, trueDepthGatePosition.Start.Y), End = new TwoDimensionalPoint(XAxis.Start.Value, trueDepthGatePosition.End.Y) } },
                    { 1, new TwoDimensionalSegment { Start = new TwoDimensionalPoint(XAxis.End.Value, trueDepthGatePosition.Start.Y), End = new TwoDimensionalPoint(XAxis.End.Value, trueDepthGatePosition.End.Y) } }
                });
            }
            // Indicators are refreshed on both branches, and UpdateIndicators checks the
            // synchronization type itself.
            UpdateIndicators(trueDepthGatePosition);
        }

        /// <summary>
        /// Only the vertical axis receives indicators, at the gate's start Y and end Y in the
        /// current gate colour; when synchronization is not None, indicators are removed from both
        /// axes.
        /// </summary>
        private void UpdateIndicators(TwoDimensionalSegment gatePosition)
        {
            if (GateSynchronizationType.Value != UltrasoundTechnology.Gate.GateSynchronizationType.None)
            {
                _horizontalDisplayAxis.InternalElements.RemoveIndicators();
                _verticalDisplayAxis.InternalElements.RemoveIndicators();
            }
            else
            {
                AxisIndicator startAxisIndicator = new AxisIndicator(Color) { Position = { Value = gatePosition.Start.Y } };
                AxisIndicator endAxisIndicator = new AxisIndicator(Color) { Position = { Value = gatePosition.End.Y } };
                _verticalDisplayAxis.InternalElements.SwapIndicators(new[] { startAxisIndicator, endAxisIndicator });
            }
        }

        private void HandleGateCollectionChanged(object sender, EventArgs e) => UpdateSegments();
        private void HandleGatesChanged(object sender, EventArgs e) => UpdateSegments();
        private void HandleFormationChanged(object sender, EventArgs e) => UpdateSegments();
        private void HandleContextGateChanged(IContext context) => UpdateSegments();

        /// <summary>
        /// The synchronization observer is rebound first so it watches the new context's gate. In
        /// curved sound-path mode only the indicators move, using the id passed in, and the
        /// segments are left as they are; every other mode rebuilds.
        /// </summary>
        private void HandleCurrentContextChanged(int currentContextId)
        {
            _synchronizationTypeObserver.Dispose();
            _synchronizationTypeObserver = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(CurrentContextGate.SynchronizationType, OnGateSynchronizationTypeChanged);

            if (_displayCurvedGateInSoundPath && GateConfigurationType == GateConfigurationType.SoundPath)
            {
                TwoDimensionalSegment absoluteGatePosition = _positioningProvider.GetContextGatePositions(currentContextId, (int)Id)[0];
                UpdateIndicators(absoluteGatePosition);
            }
            else
            {
                UpdateSegments();
            }
        }

        /// <summary>
        /// Each of these handlers ignores its argument and runs a full rebuild.
        /// </summary>
        private void OnGateSynchronizationTypeChanged(GateSynchronizationType value) => UpdateSegments();
        private void OnHorizontalAxisStartChanged(double value) => UpdateSegments();
        private void OnHorizontalAxisEndChanged(double value) => UpdateSegments();
        private void OnVerticalAxisStartChanged(double value) => UpdateSegments();
        private void OnVerticalAxisEndChanged(double value) => UpdateSegments();
    }
}
