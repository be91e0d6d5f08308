/*
 * Exposes the parameters of a compound phased-array beam as presentation properties: element range
 * and aperture, focus depth and type, and the refracted-angle sweep. Each property is sourced from
 * an ICompoundBeamGenerationParameters set and named with the business group ID. UpdateParameters
 * pushes a new set's values into the existing properties and remembers that set. When the pulser
 * probe changes, the handler re-runs AdjustFormationIfDelaysAreInvalid on the remembered set. If
 * the group is in compound mode and its delays were adjusted for instrument limitations, the angle
 * sweep is reset to start at the wedge angle and span one step, inside a pause-beam-generation
 * scope.
 */
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Probe;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Gate;
using System;
using System.Collections.Generic;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.RayTracing;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{  
  /// <summary>
  /// Compound formation where users can select all the formation parameters.
  /// </summary>
  internal class CompoundFormation : FormationPhasedArrayConventionalBase, ICompoundFormation
  {
    private readonly NumericProperty<double> _firstBeamAngle;
    private readonly NumericProperty<double> _lastBeamAngle;
    private readonly NumericProperty<double> _beamAngleStep;
    private readonly NumericProperty<double> _focusDepth;
    private readonly ConvertibleChoiceProperty<FocusingDepthType, FocusingType> _focusingType;
    private readonly NumericProperty<int> _firstElement;
    private readonly NumericProperty<int> _elementAperture;
    private readonly NumericProperty<int> _lastElement;
    /// <summary>
    /// Not readonly because UpdateParameters replaces it, so the probe-change handler always
    /// adjusts the most recently supplied parameter set.
    /// </summary>
    private ICompoundBeamGenerationParameters _compoundBeamGenerationParameters;

    /// <inheritdoc cref="ICompoundFormation.FirstElement"/>
    public INumericProperty<int> FirstElement => _firstElement;

    /// <inheritdoc cref="ICompoundFormation.LastElement"/>
    public INumericProperty<int> LastElement => _lastElement;

    /// <inheritdoc cref="ICompoundFormation.ElementAperture"/>
    public INumericProperty<int> ElementAperture => _elementAperture;

    /// <inheritdoc cref="ICompoundFormation.FocusDepth"/>
    public INumericProperty<double> FocusDepth => _focusDepth;

    /// <inheritdoc cref="ICompoundFormation.FocusingType"/>
    public IChoiceProperty<FocusingType> FocusingType => _focusingType;

    /// <inheritdoc cref="ICompoundFormation.FirstBeamAngle"/>
    public INumericProperty<double> FirstBeamAngle => _firstBeamAngle;

    /// <inheritdoc cref="ICompoundFormation.LastBeamAngle"/>
    public INumericProperty<double> LastBeamAngle => _lastBeamAngle;

    /// <inheritdoc cref="ICompoundFormation.BeamAngleStep"/>
    public INumericProperty<double> BeamAngleStep => _beamAngleStep;
    
    /// <summary>
    /// Ctor
    /// </summary>
    internal CompoundFormation(IPhasedArrayConventionalContextGroup businessGroup,
                               ICompoundBeamGenerationParameters compoundBeamGenerationParameters,
                               AScanWindow ascanWindow,
                               DataFilteringConfiguration dataFilteringConfiguration,
                               SynchronizedBusinessContextAndGateList contextsAndGates,
                               IRayTracingAccessor rayTracing,
                               IInternalProbe probe,
                               Func<ScopeWrapper> pauseBeamGenerationWrapper)
      : base(businessGroup,
             ascanWindow,
             dataFilteringConfiguration,
             contextsAndGates,
             rayTracing,
             probe,
             pauseBeamGenerationWrapper)
    {
      // Offered step sizes. This list feeds the first and last beam angles, elementsIncrements
      // feeds the three element properties, focusIncrements and microsecondsIncrements feed the
      // focus-depth unit parameters, and anglesIncrements feeds the angle step.
      List<double> focusDepthIncrements = new List<double> { 0.1, 1.0, 10.0 };
      List<int> elementsIncrements = new List<int> { 1, 5, 10 };
      List<double> focusIncrements = new List<double> { 0.01, 0.1, 1.0, 10.0 };
      List<double> microsecondsIncrements = new List<double> { 0.001, 0.01, 0.1, 1.0 };
      List<double> anglesIncrements = new List<double> { 0.1, 1.0, 10.0 };

      _compoundBeamGenerationParameters = compoundBeamGenerationParameters;
      
      // Focus depth carries separate increment parameters for the Focus and Microseconds units,
      // and its displayed unit follows the global distance unit choice.
      _focusDepth = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
        .SetSourceValue(compoundBeamGenerationParameters.FocusDepth)
        .AddUnitParameters(UnitType.Focus, focusIncrements, 1, 2)
        .AddUnitParameters(UnitType.Microseconds, microsecondsIncrements, 0.1, 3)
        .SetUnit(Tool.Units.Instance.DistanceUnitType.ChoiceValue)
        .BuildResult($"FocusDepth_Group{businessGroup.ID}");
      _focusDepth.UpdateDebugInformation(GetType().FullName, ".ctor");
      // First element, last element and aperture all use the 1/5/10 step choices.
      _firstElement = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>()
        .SetSourceValue(compoundBeamGenerationParameters.FirstElement)
        .SetIncrementPreDefined(elementsIncrements)
        .BuildResult($"FirstElement_Group{businessGroup.ID}");
      _firstElement.UpdateDebugInformation(GetType().FullName, ".ctor");
      _lastElement = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>()
        .SetSourceValue(compoundBeamGenerationParameters.LastElement)
        .SetIncrementPreDefined(elementsIncrements)
        .BuildResult($"LastElement_Group{businessGroup.ID}");
      _lastElement.UpdateDebugInformation(GetType().FullName, ".ctor");
      _elementAperture = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<int>()
        .SetSourceValue(compoundBeamGenerationParameters.ElementAperture)
        .SetIncrementPreDefined(elementsIncrements)
        .BuildResult($"ElementAperture_Group{businessGroup.ID}");
      _elementAperture.UpdateDebugInformation(GetType().FullName, ".ctor");
      // Angles are shown with one decimal digit.
      _firstBeamAngle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
        .SetSourceValue(compoundBeamGenerationParameters.FirstBeamRefractedAngle)
        .SetIncrementPreDefined(focusDepthIncrements)
        .SetDecimalDigits(1)
        .BuildResult($"FirstBeamAngle_Group{businessGroup.ID}");
      _firstBeamAngle.UpdateDebugInformation(GetType().FullName, ".ctor");
      _lastBeamAngle = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
        .SetSourceValue(compoundBeamGenerationParameters.LastBeamRefractedAngle)
        .SetIncrementPreDefined(focusDepthIncrements)
        .SetDecimalDigits(1)
        .BuildResult($"LastBeamAngle_Group{businessGroup.ID}");
      _lastBeamAngle.UpdateDebugInformation(GetType().FullName, ".ctor");
      _beamAngleStep = PropertyBuilderPool.Instance.GetNumericPropertyBuilderInstance<double>()
        .SetSourceValue(compoundBeamGenerationParameters.BeamRefractedAngleStep)
        .SetIncrementPreDefined(anglesIncrements)
        .SetDecimalDigits(1)
        .BuildResult($"BeamAngleStep_Group{businessGroup.ID}");
      _beamAngleStep.UpdateDebugInformation(GetType().FullName, ".ctor");
      // The focusing type is converted from the business FocusingDepthType through
      // ModelEnumsConverter.FocusingTypeConverter.
      _focusingType = CreateFocusChoiceProperty(compoundBeamGenerationParameters, businessGroup.ID);
      _focusingType.UpdateDebugInformation(GetType().FullName, ".ctor");

      // Selects a step of 1.0 for all three angle properties. 1.0 is present in both
      // focusDepthIncrements and anglesIncrements, the lists these properties were built with.
      _firstBeamAngle.IncrementsChoice.Value = 1.0;
      _lastBeamAngle.IncrementsChoice.Value = 1.0;
      _beamAngleStep.IncrementsChoice.Value = 1.0;
      // Detached in Dispose. Without that, probe changes would keep adjusting parameters after
      // disposal.
      InternalPulserProbe.ProbeChanged += OnProbeChanged;
    }

    /// <summary>
    /// Writes the new set's values into the existing properties through BoundedValue instead of
    /// rebuilding them. The set is stored last, so the field points to the new set only after every
    /// property has been updated.
    /// </summary>
    public void UpdateParameters(ICompoundBeamGenerationParameters compoundBeamGenerationParameters)
    {
      _focusDepth.BoundedValue = compoundBeamGenerationParameters.FocusDepth;
      _focusingType.ChoiceValue = compoundBeamGenerationParameters.FocusingDepthType;
      _firstElement.BoundedValue = compoundBeamGenerationParameters.FirstElement;
      _lastElement.BoundedValue = compoundBeamGenerationParameters.LastElement;
      _elementAperture.BoundedValue = compoundBeamGenerationParameters.ElementAperture;
      _firstBeamAngle.BoundedValue = compoundBeamGenerationParameters.FirstBeamRefractedAngle;
      _lastBeamAngle.BoundedValue = compoundBeamGenerationParameters.LastBeamRefractedAngle;
      _beamAngleStep.BoundedValue = compoundBeamGenerationParameters.BeamRefractedAngleStep;
      _compoundBeamGenerationParameters = compoundBeamGenerationParameters;
    }

    /// <summary>
    /// Acts only when the group's formation type is MultiElementCompound and
    /// AreDelaysAdjustedForInstrumentLimitations is true; otherwise nothing changes. Example: a
    /// wedge angle of 36 and a step of 2 give a first angle of 36 and a last angle of 38.
    /// </summary>
    internal static void AdjustFormationIfDelaysAreInvalid(IPhasedArrayConventionalContextGroup businessGroup,
                                                   IProbe pulserProbe,
                                                   ICompoundBeamGenerationParameters beamGenerationParameters,
                                                       Func<ScopeWrapper> pauseBeamGenerationWrapper)
    {
      if (businessGroup.BeamFormationType.Value == FormationType.MultiElementCompound
          && businessGroup.AreDelaysAdjustedForInstrumentLimitations.Value)
      {
        double wedgeAngle = pulserProbe.ConfiguredWedge.Value.MultiElementWedge.Angle.Value;

        // A null factory is replaced by one returning ScopeWrapper.Empty, so the using block below
        // still works.
        if (pauseBeamGenerationWrapper == null)
        {
          pauseBeamGenerationWrapper = () => { return ScopeWrapper.Empty; };
        }
        // Both angle writes happen inside one pause scope.
        using (pauseBeamGenerationWrapper())
        {
          beamGenerationParameters.FirstBeamRefractedAngle.Value = wedgeAngle;
          // Reads the step after the first angle has been set and adds one step to the wedge
          // angle.
          beamGenerationParameters.LastBeamRefractedAngle.Value = wedgeAngle + beamGenerationParameters.BeamRefractedAngleStep.Value;
        }
      }
    }

    /// <summary>
    /// Derived members are released first, then the base releases its properties, handlers and
    /// providers.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _focusDepth?.Dispose();
        _firstElement?.Dispose();
        _lastElement?.Dispose();
        _elementAperture?.Dispose();
        _firstBeamAngle?.Dispose();
        _lastBeamAngle?.Dispose();
        _beamAngleStep?.Dispose();
        _focusingType?.Dispose();
        InternalPulserProbe.ProbeChanged -= OnProbeChanged;
      }

      base.Dispose(disposing);
    }

    /// <summary>
    /// Static helper that names the property with the group ID, like the other properties built in
    /// the constructor.
    /// </summary>
    private static ConvertibleChoiceProperty<FocusingDepthType, FocusingType> CreateFocusChoiceProperty(ICompoundBeamGenerationParameters compoundBeamGenerationParameters,
                                                                                                        UInt32 businessGroupId)
    {
      return PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<FocusingDepthType, FocusingType>()
        .SetSourceValue(compoundBeamGenerationParameters.FocusingDepthType)
        .SetConverter(ModelEnumsConverter.FocusingTypeConverter)
        .BuildResult($"FocusingType_Group{businessGroupId}");
    }

    /// <summary>
    /// Does nothing unless this group's current formation type is MultiElementCompound; otherwise
    /// it forwards the selected context ID to the A-scan window.
    /// </summary>
    public void UpdateCurrentContext()
    {
      //Formation not selected with the current context
      if (InternalBusinessGroup.BeamFormationType.Value != FormationType.MultiElementCompound) { return; }

      InternalAScanWindow.UpdateCurrentContext(Contexts.ContextSelector.SelectedContextID.Value);
    }

    private void OnProbeChanged()
    {
      // Passes GetPauseBeamGenerationWrapper as a delegate, so a new pause scope is obtained each
      // time an adjustment runs.
      AdjustFormationIfDelaysAreInvalid(InternalBusinessGroup, InternalPulserProbe, _compoundBeamGenerationParameters, GetPauseBeamGenerationWrapper);
    }
  }
}
