/*
 * Keeps one beam-generation parameter set for each phased-array formation family (sectorial;
 * linear, helical and virtual; compound) in step with a business context group, and exposes four
 * formation objects built over those sets and over shared gate, filtering and ray-tracing helpers.
 * The constructor creates the helpers, seeds the parameter sets from the default factory, and then
 * calls UpdateNumericProperties. That call replaces the set for the current formation type with
 * one built from the group and subscribes to its change event. Each change then runs
 * TriggerBeamGeneration, which pushes the edited set to the group and writes back a snapshot if
 * the group rejects it with TooMuchLawsException. Dispose unhooks and releases everything, and the
 * nulled gate list marks the object as disposed.
 */
using System;
using BaseUtil.Net;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore.Exceptions;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Layout.Configuration;
using Minoza.Model.Playback;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology.Gate;
using Minoza.BusinessCore;
using Minoza.Model.Display.RayTracing;
using IGateCollection = Minoza.Model.UltrasoundTechnology.Gate.IGateCollection;


namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// Hold all numeric properties and gate configurations for one context group.
    /// </summary>
    internal sealed class PhasedArrayFormationSettings : IDisposable
    {
        #region Attributes

        /// <summary>
        /// Starts as the default factory's instance; UpdateNumericProperties replaces it with a
        /// group-built instance whenever the formation type is SectorialScan.
        /// </summary>
        private ISectorialBeamGenerationParameters _sectorialBeamGenerationParameters;

        /// <summary>
        /// One instance serves LinearScan, Helical and Virtual; the factory receives the formation
        /// type to tell them apart.
        /// </summary>
        private ILinearBeamGenerationParameters _linearBeamGenerationParameters;

        private ICompoundBeamGenerationParameters _compoundBeamGenerationParameters;

        /// <summary>
        /// Read from the group at construction and set by SetFormationType; it selects which
        /// parameter set is edited, subscribed and pushed to the group.
        /// </summary>
        private FormationType _formationType;

        private readonly IPhasedArrayConventionalContextGroup _businessGroup;

        private readonly IContextGroupBeamGenerationParametersFactory _groupParametersFactory;

        private readonly AScanWindow _aScanWindow;

        private readonly DataFilteringConfiguration _dataFilteringConfiguration;

        private readonly RayTracingAccessor _rayTracingAccessor;

        /// <summary>
        /// Not readonly because Dispose sets it to null, and that null is the guard that makes a
        /// second Dispose do nothing.
        /// </summary>
        private SynchronizedBusinessContextAndGateList _contextAndGates;

        #endregion
        
        #region Events

        /// <summary>
        /// Event raised when the 'Enabled' property of a gate changed.
        /// </summary>
        public event Action IsGateEnabledChanged
        {
            // The subscription goes straight to the gate list, so it is only valid until Dispose
            // sets that list to null.
            add { this._contextAndGates.IsEnabledChanged += value; }
            remove { this._contextAndGates.IsEnabledChanged -= value; }
        }

        #endregion

        #region Properties - External
        
        public SectorialFormation SectorialFormation { get; }

        public LinearFormation LinearFormation { get; }

        public CompoundFormation CompoundFormation { get; }

        public CustomFormation CustomFormation { get; }

        /// <summary>
        /// Determines if beam generation should occur automatically after setting parameters. 
        /// </summary>
        public bool IsBeamTriggeringGenerationActivated { get; set; }

        /// <summary>
        /// Determines if the delay calculation for rules is activated.
        /// <para>
        /// This can be used to group the delay calculations from multiple changes
        /// into a single calculation. Once the rule calculation has been deactivated,
        /// it expects the client to call CalculateContextDelay once it wants to
        /// calculate the delay again.
        /// </para>
        /// </summary>
        public bool IsDelayCalculationActivated { get; set; }

        /// <summary>
        /// Gives access to the internal gates list for dispatching purpose.
        /// </summary>
        internal IGateCollection InternalGates { get { return _contextAndGates.Gates; } }

        #endregion //Properties

        #region Instantiation

        /// <summary>
        /// Order matters here: the gate list, filtering configuration and ray-tracing accessor must
        /// exist before the four formations, which receive them, and the flags are set before
        /// UpdateNumericProperties replaces the default parameters.
        /// </summary>
        public PhasedArrayFormationSettings(IPhasedArrayConventionalContextGroup businessGroup, IBeamGenerationParametersFactory defaultParameterFactory, IContextGroupBeamGenerationParametersFactory groupParameterFactory, Func<double> percentageModeGetter, Func<IVelocity> velocityGetter, AScanWindow aScanWindow, IInternalProbe probe, IPlaybackCommandManager playbackCommandManager, IBusinessPipelineConfigurator businessPipelineConfigurator)
        {
            this._businessGroup = businessGroup;
            this._formationType = this._businessGroup.BeamFormationType.Value;
            this._groupParametersFactory = groupParameterFactory;
            this._aScanWindow = aScanWindow;
            // Percentage mode and velocity are passed as getters, so gates read the current values
            // when they need them instead of values fixed at construction.
            var modelGateFactory = new ModelGateFactory(percentageModeGetter, velocityGetter, aScanWindow.UltrasoundCorrectionType,aScanWindow.UltrasoundUnitType,  playbackCommandManager);
            this._contextAndGates = new SynchronizedBusinessContextAndGateList(this._businessGroup, modelGateFactory, aScanWindow, playbackCommandManager, businessPipelineConfigurator);

            this._dataFilteringConfiguration = new DataFilteringConfiguration(this._businessGroup, probe, percentageModeGetter);

            this._rayTracingAccessor = new RayTracingAccessor(this._businessGroup.RayTracing);

            // The default-factory sets are placeholders until UpdateNumericProperties runs; for a
            // formation type its switch does not handle, such as FixedPhasedArray, they stay in
            // place.
            this._sectorialBeamGenerationParameters = defaultParameterFactory.CreateSectorialBeamGenerationParameters();
            // The formations receive the pause-scope factory method, so they can group several
            // edits into a single beam generation.
            SectorialFormation = new SectorialFormation(this._businessGroup, this._sectorialBeamGenerationParameters, this._aScanWindow, this._dataFilteringConfiguration, this._contextAndGates, _rayTracingAccessor, probe,GetPauseAutoBeamGenerationScopeWrapper);
            this._linearBeamGenerationParameters = defaultParameterFactory.CreateLinearBeamGenerationParameters(FormationType.LinearScan);
            LinearFormation = new LinearFormation(this._businessGroup, this._linearBeamGenerationParameters, this._aScanWindow, this._dataFilteringConfiguration, this._contextAndGates, _rayTracingAccessor, probe, GetPauseAutoBeamGenerationScopeWrapper);
            this._compoundBeamGenerationParameters = defaultParameterFactory.CreateCompoundBeamGenerationParameters();
            CompoundFormation = new CompoundFormation(this._businessGroup, this._compoundBeamGenerationParameters, this._aScanWindow, this._dataFilteringConfiguration, this._contextAndGates, _rayTracingAccessor, probe, GetPauseAutoBeamGenerationScopeWrapper);
            // CustomFormation is the only formation built without a parameter set, and no
            // parameter set is managed for it in this class.
            this.CustomFormation = new CustomFormation(this._businessGroup, this._aScanWindow, this._dataFilteringConfiguration, this._contextAndGates, _rayTracingAccessor, probe, GetPauseAutoBeamGenerationScopeWrapper);

            IsBeamTriggeringGenerationActivated = true;
            IsDelayCalculationActivated = true;
            // Swaps in group-built parameters for the current type and subscribes to their change
            // event.
            UpdateNumericProperties();
            RegisterToBusinessGroupEvents();

           // Runs after the parameters are in place, so the gate list sees the formation type
           // together with its matching parameter set.
           this._contextAndGates.UpdateFormationType(this._formationType);

            // Removed again in Dispose; otherwise the selector would keep this object alive and
            // keep calling into formations that have been disposed.
            _contextAndGates.InternalContextCollection.InternalContextSelector.CurrentContextChanged += OnCurrentContextChanged;
        }

        private void OnCurrentContextChanged()
        {
            // Every context switch refreshes all four formations, not only the active one, so any
            // of them is current when the formation type changes later.
            SectorialFormation.UpdateCurrentContext();
            LinearFormation.UpdateCurrentContext();
            CompoundFormation.UpdateCurrentContext();
            CustomFormation.UpdateCurrentContext();
        }

        #endregion //Constructors

        #region Methods - Public & Internal

        /// <summary>
        /// Sets the formation type on the settings.
        /// </summary>
        /// <exception cref="NotSupportedException">Formation type not supported.</exception>
        /// <param name="formationType">Formation type to set.</param>
        public void SetFormationType(FormationType formationType)
        {
            // Six types are accepted; any other type throws before any state changes.
            if (!IsFormationPhasedArray(formationType))
            {
                throw new NotSupportedException(formationType.ToString());
            }
            this._formationType = formationType;
            // The group is configured before UpdateNumericProperties, because the factory builds
            // the new parameter set from the group's state after this change.
            this._businessGroup.ConfigureBeamFormation(formationType);
            // A-scan synchronization is read-only only for FixedPhasedArray and becomes editable
            // again for the other five types.
            this._aScanWindow.SetAscanSynchronizationReadOnly(formationType == FormationType.FixedPhasedArray);

            UpdateNumericProperties();
            // The gate list is told about the new type last, after the parameters have been
            // rebuilt.
            this._contextAndGates.UpdateFormationType(this._formationType);
        }

        /// <summary>
        /// Returns true if the specified type is a phased array formation.
        /// </summary>
        /// <param name="formationType"> Formation type to check. </param>
        private static bool IsFormationPhasedArray(FormationType formationType)
        {
            return formationType == FormationType.Virtual
                   || formationType == FormationType.LinearScan
                   || formationType == FormationType.SectorialScan
                   || formationType == FormationType.Helical
                   || formationType == FormationType.Compound
                   || formationType == FormationType.FixedPhasedArray;
        }

        /// <summary>
        /// Trigger the beam generation according to the current parameters.
        /// </summary>
        /// <param name="force">Force beam generation.</param>
        public void TriggerBeamGeneration(bool force = false)
        {
            // Passing force runs generation even while a pause scope has cleared the flag. The
            // flag is still passed to ConfigureBeamParameters on the next call, so a forced run
            // during a pause passes false there.
            if (!force && !IsBeamTriggeringGenerationActivated)
            {
                return;
            }

            // Called before the availability check, so an unsupported type such as
            // FixedPhasedArray throws NotSupportedException even when no generator is available.
            var parameters = this.GetEditingBeamGenerationParameters();
            // With no generator available, nothing is sent and no snapshot is taken.
            if (this._businessGroup.IsGeneratorAvailable.Value)
            {
                // This snapshot is built from the group's state before the new parameters are
                // applied, so it holds the last values the group accepted.
                ICommonBeamGenerationParameters oldParameters = this.CreateBeamGenerationParametersFromCurrent(this._formationType);
                try
                {
                    this._businessGroup.ConfigureBeamParameters(parameters, IsBeamTriggeringGenerationActivated);
                }
                catch (TooMuchLawsException)
                {
                    // Only the edited values are reverted and the exception is not rethrown; the
                    // group is not called again here. Any other exception reaches the caller.
                    RestoreBeamGenerationParameters(oldParameters);
                }
            }
        }

        #endregion //Methods - Public & Internal

        #region Events - Handling

        private void RegisterToBusinessGroupEvents()
        {
            // When ray-tracing lines are added or removed, the parameter set for the current type
            // is rebuilt from the group.
            this._businessGroup.RayTracing.Lines.CollectionChanged += OnFormationChanged;
        }

        private void OnFormationChanged(object sender, EventArgs e)
        {
            UpdateNumericProperties();
        }

        private void UnregisterFromBusinessGroupEvents()
        {
            this._businessGroup.RayTracing.Lines.CollectionChanged -= OnFormationChanged;
        }
            /// <summary>
        /// Switch numeric configuration to match formation.
        /// </summary>
        private void UpdateNumericProperties()
        {
            // Every set is unhooked before one is replaced, so an outgoing instance can no longer
            // call TriggerBeamGeneration. The Update helpers then re-subscribe only the active
            // set.
            UnregisterFromAllEvents();
            switch (this._formationType)
            {
                case FormationType.SectorialScan:

                    // This is a reference comparison. The old instance is not disposed if it is
                    // the very object the group holds as BeamGenerationParameters, because the
                    // group still uses it.
                    if (this._sectorialBeamGenerationParameters != this._businessGroup.BeamGenerationParameters)
                    {
                        this._sectorialBeamGenerationParameters.Dispose();
                    }

                    // The factory is bound to the group before each creation, because the factory
                    // itself has no fixed group.
                    this._groupParametersFactory.SetContextGroup(this._businessGroup);
                    this._sectorialBeamGenerationParameters = this._groupParametersFactory.CreateSectorialBeamGenerationParameters();
                    UpdateSectorialProperties();
                    break;
                case FormationType.LinearScan:
                case FormationType.Helical:
                case FormationType.Virtual:

                    if (this._linearBeamGenerationParameters != this._businessGroup.BeamGenerationParameters)
                    {
                        this._linearBeamGenerationParameters.Dispose();
                    }

                    this._groupParametersFactory.SetContextGroup(this._businessGroup);
                    // The formation type is passed through, so the one linear parameter class is
                    // built for linear, helical or virtual beams.
                    this._linearBeamGenerationParameters = this._groupParametersFactory.CreateLinearBeamGenerationParameters(this._formationType);
                    UpdateLinearProperties(this._businessGroup);

                    break;

                case FormationType.Compound:
                    if (this._compoundBeamGenerationParameters != this._businessGroup.BeamGenerationParameters)
                    {
                        this._compoundBeamGenerationParameters.Dispose();
                    }

                    this._groupParametersFactory.SetContextGroup(this._businessGroup);
                    this._compoundBeamGenerationParameters = this._groupParametersFactory.CreateCompoundBeamGenerationParameters();
                    UpdateCompoundProperties();
                    break;
            }
        }

        /// <summary>
        /// Subscription comes only after the formation has received the new set, so anything raised
        /// during the hand-off does not reach OnBeamGeneratorParameterChanged.
        /// </summary>
        private void UpdateSectorialProperties()
        {
            UnregisterFromAllEvents();
            SectorialFormation.UpdateParameters(this._sectorialBeamGenerationParameters);
            RegisterToSectorialEvents();
        }

        /// <summary>
        /// Unlike the other two families, the linear formation also receives the group itself.
        /// </summary>
        private void UpdateLinearProperties(IPhasedArrayConventionalContextGroup group)
        {
            UnregisterFromAllEvents();
            LinearFormation.UpdateParameters(this._linearBeamGenerationParameters, group);
            RegisterToLinearEvents();
        }

        private void UpdateCompoundProperties()
        {
            UnregisterFromAllEvents();
            CompoundFormation.UpdateParameters(this._compoundBeamGenerationParameters);
            RegisterToCompoundEvents();
        }

        /// <summary>
        /// Writes the first, last and step values back into the existing instance instead of
        /// swapping it, so formation objects keep their reference. Events are unhooked during the
        /// writes, so the three assignments do not each start a new generation. For example, a
        /// rejected LastElement of 128 goes back to a snapshot value of 64 without generating
        /// again.
        /// </summary>
        private void RestoreBeamGenerationParameters(ICommonBeamGenerationParameters parameters)
        {
            switch (parameters.BeamFormationType)
            {
                case FormationType.LinearScan:
                case FormationType.Helical:
                case FormationType.Virtual:
                    UnregisterFromLinearEvents();
                    ILinearBeamGenerationParameters linearParams = (ILinearBeamGenerationParameters)parameters;

                    this._linearBeamGenerationParameters.FirstElement.Value = linearParams.FirstElement.Value;
                    this._linearBeamGenerationParameters.LastElement.Value = linearParams.LastElement.Value;
                    this._linearBeamGenerationParameters.ElementStep.Value = linearParams.ElementStep.Value;
                    RegisterToLinearEvents();
                    break;
                case FormationType.SectorialScan:
                    UnregisterFromSectorialEvents();
                    ISectorialBeamGenerationParameters sectorialParams = (ISectorialBeamGenerationParameters)parameters;

                    this._sectorialBeamGenerationParameters.FirstBeamRefractedAngle.Value = sectorialParams.FirstBeamRefractedAngle.Value;
                    this._sectorialBeamGenerationParameters.LastBeamRefractedAngle.Value = sectorialParams.LastBeamRefractedAngle.Value;
                    this._sectorialBeamGenerationParameters.BeamRefractedAngleStep.Value = sectorialParams.BeamRefractedAngleStep.Value;
                    RegisterToSectorialEvents();
                    break;
                case FormationType.Compound:
                    UnregisterFromCompoundEvents();
                    ICompoundBeamGenerationParameters compoundParams = (ICompoundBeamGenerationParameters)parameters;

                    this._compoundBeamGenerationParameters.FirstBeamRefractedAngle.Value = compoundParams.FirstBeamRefractedAngle.Value;
                    this._compoundBeamGenerationParameters.LastBeamRefractedAngle.Value = compoundParams.LastBeamRefractedAngle.Value;
                    this._compoundBeamGenerationParameters.BeamRefractedAngleStep.Value = compoundParams.BeamRefractedAngleStep.Value;
                    RegisterToCompoundEvents();
                    break;
                default:
                    // Reached when the snapshot's type has no editable set, for example
                    // FixedPhasedArray.
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// Returns a new object built from the group's current configuration; it is separate from
        /// the editing sets held in the fields.
        /// </summary>
        private ICommonBeamGenerationParameters CreateBeamGenerationParametersFromCurrent(FormationType formationType)
        {
            this._groupParametersFactory.SetContextGroup(this._businessGroup);
            return this._groupParametersFactory.CreatePaBeamGenerationParameters(formationType);
        }

        private ICommonBeamGenerationParameters GetEditingBeamGenerationParameters()
        {
            switch (this._formationType)
            {
                case FormationType.Virtual:
                case FormationType.LinearScan:
                case FormationType.Helical:
                    return this._linearBeamGenerationParameters;
                case FormationType.SectorialScan:
                    return this._sectorialBeamGenerationParameters;
                case FormationType.Compound:
                    return this._compoundBeamGenerationParameters;
                default:
                    // FixedPhasedArray is accepted by SetFormationType but ends here, so
                    // TriggerBeamGeneration throws in that mode.
                    throw new NotSupportedException("Invalid configuration type.");
            }
        }

        /// <summary>
        /// Runs when the sectorial ElementAperture or FirstElement value changes. The casts require
        /// LastElement to be that exact stack of concrete types; any other implementation throws
        /// InvalidCastException here.
        /// </summary>
        private void OnSectorialElementConfigurationChanged(object sender, EventArgs e)
        {
            // Calling ConstrainedProperty.NotifyConstraintChanged is not sufficient to refresh the NumericBox
            // The next line is a pragmatic approach in order to obtain the expected GUI results.

            //Notify GUI that LastElement is changed
            ((ObservableValue<int>)(BoundedValue<int>)((NumericProperty<int>)SectorialFormation.LastElement).BoundedValue).NotifyValuePropertyChanged();
        }
        
        #endregion


        #region Event Management

        /// <summary>
        /// Unregister to events from the specified parameters
        /// </summary>
        private void UnregisterFromSectorialEvents()
        {
            // In C#, removing a handler that is not subscribed does nothing, so
            // UnregisterFromAllEvents can be called repeatedly, as the Update helpers do.
            this._sectorialBeamGenerationParameters.OnBeamGenerationParametersChanged -= OnBeamGeneratorParameterChanged;
            this._sectorialBeamGenerationParameters.ElementAperture.ValueChanged -= OnSectorialElementConfigurationChanged;
            this._sectorialBeamGenerationParameters.FirstElement.ValueChanged -= OnSectorialElementConfigurationChanged;
        }

        /// <summary>
        /// Unregister to events from the specified parameters
        /// </summary>
        private void UnregisterFromLinearEvents()
        {
            this._linearBeamGenerationParameters.OnBeamGenerationParametersChanged -= OnBeamGeneratorParameterChanged;
        }

        /// <summary>
        /// Unregister to events from the specified parameters
        /// </summary>
        private void UnregisterFromCompoundEvents()
        {
            this._compoundBeamGenerationParameters.OnBeamGenerationParametersChanged -= OnBeamGeneratorParameterChanged;
        }
 
        private void UnregisterFromAllEvents()
        {
            UnregisterFromSectorialEvents();
            UnregisterFromLinearEvents();
            UnregisterFromCompoundEvents();
        }

        /// <summary>
        /// Register to events from the specified parameters
        /// </summary>
        private void RegisterToSectorialEvents()
        {
            // Only the sectorial set also watches ElementAperture and FirstElement; the other two
            // sets subscribe only to the general change event.
            this._sectorialBeamGenerationParameters.OnBeamGenerationParametersChanged += OnBeamGeneratorParameterChanged;
            this._sectorialBeamGenerationParameters.ElementAperture.ValueChanged += OnSectorialElementConfigurationChanged;
            this._sectorialBeamGenerationParameters.FirstElement.ValueChanged += OnSectorialElementConfigurationChanged;
        }

        /// <summary>
        /// Register to events from the specified parameters
        /// </summary>
        private void RegisterToLinearEvents()
        {
            this._linearBeamGenerationParameters.OnBeamGenerationParametersChanged += OnBeamGeneratorParameterChanged;
        }

        /// <summary>
        /// Register to events from the specified parameters
        /// </summary>
        private void RegisterToCompoundEvents()
        {
            this._compoundBeamGenerationParameters.OnBeamGenerationParametersChanged += OnBeamGeneratorParameterChanged;
        }

        /// <summary>
        /// Every subscribed parameter change ends up here, and TriggerBeamGeneration returns early
        /// while the activation flag is off.
        /// </summary>
        private void OnBeamGeneratorParameterChanged()
        {
            TriggerBeamGeneration();
        }

        #endregion //Event Management

        #region IDisposable Members

        public void Dispose()
        {
            // A second call returns here because the first call leaves _contextAndGates null.
            if (this._contextAndGates == null)
            {
                return;
            }

            // Handlers are removed before anything is disposed, so no event can reach a
            // half-disposed object.
            UnregisterFromBusinessGroupEvents();
            this.UnregisterFromAllEvents();
            this._contextAndGates.InternalContextCollection.InternalContextSelector.CurrentContextChanged -= OnCurrentContextChanged;
            
            // Disposes the sets held now; earlier sets were either disposed when they were
            // replaced or kept because the group held them.
            this._sectorialBeamGenerationParameters?.Dispose();
            this._linearBeamGenerationParameters?.Dispose();
            this._compoundBeamGenerationParameters?.Dispose();

            SectorialFormation.Dispose();
            LinearFormation.Dispose();
            CompoundFormation.Dispose();
            CustomFormation.Dispose();

            this._dataFilteringConfiguration.Dispose();
            this._contextAndGates?.Dispose();
            this._contextAndGates = null;
            this._rayTracingAccessor.Dispose();
            // The AScanWindow received from the constructor is disposed here as well, so this
            // object owns it, and the caller must not use it after Dispose.
            this._aScanWindow?.Dispose(); 
        }
        
        #endregion

        /// <summary>
        /// The first action clears the flag, so TriggerBeamGeneration returns early for every edit
        /// in between. The second action sets the flag to true rather than to its earlier value,
        /// then runs one generation. With nested scopes, the inner one ends the pause.
        /// </summary>
        internal ScopeWrapper GetPauseAutoBeamGenerationScopeWrapper()
        {
            return new ScopeWrapper(() =>
            {
                IsBeamTriggeringGenerationActivated = false;
            }, () =>
            {
                IsBeamTriggeringGenerationActivated = true;
                TriggerBeamGeneration();
            });
        }
    }
}
