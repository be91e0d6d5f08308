/*
 * Passes business cycle data to subscribed A-scan handlers. WriteData looks up the sample set
 * whose GroupDataID matches the index accessor. It builds a cached AScanCycle lazily, projected or
 * normal depending on IsProjected. It then refreshes the cycle's gates, source and I-crossing
 * position and hands that same instance to every handler. Setters that change how the cycle is
 * built drop the cache, so the next WriteData rebuilds it. All shared state is guarded by
 * _dataAccessLock. SetAScanSamplesDataIndexAccessor must be called before WriteData runs with a
 * subscriber, because WriteData reads its GroupDataID.
 */
using BaseUtil.Net.Extensions;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.UltrasoundTechnology;
using Minoza.Model.UltrasoundTechnology.Gate;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Layout.Data
{
    internal class AScanCycleBusinessPipelineAdapter
        : IEmptyCyclePublisher
    {
        /// <summary>
        /// WriteData, the setters and the subscription methods all take this one lock.
        /// </summary>
        private readonly object _dataAccessLock = new object();
        private readonly List<AscanCycleHandler> _ascanCycleHandlers = new List<AscanCycleHandler>();
        private readonly List<TwoDimensionalCycleHandler> _polylineCycleHandlers = new List<TwoDimensionalCycleHandler>();

        private INumericProperty<double> _formationStart;
        private INumericProperty<double> _formationRange;
        private IChoiceProperty<UltrasoundCorrectionType> _correctionType;
        private INumericProperty<double> _velocity;
        /// <summary>
        /// These enumerators are kept and replayed on every cycle instead of being allocated per
        /// call. Any Add or Remove on a List invalidates its enumerator, so a new one is fetched
        /// after each change.
        /// </summary>
        private IEnumerator<AscanCycleHandler> _ascanHandlerEnumerator;
        private IEnumerator<TwoDimensionalCycleHandler> _polylineHandlerEnumerator;
        /// <summary>
        /// This cycle is reused across WriteData calls. Null means the next WriteData creates a
        /// fresh one with the current settings.
        /// </summary>
        private AScanCycle _cycle;
        private IGroupDataAccessor _aScanSamplesDataIndexAccessor;
        /// <summary>
        /// This is true only while at least one handler is subscribed, and WriteData returns
        /// immediately otherwise.
        /// </summary>
        private bool _productionNeeded;
        private float _percentageMode;
        private bool _isSourceSynchronizationOnICrossing;
        private ILayoutGateCollection<GateID> _layoutGateCollection;
        private bool _isProjected;

        private int TotalClientCount => _ascanCycleHandlers.Count + _polylineCycleHandlers.Count;

        protected object DataAccessLock => _dataAccessLock;

        public bool IsProjected
        {
            get => _isProjected;
            set
            {
                // Only a real change drops the cache, so assigning the same value keeps the
                // current cycle.
                if (_isProjected != value)
                {
                    _isProjected = value;
                    lock (_dataAccessLock)
                    {
                        _cycle = null;
                    }
                }
            }
        }

        public AScanCycleBusinessPipelineAdapter()
        {
            // Both enumerators are created up front, so CallHandlers always has one to iterate,
            // even with no subscribers.
            UpdateAScanCycleEnumerator();
            UpdatePolylineCycleEnumerator();
        }

        public void SetAScanSamplesDataIndexAccessor(IGroupDataAccessor dataIndexAccessor)
        {
            dataIndexAccessor.ThrowIfNull($"{nameof(dataIndexAccessor)}");

            lock (_dataAccessLock)
            {
                _aScanSamplesDataIndexAccessor = dataIndexAccessor;
            }
        }

        public void SubscribeCycleHandler(AscanCycleHandler cycleHandler)
        {
            lock (_dataAccessLock)
            {
                // List.Add accepts duplicates, so subscribing a handler twice makes it run twice
                // per cycle. Remove takes out only one occurrence.
                _ascanCycleHandlers.Add(cycleHandler);
                UpdateAScanCycleEnumerator();
                // The production flag is recomputed after every list change.
                UpdateProductionNeeded();
            }
        }

        public void UnsubscribeCycleHandler(AscanCycleHandler cycleHandler)
        {
            lock (_dataAccessLock)
            {
                _ascanCycleHandlers.Remove(cycleHandler);
                UpdateAScanCycleEnumerator();
                UpdateProductionNeeded();
            }
        }

        public void SetPercentageMode(float percentageMode)
        {
            lock (_dataAccessLock)
            {
                _percentageMode = percentageMode;
                _cycle = null;
            }
        }

        public void SetSourceSynchronizationOnI(bool sourceSynchronizationOnICrossing)
        {
            lock (_dataAccessLock)
            {
                _isSourceSynchronizationOnICrossing = sourceSynchronizationOnICrossing;
                _cycle = null;
            }
        }

        public void WriteData(IBusinessCycleData businessCycleData)
        {
            var aScanSamples = businessCycleData.AScanSamples;
            var gateSynchronization = businessCycleData.GateSynchronization;

            // Note:
            // This method can potentially be running in another thread than the other methods
            // in this class due to the multithreaded business layout.
            // IAscanCycle class handles "_dataAccessLock" in the same way and has thread safe "Update" method.
            // In order to avoid deadlock, Lock sequence should be "_dataAccessLock" -> IAscanCycle.LockObject
            lock (_dataAccessLock)
            {
                // With no subscribers, no cycle is built and nothing is cached.
                if (!_productionNeeded)
                {
                    return;
                }

                // Phased array clients will only send the first A-Scan samples (with probe index 0) in cycle data
                // if not all the probes are used. 
                if (!TryGetAScanSampleForGroupDataId(aScanSamples, _aScanSamplesDataIndexAccessor.GroupDataID, out AScanSamples aScanSample))
                {
                    // When no sample set matches the group, the cached cycle is left as it was and
                    // no handler is called.
                    return;
                }

                // _cycle is passed by ref so that UpdateCycle can create the cycle and store it in
                // the cache.
                UpdateCycle(aScanSample, gateSynchronization, _isSourceSynchronizationOnICrossing, _percentageMode, ref _cycle);

                // Handlers run while the lock is still held, and each one receives the same cycle
                // instance.
                CallHandlers(_cycle);
            }
        }

        public void ClearCache()
        {
            lock (_dataAccessLock)
            {
                // Unlike the setters, which only drop the reference, this disposes the cached
                // cycle before clearing it.
                _cycle?.Dispose();
                _cycle = null;
            }
        }

        public void SetFormationLimits(INumericProperty<double> formationStart, INumericProperty<double> formationRange, IChoiceProperty<UltrasoundCorrectionType> correctionType)
        {
            // These properties are read only when a projected cycle is created. Setting them does
            // not clear the cache, so new values apply after the next rebuild.
            lock (DataAccessLock)
            {
                _formationStart = formationStart;
                _formationRange = formationRange;
                _correctionType = correctionType;
            }
        }

        public void SetGateConfigurationSource(ILayoutGateCollection<GateID> layoutGateCollection)
        {
            // Once this is set, each newly created cycle gets its gates initialised, and they are
            // initialised again whenever the incoming windows differ.
            _layoutGateCollection = layoutGateCollection ?? throw new ArgumentNullException(nameof(layoutGateCollection));
        }

        public void SetVelocity(INumericProperty<double> velocity)
        {
            lock (DataAccessLock)
            {
                _velocity = velocity;
            }
        }

        public void PublishEmptyCycle()
        {
            lock (DataAccessLock)
            {
                // The shared empty instance goes to the handlers, and the cached cycle is left
                // untouched.
                CallHandlers(EmptyAScanCycle.Instance);
            }
        }

        private void UpdateCycle(
            AScanSamples aScanSamples,
            IGateSynchronization gateSynchronization,
            bool sourceSynchronizationOnICrossing,
            float percentageMode,
            ref AScanCycle cycle)
        {
            // Only windows for the same group are kept. The list is materialised because it is
            // read several times below.
            var gateWindows = FilterGateWindowsForGroupDataId(gateSynchronization.GateWindows, _aScanSamplesDataIndexAccessor.GroupDataID).ToList();

            // A cycle is created only when the cache is empty, either at first use or after a
            // setter or ClearCache dropped it.
            if (cycle is null)
            {
                if (IsProjected)
                {
                    InitCycleProjected(aScanSamples, percentageMode, ref cycle);
                }
                else
                {
                    InitCycleNormal(aScanSamples, percentageMode, ref cycle);
                }

                if (!(_layoutGateCollection is null))
                {
                    cycle.InitializeGates(_layoutGateCollection, gateWindows, sourceSynchronizationOnICrossing);
                }
            }

            if (!(_layoutGateCollection is null))
            {
                // This check also runs straight after creation. Gates that were just initialised
                // from these windows normally compare equal here.
                if (!AreGatesTheSame(gateWindows, cycle.Gates))
                {
                    cycle.InitializeGates(_layoutGateCollection, gateWindows, sourceSynchronizationOnICrossing);
                }
            }

            bool gateWindowsAvailable = gateWindows.Any();

            // The source is updated before gate synchronisation, which uses these samples' signal
            // points.
            cycle.UpdateSource(aScanSamples);
            if (gateWindowsAvailable)
            {
                cycle.UpdateGateSynchronization(gateWindows, aScanSamples.SignalPoints, gateSynchronization, sourceSynchronizationOnICrossing);
            }

            // This runs on every cycle, even with no gate windows, and the cycle is told whether
            // windows were present.
            cycle.UpdateAbsoluteICrossingPosition(gateWindowsAvailable, gateSynchronization.AbsoluteICrossingPosition, aScanSamples.SignalPoints);
        }

        /// <summary>
        /// Gates count as the same when the counts match and every window's GateId is a key in the
        /// dictionary. Extents are not compared, so moved windows with the same ids do not trigger
        /// re-initialisation. For example, windows with ids 1 and 1 against gates {1, 2} give equal
        /// counts and both lookups hit, so the result is true.
        /// </summary>
        private static bool AreGatesTheSame(IReadOnlyList<IGateWindow> gateWindows, IReadOnlyDictionary<int, IGate> cycleGates)
        {
            if (gateWindows.Count != cycleGates.Count)
            {
                return false;
            }

            for (int index = 0; index < gateWindows.Count; index++)
            {
                if (!cycleGates.ContainsKey((int)gateWindows[index].GateId))
                {
                    return false;
                }
            }

            return true;
        }

        private void InitCycleNormal(AScanSamples aScanSamples, float percentageMode, ref AScanCycle cycle)
        {
            cycle = new AScanCycleNormal(percentageMode);
            cycle.Initialize(aScanSamples);
        }

        private void InitCycleProjected(AScanSamples aScanSamples, float percentageMode, ref AScanCycle cycle)
        {
            // Monitor locks are re-entrant, so taking DataAccessLock again while WriteData already
            // holds it does not block.
            lock (DataAccessLock)
            {
                cycle = new AScanCycleProjected(
                    percentageMode,
                    _formationStart,
                    _formationRange,
                    _correctionType,
                    _velocity);
                cycle.Initialize(aScanSamples);
            }
        }

        private void UpdateProductionNeeded()
        {
            _productionNeeded = TotalClientCount > 0;
        }

        private void UpdateAScanCycleEnumerator()
        {
            _ascanHandlerEnumerator?.Dispose();
            _ascanHandlerEnumerator = _ascanCycleHandlers.GetEnumerator();
        }

        private void UpdatePolylineCycleEnumerator()
        {
            _polylineHandlerEnumerator?.Dispose();
            _polylineHandlerEnumerator = _polylineCycleHandlers.GetEnumerator();
        }

        private void CallHandlers(IAscanCycle cycle)
        {
            // Reset rewinds the reused enumerator so each pass walks the list from the start.
            _ascanHandlerEnumerator.Reset();
            while (_ascanHandlerEnumerator.MoveNext())
            {
                _ascanHandlerEnumerator.Current(cycle);
            }

            _polylineHandlerEnumerator.Reset();
            while (_polylineHandlerEnumerator.MoveNext())
            {
                // Each polyline handler receives the same cycle cast to ITwoDimensionalCycle, so
                // the cycle must implement that interface.
                _polylineHandlerEnumerator.Current((ITwoDimensionalCycle)cycle);
            }
        }

        /// <summary>
        /// This returns the first sample set whose GroupDataID matches, in enumeration order.
        /// </summary>
        private static bool TryGetAScanSampleForGroupDataId(IEnumerable<AScanSamples> aScanSamples, int groupDataId, out AScanSamples aScanSample)
        {
            foreach (var currentAScanSample in aScanSamples)
            {
                if (currentAScanSample.GroupDataID == groupDataId)
                {
                    aScanSample = currentAScanSample;
                    return true;
                }
            }

            aScanSample = default;
            return false;
        }

        private static IEnumerable<IGateWindow> FilterGateWindowsForGroupDataId(IEnumerable<IGateWindow> gateWindows, int groupDataId)
        {
            // The filter is lazy, and UpdateCycle materialises it with ToList.
            return gateWindows.Where(gateWindow => gateWindow.GroupDataId == groupDataId);
        }
    }
}
