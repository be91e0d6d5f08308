/*
 * Exposes the linear beam-generation parameters of a phased-array group as bound numeric and
 * choice properties. The constructor builds each property from a source value in the parameter
 * set, giving it its own increment list. Most of them share one read-only flag, which is true
 * whenever the group's A-scan synchronization is not main bang. UpdateParameters rebinds the
 * properties to a new parameter set and group. Element step changes rebuild the first and last
 * element increments, and probe changes can reset the refracted angle to the wedge angle. Dispose
 * unsubscribes the probe handler and disposes every property it built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.Probe;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    internal class LinearFormation : FormationPhasedArrayConventionalBase, ILinearFormation, IUltrasoundFormation
    {
        #region Private members
        private readonly NumericProperty<double> _beamRefractedAngle;
        private readonly NumericProperty<int> _firstElement;
        private readonly NumericProperty<int> _lastElement;
        private readonly NumericProperty<double> _elementStep;
        private readonly NumericProperty<int> _elementAperture;
        private readonly NumericProperty<double> _focusDepth;
        private readonly ConvertibleChoiceProperty<FocusingDepthType, FocusingType> _focusingType;
        /// <summary>
        /// Not readonly because UpdateParameters replaces it; OnProbeChanged always adjusts
        /// whichever parameter set was stored last.
        /// </summary>
        private ILinearBeamGenerationParameters _linearBeamGenerationParameters;
        /// <summary>
        /// Holds the subscription that runs OnElementStepPropertyChanged when the element step
        /// value changes; disposed with the other members.
        /// </summary>
        private readonly PropertyChangeActionTrigger _elementStepActionTrigger;
        private readonly NumericProperty<double> _totalLawsAperture;
        /// <summary>
        /// Shared external read-only source for first element, last element, aperture, element step
        /// and focus depth, so one evaluation locks or unlocks all of them together.
        /// </summary>
        private readonly ObservableValue<bool> _aScanSynchronizationReadOnly;
        #endregion

        #region Public properties
        public INumericProperty<double> BeamRefractedAngle
        {
            get
            {
                return _beamRefractedAngle;
            }
        }
        public INumericProperty<int> FirstElement
        {
            get
            {
                return _firstElement;
            }
        }
        public INumericProperty<int> LastElement
        {
            get
            {
                return _lastElement;
            }
        }
        public INumericProperty<double> ElementStep
        {
            get
            {
                return _elementStep;
            }
        }
        public INumericProperty<int> ElementAperture
        {
            get
            {
                return _elementAperture;
            }
        }
        public INumericProperty<double> FocusDepth
        {
            get
            {
                return _focusDepth;
            }
        }
        public IChoiceProperty<FocusingType> FocusingType
        {
            get
            {
                return _focusingType;
            }
        }
        public INumericProperty<double> TotalLawsAperture
        {
            get
            {
                return _totalLawsAperture;
            }
        }
        #endregion

        internal LinearFormation(IPhasedArrayConventionalContextGroup businessGroup,
                                 ILinearBeamGenerationParameters linearBeamGenerationParameters,
                                 IInternalAScanWindow ascanWindow,
                                 DataFilteringConfiguration dataFilteringConfiguration,
                                 SynchronizedBusinessContextAndGateList contextsAndGates,
                                 IRayTracingAccessor rayTracing,
                                 IInternalProbe probe,
                                 Func<ScopeWrapper> pauseBeamGenerationWrapper)
            : base(businessGroup, ascanWindow, dataFilteringConfiguration, contextsAndGates, rayTracing, probe, pauseBeamGenerationWrapper)
        {
            //Increments choices
            List<double> angleIncrements = new List<double> { 0.1, 1, 10 };
            List<int> apertureIncrements = new List<int> { 1, 5, 10 };
            List<double> distanceIncrements = new List<double> { 0.01, 0.1, 1, 10 };
            List<double> distanceDefaultIncrements = new List<double> { 0.001, 0.01, 0.1, 1 };
            // Initial first/last element increments run from 1 to the element aperture, e.g.
            // aperture 4 gives {1, 2, 3, 4}.
            List<int> firstLastElementIncrements = Enumerable.Range(1, linearBeamGenerationParameters.ElementAperture.Value).ToList();
            // An aperture of 0 gives an empty range, so the aperture increments {1, 5, 10} are
            // used instead.
            if (!firstLastElementIncrements.Any())
            {
                firstLastElementIncrements = apertureIncrements;
            }

            _linearBeamGenerationParameters = linearBeamGenerationParameters;

            // The lambda makes the flag true whenever the group's A-scan synchronization is
            // anything other than main bang.
            _aScanSynchronizationReadOnly = new ObservableValueBuilder<bool>().SetReadOnly(true).SetValue(() => !businessGroup.AScanSynchronization.Value.IsMainBang).BuildResult();

            _firstElement = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(linearBeamGenerationParameters.FirstElement)
                                               .SetExternalReadOnly(_aScanSynchronizationReadOnly)
                                               .SetIncrementPreDefined(firstLastElementIncrements)
                                               .BuildResult($"FirstElement_Group{businessGroup.ID}");
            _firstElement.UpdateDebugInformation(GetType().FullName, ".ctor");

            _elementAperture = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(linearBeamGenerationParameters.ElementAperture)
                                                  .SetExternalReadOnly(_aScanSynchronizationReadOnly)
                                                  .SetIncrementPreDefined(apertureIncrements)
                                                  .BuildResult($"ElementAperture_Group{businessGroup.ID}");
            _elementAperture.UpdateDebugInformation(GetType().FullName, ".ctor");

            // The refracted angle gets no external read-only source, so it stays editable whatever
            // the synchronization mode.
            _beamRefractedAngle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(linearBeamGenerationParameters.BeamRefractedAngle)
                                                    .SetIncrementPreDefined(angleIncrements)
                                                    .SetDecimalDigits(1).BuildResult($"BeamRefractedAngle_Group{businessGroup.ID}");
            // Starts with the middle step of {0.1, 1, 10}, one degree per increment.
            _beamRefractedAngle.IncrementsChoice.Value = 1.0;
            _beamRefractedAngle.UpdateDebugInformation(GetType().FullName, ".ctor");

            _lastElement = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>().SetSourceValue(linearBeamGenerationParameters.LastElement)
                                              .SetExternalReadOnly(_aScanSynchronizationReadOnly)
                                              .SetIncrementPreDefined(firstLastElementIncrements)
                                              .BuildResult($"LastElement_Group{businessGroup.ID}");
            _lastElement.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Element step moves by 1 or 5 and shows no decimals, because it is later cast to int
            // for element increments.
            _elementStep = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(linearBeamGenerationParameters.ElementStep)
                                              .SetExternalReadOnly(_aScanSynchronizationReadOnly)
                                              .SetIncrementPreDefined(new[] { 1.0, 5 })
                                              .SetDecimalDigits(0).BuildResult($"ElementStep_Group{businessGroup.ID}");
            _elementStep.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Each distance unit has its own increments, default step and digits: millimetres step
            // 1.0 with 2 digits, inches step 0.1 with 3 digits. The active unit comes from the
            // global distance unit choice.
            _focusDepth = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetSourceValue(linearBeamGenerationParameters.FocusDepth)
                                              .SetExternalReadOnly(_aScanSynchronizationReadOnly)
                                              .AddUnitParameters(UnitType.MilliMeter, distanceIncrements, 1.0, 2)
                                              .AddUnitParameters(UnitType.Inch, distanceDefaultIncrements, 0.1, 3)
                                              .SetUnit(Units.Instance.DistanceUnitType.ChoiceValue).BuildResult($"FocusDepth_Group{businessGroup.ID}");
            _focusDepth.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Bound to the group rather than the parameter set, and has no increments or read-only
            // source.
            _totalLawsAperture = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>().SetUnit(Units.Instance.DistanceUnitType.ChoiceValue)
                                                    .SetSourceValue(businessGroup.TotalLawsAperture)
                                                    .BuildResult($"TotalLawsAperture_Group{businessGroup.ID}");
            _totalLawsAperture.UpdateDebugInformation(GetType().FullName, ".ctor");

            _focusingType = CreateFocusChoiceProperty(linearBeamGenerationParameters, businessGroup.ID);
            _focusingType.UpdateDebugInformation(GetType().FullName, ".ctor");

            // Subscribed here and removed in Dispose, so a disposed formation no longer reacts to
            // probe changes.
            InternalPulserProbe.ProbeChanged += OnProbeChanged;

            _elementStepActionTrigger = PropertyChangeActionTriggerFactory.CreateValueActionTrigger(_elementStep, OnElementStepPropertyChanged);
        }

        /// <summary>
        /// Pushes every value of the new parameter set and group into the existing properties
        /// without rebuilding them. The element step is assigned before the last two lines read it.
        /// Those lines select it as the first/last element increment, truncated to int, e.g. a step
        /// of 2.0 selects 2.
        /// </summary>
        public void UpdateParameters(ILinearBeamGenerationParameters linearBeamGenerationParameters, IPhasedArrayConventionalContextGroup group)
        {
            _beamRefractedAngle.BoundedValue = linearBeamGenerationParameters.BeamRefractedAngle;

            _firstElement.BoundedValue = linearBeamGenerationParameters.FirstElement;

            _lastElement.BoundedValue = linearBeamGenerationParameters.LastElement;

            _focusDepth.BoundedValue = linearBeamGenerationParameters.FocusDepth;

            _focusingType.ChoiceValue = linearBeamGenerationParameters.FocusingDepthType;

            _elementStep.BoundedValue = linearBeamGenerationParameters.ElementStep;

            _elementAperture.BoundedValue = linearBeamGenerationParameters.ElementAperture;

            // Stored after the values are pushed, so a later probe change adjusts the new
            // parameter set and not the old one.
            _linearBeamGenerationParameters = linearBeamGenerationParameters;

            _totalLawsAperture.BoundedValue = group.TotalLawsAperture;

            _firstElement.IncrementsChoice.Value = (int)_elementStep.Value;

            _lastElement.IncrementsChoice.Value = (int)_elementStep.Value;
        }

        /// <summary>
        /// Acts only when the group forms linear beams and its delays were adjusted for instrument
        /// limitations. In that case it overwrites the beam refracted angle with the angle of the
        /// configured multi-element wedge. Otherwise it leaves the parameters unchanged.
        /// </summary>
        internal static void AdjustFormationIfDelaysAreInvalid(IPhasedArrayConventionalContextGroup businessGroup, Probe.IProbe pulserProbe,
                                                               ILinearBeamGenerationParameters beamGenerationParameters,
                                                               Func<ScopeWrapper> pauseBeamGenerationWrapper)
        {
            //Adjust the refracted angle in case of delays being adjusted due to instrument limitations
            if (businessGroup.BeamFormationType.Value == FormationType.Linear && businessGroup.AreDelaysAdjustedForInstrumentLimitations.Value)
            {
                var refractedAngle = pulserProbe.ConfiguredWedge.Value.MultiElementWedge.Angle.Value;
                // A null wrapper is replaced with one that returns ScopeWrapper.Empty, so the
                // using block below works the same in both cases.
                if (pauseBeamGenerationWrapper == null)
                {
                    pauseBeamGenerationWrapper = () => ScopeWrapper.Empty;
                }
                // The angle is written inside the pause scope, and the scope is disposed right
                // after the assignment.
                using (pauseBeamGenerationWrapper())
                {
                    beamGenerationParameters.BeamRefractedAngle.Value = refractedAngle;
                }
            }
        }

        /// <summary>
        /// The probe handler is removed before the properties are disposed, so a late probe change
        /// cannot touch disposed properties. The shared read-only flag is disposed last, after
        /// every property that uses it.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                InternalPulserProbe.ProbeChanged -= OnProbeChanged;
                _firstElement.Dispose();
                _elementAperture.Dispose();
                _beamRefractedAngle.Dispose();
                _lastElement.Dispose();

                _elementStep.Dispose();
                _focusDepth.Dispose();
                _focusingType.Dispose();
                _elementStepActionTrigger.Dispose();
                _totalLawsAperture.Dispose();
                _aScanSynchronizationReadOnly.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a choice property whose source holds FocusingDepthType values and exposes them as
        /// FocusingType through the model enums converter.
        /// </summary>
        private static ConvertibleChoiceProperty<FocusingDepthType, FocusingType> CreateFocusChoiceProperty(IPhasedArrayBeamGenerationParameters linearBeamGenerationParameters, uint businessGroupId)
        {
            return PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<FocusingDepthType, FocusingType>()
                                      .SetSourceValue(linearBeamGenerationParameters.FocusingDepthType)
                                      .SetConverter(Minoza.Model.Tool.Converter.ModelEnumsConverter.FocusingTypeConverter)
                                      .BuildResult($"FocusingType_Group{businessGroupId}");
        }

        /// <summary>
        /// Does nothing when no contexts exist or the group's formation is not linear. Otherwise it
        /// tells the A-scan window which context is currently selected.
        /// </summary>
        public void UpdateCurrentContext()
        {
            if (Contexts == null)
            {
                return;
            }

            if (!InternalBusinessGroup.BeamFormationType.Value.IsLinear())
            {
                return;
            }

            InternalAScanWindow.UpdateCurrentContext(Contexts.ContextSelector.SelectedContextID.Value);
        }

        private void OnProbeChanged()
        {
            AdjustFormationIfDelaysAreInvalid(InternalBusinessGroup, InternalPulserProbe, _linearBeamGenerationParameters, GetPauseBeamGenerationWrapper);
        }

        /// <summary>
        /// Reads the current element step rather than the argument and truncates it to int. For
        /// example, a step of 3 gives increments {1, 2, 3} for both first and last element, with 3
        /// selected.
        /// </summary>
        private void OnElementStepPropertyChanged(double value)
        {
            List<int> elementIncrements = Enumerable.Range(1, (int)_elementStep.Value).ToList();

            // A step below 1 gives an empty range, so the previous increments and choices are
            // kept.
            if (!elementIncrements.Any())
            {
                return;
            }

            _firstElement.Increments = elementIncrements;
            _firstElement.IncrementsChoice.Value = (int)_elementStep.Value;

            _lastElement.Increments = elementIncrements;
            _lastElement.IncrementsChoice.Value = (int)_elementStep.Value;
        }
    }
}
