/*
 * Keeps a live copy of each added gate's start, width and threshold. AddGate reads the current
 * values and registers change triggers on the gate's three properties. Each trigger callback
 * updates the copy under the lock object given to the constructor, which the list and all
 * observers share. ClearGates, also used by Dispose, disposes every observer's triggers and
 * empties the list.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    internal class ConfigurationGatePositionsAccessor : IDisposable
    {
        public ConfigurationGatePositionsAccessor(object lockObject)
        {
            // A null lock throws ArgumentNullException; the same object then guards the list and
            // every observer.
            if (lockObject == null) throw new ArgumentNullException(nameof(lockObject));
            _lock = lockObject;
            _gateDatas = new List<GateObserverData>();
        }

        public void AddGate(IGate gate)
        {
            lock (_lock)
            {
                // The observer is given the shared lock, not one of its own.
                var gateObserverData = new GateObserverData(gate, _lock);
                _gateDatas.Add(gateObserverData);
            }
        }

        public void ClearGates()
        {
            lock (_lock)
            {
                foreach (var gateData in _gateDatas)
                {
                    gateData.Dispose();
                }
                // Calling this again on an empty list does nothing, so Dispose after ClearGates
                // only repeats an empty pass.
                _gateDatas.Clear();
            }
        }

        public void Dispose()
        {
            ClearGates();
        }


        private class GateObserverData : IDisposable
        {
            public uint Id { get; }

            /// <summary>
            /// Read under the shared lock so Start, Width and Threshold are never read in the
            /// middle of a trigger callback's update.
            /// </summary>
            public GatePositions Positions
            {
                get
                {
                    lock (_lock)
                    {
                        return _positions;
                    }
                }
            }

            public GateObserverData(IGate gate, object lockObject)
            {
                Id = gate.ID;
                _lock = lockObject;

                // The starting values are read once here; later changes arrive only through the
                // triggers below.
                _positions = new GatePositions
                {
                    Start = gate.Start.Value,
                    Width = gate.Width.Value,
                    Threshold = gate.Threshold.Value
                };
                
                _startActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.Start, OnGateStartConfigurationChanged);
                _widthActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.Width, OnGateWidthConfigurationChanged);
                _thresholdActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(gate.Threshold, OnGateThresholdConfigurationChanged);
            }

            /// <summary>
            /// Each callback changes one field under the shared lock, so it cannot interleave with
            /// a read of Positions.
            /// </summary>
            private void OnGateStartConfigurationChanged(double start)
            {
                lock (_lock)
                {
                    _positions.Start = start;
                }
            }

            private void OnGateWidthConfigurationChanged(double width)
            {
                lock (_lock)
                {
                    _positions.Width = width;
                }
            }

            private void OnGateThresholdConfigurationChanged(double threshold)
            {
                lock (_lock)
                {
                    _positions.Threshold = threshold;
                }
            }

            public void Dispose()
            {
                // The triggers are disposed under the shared lock, so this cannot run while a
                // callback holds the lock and writes.
                lock (_lock)
                {
                    _startActionTrigger?.Dispose();
                    _widthActionTrigger?.Dispose();
                    _thresholdActionTrigger?.Dispose();
                }
            }
            
            private readonly PropertyChangeActionTrigger _startActionTrigger;
            private readonly PropertyChangeActionTrigger _widthActionTrigger;
            private readonly PropertyChangeActionTrigger _thresholdActionTrigger;
            private readonly object _lock;
            private GatePositions _positions;
        }

        private readonly List<GateObserverData> _gateDatas;
        private readonly object _lock;
    }
}
