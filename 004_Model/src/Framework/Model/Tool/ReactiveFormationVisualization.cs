/*
 * Calls the observer's Update whenever what a formation visualization shows may have changed: its
 * visibility, the replacement of its TotalFocusingMethod computation zone, or a change inside the
 * current zone. A handler sits on at most one zone, tracked in _lastComputationZone, and moves
 * whenever the zone property's Value changes. Dispose detaches every handler added here.
 */
using System;
using System.ComponentModel;
using Minoza.Model.Display;
using Minoza.Model.UltrasoundTechnology.TotalFocusingMethod;

namespace Minoza.Model.Tool
{
    internal class ReactiveFormationVisualization : IDisposable
    {
        private readonly IFormationVisualizationObserver _observer;
        private readonly IFormationVisualization _formation;
        /// <summary>
        /// The zone whose ComputationZoneChanged is handled; it must be null before
        /// BindToComputationZone is called.
        /// </summary>
        private IComputationZone _lastComputationZone;

        public ReactiveFormationVisualization(IFormationVisualizationObserver observer, IFormationVisualization formation)
        {
            if (observer == null)
            {
                throw new ArgumentNullException("observer");
            }
            if (formation == null)
            {
                throw new ArgumentNullException("formation");
            }

            _observer = observer;
            _formation = formation;
            // Subscribes to replacement of the zone as well as binding the current one, so a zone
            // set later is picked up too.
            _formation.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.PropertyChanged += TotalFocusingMethodComputationZone_PropertyChanged;
            if (_formation.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.Value != null)
            {
                BindToComputationZone(_formation.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.Value);
            }
            _formation.IsVisible.PropertyChanged += FormationIsVisible_PropertyChanged;
        }

        private void TotalFocusingMethodComputationZone_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!e.PropertyName.Equals("Value"))
            {
                return;
            }
            // Unbinding first is required, because BindToComputationZone throws
            // InvalidOperationException while a previous zone is still recorded.
            UnregisterFromLastComputationZone();
            if (_formation.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.Value != null)
            {
                BindToComputationZone(_formation.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.Value);
            }
            // Update runs even when the new zone is null, so the observer also reacts to a zone
            // being removed.
            _observer.Update();
        }

        private void FormationIsVisible_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Any PropertyChanged on IsVisible triggers an update, with no filter on the property
            // name.
            _observer.Update();
        }

        public void Dispose()
        {
            _formation.TotalFocusingMethodVisualization.TotalFocusingMethodComputationZone.PropertyChanged -= TotalFocusingMethodComputationZone_PropertyChanged;
            _formation.IsVisible.PropertyChanged -= FormationIsVisible_PropertyChanged;

            UnregisterFromLastComputationZone();
        }

        private void UnregisterFromLastComputationZone()
        {
            if (_lastComputationZone == null)
            {
                return;
            }

            UnbindFromComputationZone(_lastComputationZone);
            // Clearing the field keeps the one-zone rule for the next bind.
            _lastComputationZone = null;
        }

        private void BindToComputationZone(IComputationZone computationZone)
        {
            if (computationZone == null)
            {
                return;
            }
            if (_lastComputationZone != null)
            {
                throw new InvalidOperationException("Last compuatation zone not unregistered.");
            }

            computationZone.ComputationZoneChanged += ComputationZoneChanged;
            _lastComputationZone = computationZone;
        }

        private void UnbindFromComputationZone(IComputationZone computationZone)
        {
            if (computationZone == null)
            {
                return;
            }

            computationZone.ComputationZoneChanged -= ComputationZoneChanged;
        }

        private void ComputationZoneChanged(object sender, EventArgs e)
        {
            _observer.Update();
        }
    }
}
