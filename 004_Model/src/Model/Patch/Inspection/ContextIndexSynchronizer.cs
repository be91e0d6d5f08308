/*
 * Keeps a group's selected context ID, its index position and an optional read-only playback index
 * position consistent with each other. The index position and the probe index offset share one
 * change handler. That handler picks the context from the position. A change to the selected
 * context ID moves the position to match the context. Either change also recomputes the playback
 * position when that feature is on. Two ignore flags stop the value written by one handler from
 * triggering the other.
 */
using System;
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.Inspection
{
    /// <summary>
    /// Synchronizes the current context, the index position, and the playback index position
    /// taking into account the index offset/translation.
    /// </summary>
    internal sealed class ContextIndexSynchronizer : IDisposable
    {
        private readonly IBoundedValue<double> _indexPosition;
        private readonly IBoundedValue<double> _indexOffset;

        private readonly IContextSelector _contextSelector;
        private readonly IndexPositionConverter _indexPositionConverter;
        /// <summary>
        /// Null unless canUpdatePlaybackIndexPosition was true. Every use sits behind that flag,
        /// and Dispose uses a null check.
        /// </summary>
        private readonly ObservableValue<long> _playbackIndexPosition;

        private readonly bool _canSynchronizeIndexPositionAndCurrentContext;
        private readonly bool _canUpdatePlaybackIndexPosition;
        private readonly IInternalGroup _currentGroup;
        private readonly bool _oneLineScan;
        private readonly bool _inAcquisition;
        /// <summary>
        /// Re-entrancy guards. Each is true only while a handler writes the other value, so the
        /// event that write raises is dropped.
        /// </summary>
        private bool _ignoreContextEvents;
        private bool _ignoreIndexEvents;

        public IObservableValue<long> PlaybackIndexPosition
        {
            get
            {
                return _playbackIndexPosition;
            }
        }

        public ContextIndexSynchronizer(
            IBoundedValue<double> indexPosition,
            IInternalGroup currentGroup,
            IDataArea dataArea,
            bool canSynchronizeIndexPositionAndCurrentContext,
            bool canUpdatePlaybackIndexPosition,
            bool oneLineScan,
            bool inAcquisition)
        {
            indexPosition.ThrowIfNull("indexPosition");
            currentGroup.ThrowIfNull("currentGroup");
            dataArea.ThrowIfNull("dataArea");

            _currentGroup = currentGroup;
            _indexPosition = indexPosition;
            // Offset from the group's probe positioning. Its changes are handled like index
            // position changes.
            _indexOffset = currentGroup.InternalProbeAssembly.InternalMechanicalSettings.ProbePositioning.IndexOffset;
            _contextSelector = currentGroup.FormationSettings.Contexts.Value.ContextSelector;
            _canSynchronizeIndexPositionAndCurrentContext = canSynchronizeIndexPositionAndCurrentContext;
            _canUpdatePlaybackIndexPosition = canUpdatePlaybackIndexPosition;
            _indexPositionConverter = new IndexPositionConverter(dataArea);
            _oneLineScan = oneLineScan;
            _inAcquisition = inAcquisition;

            // Initial sync runs before RegisterToEvents, so the context write here raises no
            // handler of this class.
            if (canSynchronizeIndexPositionAndCurrentContext)
            {
                UpdateCurrentContextFromIndexPosition();
            }

            if (canUpdatePlaybackIndexPosition)
            {
                // The playback value starts at 0 and is then set from the current index position.
                _playbackIndexPosition = CreatePlaybackIndexPositionObservableValue();
                UpdatePlaybackIndexPositionFromIndexPosition();
            }

            RegisterToEvents();
        }

        public void Dispose()
        {
            UnregisterFromEvents();
            _playbackIndexPosition?.Dispose();
        }

        private void RegisterToEvents()
        {
            _indexPosition.ValueChanged += OnIndexPositionOrOffsetChanged;
            _indexOffset.ValueChanged += OnIndexPositionOrOffsetChanged;
            _contextSelector.SelectedContextID.PropertyChanged += OnCurrentContextIdChanged;
        }

        private void UnregisterFromEvents()
        {
            _indexPosition.ValueChanged -= OnIndexPositionOrOffsetChanged;
            _indexOffset.ValueChanged -= OnIndexPositionOrOffsetChanged;
            _contextSelector.SelectedContextID.PropertyChanged -= OnCurrentContextIdChanged;
        }

        private void OnIndexPositionOrOffsetChanged(object sender, EventArgs e)
        {
            // Set while UpdateIndexPositionFromCurrentContext writes the position, so that write
            // does not choose the context again.
            if (_ignoreIndexEvents)
            {
                return;
            } 

            if (_canSynchronizeIndexPositionAndCurrentContext)
            {
                // Writing the context ID raises PropertyChanged. The flag makes
                // OnCurrentContextIdChanged ignore that event.
                _ignoreContextEvents = true;
                UpdateCurrentContextFromIndexPosition();
                _ignoreContextEvents = false;
            }

            if (_canUpdatePlaybackIndexPosition)
            {
                // The playback position follows the index position even when context
                // synchronization is off.
                UpdatePlaybackIndexPositionFromIndexPosition();
            }
        }

        private void OnCurrentContextIdChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only changes to the selected ID's Value property are handled.
            if (_ignoreContextEvents || e.PropertyName != "Value")
            {
                return;
            }

            if (_canSynchronizeIndexPositionAndCurrentContext)
            {
                _ignoreIndexEvents = true;
                UpdateIndexPositionFromCurrentContext();
                _ignoreIndexEvents = false;
            }

            if (_canUpdatePlaybackIndexPosition)
            {
                UpdatePlaybackIndexPositionFromCurrentContext();
            }
        }

        /// <summary>
        /// Moves the index position to match the selected context. Example: a linear, one-line scan
        /// in acquisition with offset 5 and position 12 passes 17 to the converter. If the
        /// converter returns 20, the position becomes 15. The shift is removed after conversion, so
        /// the stored position stays in its own frame.
        /// </summary>
        private void UpdateIndexPositionFromCurrentContext()
        {
            int currentContextID = _contextSelector.SelectedContextID.Value;
            int contextCount = _contextSelector.Contexts.AvailableValues.Count;
            double linearAtZeroPositionOffset = GetLinearAtZeroPositionOffset();
            
            double contextIndex = _indexPosition.Value + linearAtZeroPositionOffset;

            double newContextIndex = _indexPositionConverter.ContextIndexToIndexPosition(
                currentContextID,
                contextCount,
                contextIndex,
                _indexPosition.Unit,
                _indexOffset.Value,
                _indexOffset.Unit);

            _indexPosition.Value = newContextIndex - linearAtZeroPositionOffset;
        }
        
        /// <summary>
        /// Returns the raw offset value only for a linear formation during a one-line scan in
        /// acquisition; otherwise 0, and positions are passed to the converter unchanged.
        /// </summary>
        private double GetLinearAtZeroPositionOffset()
        {
            if (_currentGroup.FormationSettings.Type.Value != FormationType.Linear || !_oneLineScan || !_inAcquisition)
            {
                return 0;
            }
            
            return _indexOffset.Value;
        }

        /// <summary>
        /// Uses the same shift as UpdateIndexPositionFromCurrentContext, so both directions share
        /// one frame.
        /// </summary>
        private void UpdateCurrentContextFromIndexPosition()
        {
            int contextCount = _contextSelector.Contexts.AvailableValues.Count;
            double linearAtZeroPositionOffset = GetLinearAtZeroPositionOffset();

            double indexPosition = _indexPosition.Value + linearAtZeroPositionOffset;

            int newCurrentContextID = _indexPositionConverter.IndexPositionToContextIndex(
                indexPosition,
                _indexPosition.Unit,
                contextCount,
                _indexOffset.Value,
                _indexOffset.Unit);

            _contextSelector.SelectedContextID.Value = newCurrentContextID;
        }

        /// <summary>
        /// Uses the unshifted index position, unlike the two context and position updates above.
        /// </summary>
        private void UpdatePlaybackIndexPositionFromCurrentContext()
        {
            int currentContextID = _contextSelector.SelectedContextID.Value;
            int contextCount = _contextSelector.Contexts.AvailableValues.Count;
            long newPlaybackContextIndex = _indexPositionConverter.ContextIndexToPlaybackIndexPosition(
                currentContextID,
                contextCount,
                _indexPosition.Value,
                _indexPosition.Unit,
                _indexOffset.Value,
                _indexOffset.Unit);

            _playbackIndexPosition.SetValue(newPlaybackContextIndex);
        }

        /// <summary>
        /// Also uses the unshifted position. The converter maps it through the context count and
        /// offset to a whole playback index.
        /// </summary>
        private void UpdatePlaybackIndexPositionFromIndexPosition()
        {
            int contextCount = _contextSelector.Contexts.AvailableValues.Count;
            long newPlaybackContextIndex = _indexPositionConverter.IndexPositionToPlaybackIndexPosition(
                _indexPosition.Value,
                _indexPosition.Unit,
                contextCount,
                _indexOffset.Value,
                _indexOffset.Unit);

            _playbackIndexPosition.SetValue(newPlaybackContextIndex);
        }

        /// <summary>
        /// The value is built read-only with an unknown unit type. This class changes it only
        /// through SetValue.
        /// </summary>
        private static ObservableValue<long> CreatePlaybackIndexPositionObservableValue()
        {
            return new BaseUtil.Net.Value.Builder.ObservableValueBuilder<long>("ContextIndexSynchronizer")
                .SetValue(0)
                .SetUnitType(UnitType.Unknown)
                .SetReadOnly(true)
                .BuildResult("PlaybackIndexPosition");
        }

    }
}
