/*
 * Builds the parts a conventional beam formation needs from one business context group and keeps
 * the formation's beam parameters in step with that group. The constructor creates the gate list,
 * the data filtering configuration and the ray tracing accessor, then passes them to a new
 * ConventionalFormation, which the A-scan window observes. When the group's ray tracing lines
 * change, the beam generation parameters are read again and passed to the formation. When the
 * formation asks for regeneration, the cached parameters are sent back to the group. Dispose
 * removes the group handler and disposes the window, the filtering configuration, the gate list
 * and the accessor.
 */
#region Using Directives

using System;
using BaseUtil.Net;
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Gate;
using IGateCollection = Minoza.Model.UltrasoundTechnology.Gate.IGateCollection;

#endregion

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    internal class ConventionalFormationSettings : IDisposable
    {
        #region Attributes


        private readonly IPhasedArrayConventionalContextGroup _businessGroup;

        private readonly AScanWindow _aScanWindow;

        /// <summary>
        /// Must be initialize before the Formation.
        /// </summary>
        private readonly DataFilteringConfiguration _dataFilteringConfiguration;

        /// <summary>
        /// Must be initialize before the Formation.
        /// </summary>
        private readonly SynchronizedBusinessContextAndGateList _contextsAndGates;

        private readonly RayTracingAccessor _rayTracingAccessor;

        /// <summary>
        /// Must be initialize before the Formation, relies on other model components.
        /// </summary>
        private IConventionalBeamGenerationParameters _generationParameters;
        
        #endregion


        #region Properties

        /// <summary>
        /// Subscriptions go straight to the gate list, so handlers are attached to
        /// _contextsAndGates and not stored here.
        /// </summary>
        public event Action IsGateEnabledChanged
       {
           add { _contextsAndGates.IsEnabledChanged += value; }
           remove { _contextsAndGates.IsEnabledChanged -= value; }
       }

        public ConventionalFormation Formation { get; }

        internal IGateCollection InternalGates
        {
            get { return _contextsAndGates.Gates; }
        }

        #endregion

        #region Constructor

        public ConventionalFormationSettings(IPhasedArrayConventionalContextGroup businessGroup, Func<double> percentageModeGetter, Func<IVelocity> velocityGetter, AScanWindow aScanWindow, IInternalProbe probe, IPlaybackCommandManager playbackCommandManager, IBusinessPipelineConfigurator businessPipelineConfigurator)
        {
            
            _businessGroup = businessGroup;
            
            _aScanWindow = aScanWindow;

            // The correction and unit types are taken from the A-scan window as they are now.
            // Percentage mode and velocity are passed as getters, not as values.
            var gateFactory = new ModelGateFactory(percentageModeGetter, velocityGetter, aScanWindow.UltrasoundCorrectionType, aScanWindow.UltrasoundUnitType, playbackCommandManager);
            
            _contextsAndGates = new SynchronizedBusinessContextAndGateList(_businessGroup, gateFactory, _aScanWindow, playbackCommandManager, businessPipelineConfigurator);

            _dataFilteringConfiguration = new DataFilteringConfiguration(_businessGroup, probe, percentageModeGetter);

            _rayTracingAccessor = new RayTracingAccessor(_businessGroup.RayTracing);
            
            // The explicit cast throws InvalidCastException if the group holds parameters of
            // another kind. This cached reference is what UpdateNumericProperties compares
            // against.
            _generationParameters = (IConventionalBeamGenerationParameters)_businessGroup.BeamGenerationParameters;
            
            // Everything passed here must already exist, which is why the gates, the filtering
            // configuration and the accessor are built first.
            Formation = new ConventionalFormation(_businessGroup, _generationParameters, _aScanWindow, _dataFilteringConfiguration, _contextsAndGates, _rayTracingAccessor, probe, ()=>ScopeWrapper.Empty);
             
            Formation.BeamRegenerationRequested += OnBeamGeneratorRegenerationRequested;
            
            _aScanWindow.ObserveConventionalFormation(Formation);

            RegisterToBusinessGroupEvents();
        }
        #endregion

        #region Destructor
        public void Dispose()
        {
            UnregisterFromBusinessGroupEvents();

            _aScanWindow.Dispose();
            _dataFilteringConfiguration.Dispose();
            _contextsAndGates.Dispose();
            _rayTracingAccessor.Dispose();
        }
        #endregion
        
        /// <summary>
        /// The comparison is by reference only. If the group returns the same parameters object,
        /// the formation is not updated, even if that object's values changed. A new object
        /// replaces the cache and is passed to Formation.UpdateParameters.
        /// </summary>
        private void UpdateNumericProperties()
        {
            var generationParameters = (IConventionalBeamGenerationParameters)_businessGroup.BeamGenerationParameters;
            if (ReferenceEquals(_generationParameters, generationParameters)) return;
            _generationParameters = generationParameters;
            Formation.UpdateParameters(_generationParameters);
        }

        private void RegisterToBusinessGroupEvents()
        {
            _businessGroup.RayTracing.Lines.CollectionChanged += OnFormationChanged;
        }

        private void OnFormationChanged(object sender, EventArgs e)
        {
            UpdateNumericProperties();
        }

        private void UnregisterFromBusinessGroupEvents()
        {
            _businessGroup.RayTracing.Lines.CollectionChanged -= OnFormationChanged;
        }
        
        /// <summary>
        /// Sends the cached parameters, the ones last given to the formation, back to the group
        /// with the second argument set to true.
        /// </summary>
        private void OnBeamGeneratorRegenerationRequested(object sender, EventArgs e)
        {
            _businessGroup.ConfigureBeamParameters(_generationParameters, true);
        }
    }
}
