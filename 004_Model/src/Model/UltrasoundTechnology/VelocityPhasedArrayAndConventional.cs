/*
 * Presents the velocity of a phased-array and conventional context group as properties for the UI.
 * A wave type choice property is bound to the group's wave type through a longitudinal/shear
 * converter. It is read-only for the two entangled dual-element probe configurations. One
 * WaveTypeVelocity, built from the group's first velocity entry, is exposed directly and also as
 * the single entry added to an observable dictionary. Each change of the group's wave type
 * disposes that object, builds a replacement for the new wave type and swaps it into the
 * dictionary. Dispose removes that handler and disposes the property, the dictionary and the
 * current velocity.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using BaseUtil.Net.Value;
using BaseUtil.Net.Utilities;
using BaseUtil.Net;
using Minoza.BusinessCore;
using BaseUtil.Net.Value.Presentation;
using BaseUtil.Net.Collections;
using Minoza.BusinessCore.Specimen;
using BaseUtil.Net.Lock;
using Minoza.Model.Diagnostic;

#endregion

namespace Minoza.Model.UltrasoundTechnology
{
    public sealed class VelocityPhasedArrayAndConventional : IVelocity, IDisposable
    {

        #region Attributes
        private readonly IPhasedArrayConventionalContextGroup _businessContextGroup;
        
        private readonly ConvertibleChoiceProperty<BusinessCore.WaveType, WaveType> _waveType;

        private readonly IObservableValue<ISpecimen> _businessSpecimen;

        private WaveTypeVelocity _waveTypeVelocity;
        private readonly ObservableDictionary<WaveType, IWaveTypeVelocity> _waveTypeVelocities;

        private readonly BidirectionalDictionary<WaveType, BusinessCore.WaveType> _waveTypeConverter;
        #endregion

        #region Properties
        
        public IChoiceProperty<WaveType> WaveType
        {
            get { return _waveType; }
        }

        /// <summary>
        /// This is evaluated on each access, so it returns the property of whichever
        /// WaveTypeVelocity is current at that moment; a wave type change replaces that object.
        /// </summary>
        public INumericProperty<double> TotalVelocity
        {
            get { return _waveTypeVelocity.TotalVelocity; }
        }
        
        public IObservableReadOnlyDictionary<WaveType, IWaveTypeVelocity> WaveTypeVelocities
        {
            get { return _waveTypeVelocities; }
        }

        /// <summary>
        /// This reads the business layer directly, not through the wrapped property. First throws
        /// InvalidOperationException when the group has no velocities.
        /// </summary>
        internal IBoundedValue<double> TotalVelocityValue
        {
            get { return _businessContextGroup.Velocities.Values.First().TotalVelocity; }
        }
        #endregion
        
        #region Constructor
        
        public VelocityPhasedArrayAndConventional(IPhasedArrayConventionalContextGroup contextGroup, IObservableValue<ISpecimen> specimen, Probe.IProbeAssembly probeAssembly)
        {
            if (probeAssembly == null)
                throw new ArgumentNullException("probeAssembly");
            _businessContextGroup = contextGroup;
            _businessSpecimen = specimen;

            #region WaveType

            var convertibleChoicePropertyBuilder = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<BusinessCore.WaveType, WaveType>(DiagnosticSingleton.HandlePropertyLogging);
            var dictionary = new BidirectionalEnumDictionaryBuilder<WaveType, BusinessCore.WaveType>();
            // Both pairs are distinct, so ConvertBack maps business Longitudinal and Shear back to
            // the model enum values of the same name.
            _waveTypeConverter = dictionary.Add(UltrasoundTechnology.WaveType.Longitudinal, BusinessCore.WaveType.Longitudinal).Add(UltrasoundTechnology.WaveType.Shear, BusinessCore.WaveType.Shear).BuildBidirectionalDictionary(thrownExceptionOnDuplication: false);

            // The read-only state is decided once, here, from the probe configuration's value at
            // construction time. This class does not recompute it later.
            _waveType = convertibleChoicePropertyBuilder.Reset().SetSourceValue(_businessContextGroup.WaveType).SetConverter(_waveTypeConverter).SetReadonly(probeAssembly.Pulser.ProbeConfiguration.Value == Probe.ProbeConfigurationType.SingleElementEntangledDualElement || probeAssembly.Pulser.ProbeConfiguration.Value == Probe.ProbeConfigurationType.SingleElementEntangledDualElementAngledWedge).BuildResult("WaveType");
            _waveType.UpdateDebugInformation(GetType().FullName, ".ctor");

            #endregion

            RegisterBusinessVelocity();
            
            _waveTypeVelocities = new ObservableDictionary<WaveType, IWaveTypeVelocity>();
            // FirstOrDefault passes null when the group has no velocities. WaveTypeVelocity then
            // builds its own total velocity from the specimen material. OnWaveTypeChanged uses
            // First instead.
            _waveTypeVelocity = new WaveTypeVelocity(_waveTypeConverter.ConvertBack(_businessContextGroup.WaveType.Value), _businessContextGroup.Velocities.Values.FirstOrDefault(), _businessSpecimen, _businessContextGroup.AScanSynchronization, _businessContextGroup.BeamFormationType);
            _waveTypeVelocities.Add(_waveTypeVelocity.WaveType, _waveTypeVelocity);
        }
        #endregion
        
        /// <stereotype>command</stereotype>
        /// <pattern-participant>AbstractCommand</pattern-participant>
        /// <pattern>Command</pattern>
        public void Reset()
        {
            // Only the first business velocity entry is reset.
            _businessContextGroup.Velocities.Values.First().Reset();
        }

        #region Destructor
        /// <summary>
        /// Dispose of unmanaged resources's order
        /// </summary>
        /// <stereotype>destructor</stereotype>
        /// <pattern-participant>AbstractConcreteCommand</pattern-participant>
        /// <pattern>Command</pattern>
        public void Dispose() {
            // The handler is removed first, so a wave type change cannot rebuild a velocity while
            // the other members are being disposed.
            UnregisterBusinessVelocity();
            _waveType?.Dispose();
            _waveTypeVelocities?.Dispose();
            _waveTypeVelocity?.Dispose();
            // Cleared so that a second Dispose call skips this member through the
            // null-conditional.
            _waveTypeVelocity = null;
        }
        #endregion

        private void UnregisterBusinessVelocity()
        {
            // Guards against a null group, since the constructor assigns it without a check.
            if (_businessContextGroup == null) return;
            _businessContextGroup.WaveType.ValueChanged -= OnWaveTypeChanged;
        }

        private void RegisterBusinessVelocity()
        {
            _businessContextGroup.WaveType.ValueChanged += OnWaveTypeChanged;
        }

        private void OnWaveTypeChanged(object sender, EventArgs eventArgs)
        {
            // Disposing the old instance releases its specimen and part type subscriptions before
            // the replacement registers its own.
            _waveTypeVelocity?.Dispose();
            _waveTypeVelocity = new WaveTypeVelocity(_waveTypeConverter.ConvertBack(_businessContextGroup.WaveType.Value), _businessContextGroup.Velocities.Values.First(), _businessSpecimen, _businessContextGroup.AScanSynchronization, _businessContextGroup.BeamFormationType);
            var waveTypeVelocity = new KeyValuePair<WaveType, IWaveTypeVelocity>(_waveTypeVelocity.WaveType, _waveTypeVelocity);
            // Swap gets a one-entry set keyed by the new wave type, so listeners to
            // WaveTypeVelocities see the replacement.
            _waveTypeVelocities.Swap(new[] { waveTypeVelocity });
        }
    }
}
