/*
 * Works out whether the pulser frequency may be edited for a group technology and a selected
 * probe, and exposes the answer as a read-only observable bool. The answer is false with no probe
 * or with Technology.PulseEcho_Shot. Otherwise it follows whether the configured transducer's
 * probe key is the default model. It is recomputed when the probe is replaced through
 * UpdateSelectedProbe and when the configured transducer raises PropertyChanged for "Value".
 */
using System;
using System.ComponentModel;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using Minoza.BusinessCore;
using Minoza.Model.Diagnostic;
using Minoza.Model.Probe;


namespace Minoza.Model.UltrasoundTechnology
{
    internal sealed class PulserFrequencyAvailability : IDisposable
    {
        #region members
        private IInternalProbe _selectedProbe;
        private readonly Technology _groupTechnology;
        private readonly ObservableValue<bool> _isPulserFrequencyAvailable;
        #endregion

        #region properties
        public IObservableValue<bool> IsPulserFrequencyAvailable { get { return _isPulserFrequencyAvailable; } }
        #endregion

        #region constructors
        public PulserFrequencyAvailability(Technology groupTechnology, IInternalProbe probe)
        {
            // Only the constructor rejects a null probe. UpdateSelectedProbe accepts null, which
            // IsAvailable and the register and unregister guards handle.
            if (probe == null)
            {
                throw new ArgumentNullException("probe");
            }
            _groupTechnology = groupTechnology;
            _selectedProbe = probe;

            Action<string> propertyHandler = DiagnosticSingleton.HandlePropertyLogging;

            // Read-only to consumers. The initial value is computed now, and later values are set
            // only through UpdateAvailability.
            _isPulserFrequencyAvailable = ValueBuilderPool.Instance.GetObservableValueBuilderInstance<bool>(propertyHandler)
                .SetReadOnly(true)
                .SetValue(IsAvailable())
                .BuildResult("IsPulserFrequencyAvailable_Value");

            RegisterProbeEvents();
        }
        #endregion

        #region methods
        /// <summary>
        /// Unhooks from the old probe before replacing it, so no handler stays on the old
        /// transducer, then recomputes and hooks the new one.
        /// </summary>
        public void UpdateSelectedProbe(IInternalProbe probe)
        {
            UnregisterProbeEvents();
            _selectedProbe = probe;
            UpdateAvailability();
            RegisterProbeEvents();
        }

        /// <summary>
        /// Unhooks from the probe and drops it. The observable value keeps its last result, because
        /// nothing recomputes it here.
        /// </summary>
        public void Dispose()
        {
            UnregisterProbeEvents();
            _selectedProbe = null;
        }
        #endregion

        #region Utilitaries
        private bool IsAvailable()
        {
            if (_selectedProbe == null)
            {
                return false;
            }
            if (_groupTechnology == Technology.PulseEcho_Shot)
            {
                return false;
            }
            return _selectedProbe.ConfiguredTransducer.Value.ProbeKey.IsDefaultModel();
        }

        private void UpdateAvailability()
        {
            _isPulserFrequencyAvailable.SetValue(IsAvailable());
        }

        private void RegisterProbeEvents()
        {
            if (_selectedProbe == null)
            {
                return;
            }
            _selectedProbe.ConfiguredTransducer.PropertyChanged += OnConfiguredTransducerChanged;
        }

        private void UnregisterProbeEvents()
        {
            if (_selectedProbe == null)
            {
                return;
            }
            _selectedProbe.ConfiguredTransducer.PropertyChanged -= OnConfiguredTransducerChanged;
        }

        private void OnConfiguredTransducerChanged(object sender, PropertyChangedEventArgs eventArgs)
        {
            // Only a change of the transducer's Value can change the probe key, so other property
            // changes are ignored.
            if (eventArgs.PropertyName != "Value")
            {
                return;
            }

            UpdateAvailability();
        }
        #endregion
    }
}
