/*
 * Receives business cycle data and passes the total focusing method end scan that matches the
 * configured group to every subscribed handler, wrapped in a reusable cycle object. The cycle is
 * created once and then re-pointed at each new data collection. Changing the amplitude palette
 * discards it, so the next write recreates it with the new bounds. When a GPU destination is
 * configured, publishing an empty cycle clears that group's end-scan data on the GPU instead of
 * notifying handlers.
 */
using System.Collections.Generic;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Data;
using Minoza.DataComponent;
using Minoza.Model.Layout.Configuration;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// Business pipeline adapter for TFM end cycle production.
    /// </summary>
    internal class TotalFocusingMethodEndScanCycleBusinessPipelineAdapter : IEmptyCyclePublisher
    {
        private readonly object _dataAccessLock = new object();


        private readonly List<TwoDimensionalCycleWithPaletteHandler> _twoDimensionalCycleWithPaletteHandlers =
            new List<TwoDimensionalCycleWithPaletteHandler>();

        private int TotalClientCount => _twoDimensionalCycleWithPaletteHandlers.Count;

        /// <summary>
        /// Rebuilt after every subscribe and unsubscribe, and the previous one is disposed. Because
        /// of this, the list never changes underneath the cached enumerator. It stays null until
        /// the first subscription.
        /// </summary>
        private IEnumerator<TwoDimensionalCycleWithPaletteHandler> _paletteHandlersEnumerator;


        private TotalFocusingMethodEndScanCycle _cycle;
        private IGroupDataAccessor _groupDataAccessor;
        private IGpuDestination _gpuDestination;
        private bool _productionNeeded;
        private float _amplitudePaletteStart;
        private float _amplitudePaletteEnd;

        private uint _groupId;

        /// <summary>
        /// The GPU destination is optional. Passing none keeps PublishEmptyCycle on the handler
        /// path.
        /// </summary>
        public void SetGroupDataAccessor(uint groupId, IGroupDataAccessor groupDataAccessor, IGpuDestination gpu = null)
        {
            if (groupDataAccessor == null)
                throw new System.ArgumentNullException(nameof(groupDataAccessor));

            _groupId = groupId;
            _groupDataAccessor = groupDataAccessor;
            _gpuDestination = gpu;
        }

        public void SubscribeCycleHandler(TwoDimensionalCycleWithPaletteHandler cycleHandler)
        {
            lock (_dataAccessLock)
            {
                _paletteHandlersEnumerator?.Dispose();
                _twoDimensionalCycleWithPaletteHandlers.Add(cycleHandler);
                _paletteHandlersEnumerator = _twoDimensionalCycleWithPaletteHandlers.GetEnumerator();
                UpdateProductionNeeded();
            }
        }

        public void UnsubscribeCycleHandler(TwoDimensionalCycleWithPaletteHandler cycleHandler)
        {
            lock (_dataAccessLock)
            {
                _paletteHandlersEnumerator?.Dispose();
                _twoDimensionalCycleWithPaletteHandlers.Remove(cycleHandler);
                _paletteHandlersEnumerator = _twoDimensionalCycleWithPaletteHandlers.GetEnumerator();
                UpdateProductionNeeded();
            }
        }

        /// <summary>
        /// Returns without work when there are no subscribers, the accessor is missing or
        /// uninitialized, or no end scan matches the group. The lock is dropped and retaken between
        /// the lookup and the update, so the cycle may be cleared in between and is then rebuilt.
        /// </summary>
        public void WriteData(IBusinessCycleData cycleData)
        {
            IVolumetricPolylineDataCollection tfmEnd;

            lock (_dataAccessLock)
            {
                if (!_productionNeeded)
                    return;

                if (_groupDataAccessor == null || !_groupDataAccessor.IsInitialized)
                    return;

                tfmEnd = GetMatchingVolumetricPolylineDataCollection(cycleData, _groupDataAccessor.GroupDataID);
                if (tfmEnd == null)
                    return;
            }

            lock (_dataAccessLock)
            {
                UpdateCycle(tfmEnd);
                CallOldTfmHandlers(_cycle);
            }
        }


        /// <summary>
        /// With a GPU destination only the GPU data is cleared and handlers are not called. Without
        /// one, handlers receive the shared empty instance.
        /// </summary>
        public void PublishEmptyCycle()
        {
            lock (_dataAccessLock)
            {
                if (_gpuDestination is not null)
                {
                    ClearTfmEnd();
                    return;
                }

                CallOldTfmHandlers(EmptyTwoDimensionalCycleWithPalette.Instance);
            }
        }

        public void SetAmplitudePaletteProperties(double start, double end)
        {
            lock (_dataAccessLock)
            {
                _amplitudePaletteStart = (float)start;
                _amplitudePaletteEnd = (float)end;
                ClearCache();
            }
        }

        /// <summary>
        /// Takes no lock of its own. Within this class it runs only from
        /// SetAmplitudePaletteProperties, which already holds _dataAccessLock.
        /// </summary>
        public void ClearCache()
        {
            _cycle?.Dispose();
            _cycle = null;
        }

        /// <summary>
        /// The palette bounds are captured only at creation, which is why palette changes go
        /// through ClearCache.
        /// </summary>
        private void UpdateCycle(IVolumetricPolylineDataCollection volumetricPolylineDataCollection)
        {
            if (_cycle == null)
            {
                _cycle = new TotalFocusingMethodEndScanCycle(volumetricPolylineDataCollection,
                    _amplitudePaletteStart,
                    _amplitudePaletteEnd);
            }
            else
            {
                _cycle.UpdateSource(volumetricPolylineDataCollection);
            }
        }

        private void UpdateProductionNeeded()
        {
            _productionNeeded = TotalClientCount > 0;
        }

        private void ClearTfmEnd()
        {
            // Clears only the TfmEnd data of this adapter's group id.
            _gpuDestination.Clear(new[] { _groupId }, GpuDataType.TfmEnd);
        }

        /// <summary>
        /// Rewinds the cached enumerator so each call walks the handlers from the start. Nothing is
        /// called before the first subscription.
        /// </summary>
        private void CallOldTfmHandlers(ITwoDimensionalCycleWithPalette cycle)
        {
            if (_paletteHandlersEnumerator == null)
                return;

            _paletteHandlersEnumerator.Reset();
            while (_paletteHandlersEnumerator.MoveNext())
                _paletteHandlersEnumerator.Current(cycle);
        }


        /// <summary>
        /// Returns the first end scan whose group id matches, or null when none does.
        /// </summary>
        private IVolumetricPolylineDataCollection GetMatchingVolumetricPolylineDataCollection(
            IBusinessCycleData cycleData,
            int groupDataID)
        {
            foreach (var tfmEndScan in cycleData.TotalFocusingMethodEndScans)
            {
                if (tfmEndScan.GroupDataID == groupDataID)
                    return tfmEndScan;
            }

            return null;
        }
    }
}
