/*
 * Passes business cycle data to subscribed handlers as an EnvelopeCycle. Handlers are added and
 * removed under a lock, and the subscriber count decides whether WriteData does any work.
 * WriteData picks the envelope whose group ID matches the configured accessor and creates the
 * cycle on first use with the current percentage mode and depth axis. It then refreshes the cycle
 * and hands that one instance to each handler. The accessor, depth axis and percentage mode should
 * be set before the first matching data arrives, because the cycle keeps the values it was built
 * with.
 */
using System;
using System.Collections.Generic;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Axes;
using Minoza.Model.Layout.Configuration;

namespace Minoza.Model.Layout.Data
{
    internal class EnvelopeCycleBusinessPipelineAdapter
    {
        /// <summary>
        /// Guards the handler list and the production flag.
        /// </summary>
        private readonly object _lock;

        private readonly IList<TwoDimensionalCycleHandler> _twoDimensionalCycleHandlers;

        /// <summary>
        /// Cached result of the subscriber count, refreshed on every subscribe and unsubscribe so
        /// WriteData can return early without counting.
        /// </summary>
        private bool _productionNeeded;
        /// <summary>
        /// Created on the first successful write and reused for every later one.
        /// </summary>
        private EnvelopeCycle _cycle;
        private IGroupDataAccessor _envelopeScanGroupDataAccessor;

        private float _percentageMode;
        private Axes.IAxis _depthAxis;

        private int TotalClientCount => _twoDimensionalCycleHandlers.Count;

        public EnvelopeCycleBusinessPipelineAdapter()
        {
            _lock = new object();
            _twoDimensionalCycleHandlers = new List<TwoDimensionalCycleHandler>();
            _productionNeeded = false;
        }

        public void SetEnvelopeScanGroupDataAccessor(IGroupDataAccessor groupDataAccessor)
        {
            if (groupDataAccessor == null)
            {
                throw new ArgumentNullException(nameof(groupDataAccessor));
            }

            _envelopeScanGroupDataAccessor = groupDataAccessor;
        }

        public void SetDepthAxis(Axes.IAxis depthAxis)
        {
            _depthAxis = depthAxis;
        }

        public void SubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler)
        {
            lock (_lock)
            {
                _twoDimensionalCycleHandlers.Add(cycleHandler);
                UpdateProductionNeeded();
            }
        }

        public void UnsubscribeCycleHandler(TwoDimensionalCycleHandler cycleHandler)
        {
            lock (_lock)
            {
                _twoDimensionalCycleHandlers.Remove(cycleHandler);
                UpdateProductionNeeded();
            }
        }

        public void WriteData(IBusinessCycleData data)
        {
            IMultiContextCScanEnvelopeData multiContextCScanEnvelopeData;
            lock (_lock)
            {
                if (!_productionNeeded)
                {
                    return;
                }

                // Data is dropped until an initialized accessor is set, since its GroupDataID
                // picks which envelope is used.
                if (_envelopeScanGroupDataAccessor == null || !_envelopeScanGroupDataAccessor.IsInitialized)
                {
                    return;
                }

                // The matching envelope is chosen under the lock and then used outside it.
                multiContextCScanEnvelopeData = GetMatchingEnvelopeData(data, _envelopeScanGroupDataAccessor.GroupDataID);

                if (multiContextCScanEnvelopeData == null)
                {
                    return;
                }
            }

            // The cycle update runs outside the lock, so subscriptions may change meanwhile; the
            // handlers are then called under the lock with the updated cycle.
            UpdateCycle(multiContextCScanEnvelopeData);
            CallHandlers();
        }

        public void SetPercentageMode(float percentageMode)
        {
            _percentageMode = percentageMode;
        }

        private void UpdateCycle(IMultiContextCScanEnvelopeData multiContextCScanDataEnvelope)
        {
            if (_cycle == null)
            {
                // The percentage mode and depth axis are read only here, so later calls to
                // SetPercentageMode or SetDepthAxis do not reach a cycle that already exists.
                _cycle = new EnvelopeCycle(multiContextCScanDataEnvelope, _percentageMode, _depthAxis);
            }

            _cycle.UpdateSource(multiContextCScanDataEnvelope);
        }

        private void UpdateProductionNeeded()
        {
            // Zero handlers turns production off, so WriteData returns at once.
            _productionNeeded = TotalClientCount > 0;
        }

        private void CallHandlers()
        {
            lock (_lock)
            {
                foreach (var cycleHandler in _twoDimensionalCycleHandlers)
                {
                    // Every handler receives the same shared cycle object.
                    cycleHandler(_cycle);
                }
            }
        }

        /// <summary>
        /// Returns the first envelope whose group ID equals the given ID, or null when none
        /// matches.
        /// </summary>
        private IMultiContextCScanEnvelopeData GetMatchingEnvelopeData(IBusinessCycleData cycleData, int groupDataIndex)
        {
            foreach (var dataEnvelope in cycleData.MultiContextCScanDataEnvelopes)
            {
                if (dataEnvelope.EnvelopeData.GroupDataID == groupDataIndex)
                {
                    return dataEnvelope;
                }
            }

            return null;
        }
    }
}
