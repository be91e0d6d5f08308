/*
 * Exposes the velocities of a total focusing method context group as an observable dictionary
 * keyed by the model wave type. The dictionary is filled at construction. It is rebuilt whenever
 * the group's velocities collection changes: a WaveTypeVelocity is created for each business key
 * and the whole set is swapped in together. Dispose removes the collection handler and clears the
 * group reference, so a second call returns early.
 */
#region Using Directives

using System;
using BaseUtil.Net;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.Specimen;

#endregion

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Adapter for the technology to allow observed by the UI
    /// </summary>
    internal class VelocityTotalFocusingMethod : IVelocity, IDisposable
    {
        #region Attributes

        private ITotalFocusingMethodContextGroup _businessGroup;
        private readonly ObservableDictionary<WaveType, IWaveTypeVelocity> _waveTypeVelocities;
        private readonly IObservableValue<ISpecimen> _specimen;
        private readonly BidirectionalDictionary<WaveType, BusinessCore.WaveType> _waveTypeConverter;

        #endregion

        #region Properties

        public INumericProperty<double> TotalVelocity
        {
            get { return null; }
        }

        public IChoiceProperty<WaveType> WaveType
        {
            get { return null; }
        }

        public IObservableReadOnlyDictionary<WaveType, IWaveTypeVelocity> WaveTypeVelocities
        {
            get { return _waveTypeVelocities; }
        }

        #endregion

        #region Constructor

        public VelocityTotalFocusingMethod(ITotalFocusingMethodContextGroup businessGroup, IObservableValue<ISpecimen> specimen)
        {
            _businessGroup = businessGroup;
            _specimen = specimen;

            var dictionary = new BidirectionalEnumDictionaryBuilder<WaveType, BusinessCore.WaveType>();
            _waveTypeConverter = dictionary.Add(UltrasoundTechnology.WaveType.Longitudinal, BusinessCore.WaveType.Longitudinal).Add(UltrasoundTechnology.WaveType.Shear, BusinessCore.WaveType.Shear).BuildBidirectionalDictionary(thrownExceptionOnDuplication: false);

            _waveTypeVelocities = new ObservableDictionary<WaveType, IWaveTypeVelocity>();
            // The dictionary is filled before subscribing, so the first set exists even if the
            // collection never changes.
            UpdateWaveTypeVelocities();
            RegisterBusinessVelocities();
        }

        #endregion

        public void Dispose()
        {
            // Once _businessGroup is null this returns early, so repeated calls do nothing.
            if (_businessGroup == null) return;
            UnregisterBusinessVelocities();
            _businessGroup = null;
        }
        
        public void Reset()
        {
            throw new NotSupportedException();
        }

        private void RegisterBusinessVelocities()
        {
            _businessGroup.Velocities.CollectionChanged += OnVelocitiesCollectionChanged;
        }

        private void UnregisterBusinessVelocities()
        {
            _businessGroup.Velocities.CollectionChanged -= OnVelocitiesCollectionChanged;
        }

        private void OnVelocitiesCollectionChanged(object sender, EventArgs eventArgs)
        {
            UpdateWaveTypeVelocities();
        }

        private void UpdateWaveTypeVelocities()
        {
            var waveTypeVelocities = new ObservableDictionary<WaveType, IWaveTypeVelocity>();
            foreach (var key in _businessGroup.Velocities.Keys)
            {
                // No A-scan synchronization is passed, so inside WaveTypeVelocity the main-bang
                // check sees null and the total velocity is always read-only. The formation type
                // is also null, so the FMC check is never reached.
                var velocity = new WaveTypeVelocity(_waveTypeConverter.ConvertBack(key), _businessGroup.Velocities[key], _specimen, null, null);
                waveTypeVelocities.Add(velocity.WaveType, velocity);
            }
            // The new set is collected in a separate dictionary first, so Swap replaces the
            // content in one call instead of one key at a time.
            _waveTypeVelocities.Swap(waveTypeVelocities);
        }
    }
}
