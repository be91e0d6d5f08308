/*
 * Wraps a business-layer phased-array context group as a model formation. The constructor stores
 * the injected collaborators and wraps the business transceiver mode and law-generation flag in
 * presentation properties. It wraps the angle- and volume-corrected positioning providers and
 * builds a sum-gain-mode choice whose getter reads the first context and whose setter writes every
 * context. Changes to the ray-tracing line collection are re-raised as this formation's Changed
 * event. Derived formations override Dispose(bool), release their own members and then call this
 * base, and reach the injected pause-beam-generation factory through
 * GetPauseBeamGenerationWrapper.
 */
using Minoza.BusinessCore;
using Minoza.BusinessCore.FocalLaws;
using Minoza.Model.Diagnostic;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.Probe;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Converter;
using Minoza.Model.UltrasoundTechnology.Gate;
using System;
using System.Linq;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
  /// <summary>
  /// Base class for formation in case of phased-array
  /// </summary>
  internal class FormationPhasedArrayConventionalBase : IInternalUltrasoundFormation
  {
    /// <summary>
    /// Converts between the business-layer TransceiverMode enum and the model TransceiverMode enum
    /// using ModelEnumsConverter.TransceiverModeConverter.
    /// </summary>
    private readonly ConvertibleChoiceProperty<Minoza.BusinessCore.TransceiverMode, Minoza.Model.UltrasoundTechnology.TransceiverMode> _transceiverMode;
    private readonly ValueProperty<bool> _isLawGenerationSupported;
    private readonly ChoiceProperty<UpdateMode> _sumGainMode;
    private readonly IPhasedArrayConventionalContextGroup _businessGroup;
    private readonly IInternalProbe _pulserProbe;
    /// <summary>
    /// Factory for a pause scope: each call gives a new ScopeWrapper, which derived classes hold in
    /// a using block while they change beam parameters.
    /// </summary>
    private readonly Func<ScopeWrapper> _pauseBeamGenerationWrapper;
    private readonly ISynchronizedBusinessContextAndGateList _contextsAndGates;
    /// <summary>
    /// The angle- and volume-corrected providers are new wrappers built and disposed by this class.
    /// The sound-path provider is taken as-is from the business group and is never disposed here.
    /// </summary>
    private readonly AngleCorrectedBeamFormationPositioningProvider _angleCorrectedBeamFormationPositioningProvider;
    private readonly VolumeCorrectedBeamFormationPositioningProvider _volumeCorrectedBeamFormationPositioningProvider;
    private readonly IContextGatePositioningProvider _soundPathBeamFormationPositioningProvider;

    public IInternalAScanWindow InternalAScanWindow { get; }

    /// <inheritdoc cref="IUltrasoundFormation.DataFiltering"/>
    public DataFilteringConfiguration InternalDataFiltering { get; }

    public ISynchronizedBusinessContextAndGateList ContextsAndGates => _contextsAndGates;

    /// <inheritdoc cref="IUltrasoundFormation.InternalGateAccessor"/>
    public IInternalCscanGateAccessor InternalGateAccessor => _contextsAndGates.CScanGateAccessor;

    /// <inheritdoc cref="IUltrasoundFormation.TransceiverMode"/>
    public IChoiceProperty<TransceiverMode> TransceiverMode => _transceiverMode;
    
    /// <inheritdoc cref="IUltrasoundFormation.IsLawGenerationSupported"/>
    public IValueProperty<bool> IsLawGenerationSupported => _isLawGenerationSupported;

    /// <inheritdoc cref="IHasUltrasoundContexts.Contexts"/>
    public IContextCollection Contexts => _contextsAndGates.Contexts;

    /// <inheritdoc cref="IHasUltrasoundContexts.SumGain"/>
    public INumericProperty<double> SumGain => Contexts[0].SumGain;

    /// <inheritdoc cref="IHasUltrasoundContexts.SumGainMode"/>
    public IChoiceProperty<UpdateMode> SumGainMode => _sumGainMode;

    /// <inheritdoc cref="IHasUltrasoundContexts.CScanGateAccessor"/>
    public ICScanGateAccessor CScanGateAccessor => _contextsAndGates.CScanGateAccessor;

    /// <inheritdoc cref="IUltrasoundFormation.RayTracing"/>
    public IRayTracingAccessor RayTracing { get; }

    /// <inheritdoc cref="IUltrasoundFormation.AScanWindow"/>
    public IAScanWindow AScanWindow => InternalAScanWindow;

    /// <inheritdoc cref="IUltrasoundFormation.DataFiltering"/>
    public IDataFilteringConfiguration DataFiltering => InternalDataFiltering;

    /// <inheritdoc cref="IUltrasoundFormation.AngleCorrectedBeamFormationPositioningProvider"/>
    public IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider => _angleCorrectedBeamFormationPositioningProvider;

    /// <inheritdoc cref="IUltrasoundFormation.VolumeCorrectedBeamFormationPositioningProvider"/>
    public IBeamFormationPositioningProvider VolumeCorrectedBeamFormationPositioningProvider => _volumeCorrectedBeamFormationPositioningProvider;

    /// <inheritdoc cref="IUltrasoundFormation.SoundPathBeamFormationPositioningProvider"/>
    public IContextGatePositioningProvider SoundPathBeamFormationPositioningProvider => _soundPathBeamFormationPositioningProvider;

    /// <summary>
    /// Gives derived formations access to the business group, for example to check
    /// BeamFormationType before acting.
    /// </summary>
    internal IPhasedArrayConventionalContextGroup InternalBusinessGroup => _businessGroup;
    internal IInternalProbe InternalPulserProbe => _pulserProbe;

    /// <summary>
    /// Raised only from OnRayTracingLinesCollectionChanged.
    /// </summary>
    public event EventHandler Changed;


    /// <summary>
    /// Ctor
    /// </summary>
    protected FormationPhasedArrayConventionalBase(IPhasedArrayConventionalContextGroup businessGroup,
                                                   IInternalAScanWindow ascanWindow,
                                                   DataFilteringConfiguration dataFilteringConfiguration,
                                                   ISynchronizedBusinessContextAndGateList contextsAndGates,
                                                   IRayTracingAccessor rayTracing,
                                                   IInternalProbe probe,
                                                   Func<ScopeWrapper> pauseBeamGenerationWrapper)
    {
      InternalAScanWindow = ascanWindow;
      // Assigned before InitializeSumGainMode runs at the end of the constructor, so Contexts is
      // already usable if the builder reads the getter.
      _contextsAndGates = contextsAndGates;
      InternalDataFiltering = dataFilteringConfiguration;
      RayTracing = rayTracing;
      _angleCorrectedBeamFormationPositioningProvider = new AngleCorrectedBeamFormationPositioningProvider(businessGroup.AngleCorrectedBeamFormationPositioningProvider);
      _soundPathBeamFormationPositioningProvider = businessGroup.SoundPathBeamFormationPositioningProvider;
      _volumeCorrectedBeamFormationPositioningProvider = new VolumeCorrectedBeamFormationPositioningProvider(businessGroup.VolumeCorrectedBeamFormationPositioningProvider);
      _businessGroup = businessGroup;
      _pulserProbe = probe;
      _pauseBeamGenerationWrapper = pauseBeamGenerationWrapper;
      // Must be removed in Dispose; otherwise the ray-tracing collection keeps this formation
      // alive and still calls into it after disposal.
      RayTracing.Lines.CollectionChanged += OnRayTracingLinesCollectionChanged;
      // The source value is the business group's transceiver mode, and the model enum value is
      // produced through the converter.
      _transceiverMode = PropertyBuilderPool.Instance.GetConvertibleChoicePropertyBuilderInstance<Minoza.BusinessCore.TransceiverMode, Minoza.Model.UltrasoundTechnology.TransceiverMode>(DiagnosticSingleton.HandlePropertyLogging)
        .SetSourceValue(businessGroup.TransceiverMode)
        .SetConverter(ModelEnumsConverter.TransceiverModeConverter)
        .BuildResult($"{TransceiverMode}_Property");
      _transceiverMode.UpdateDebugInformation(GetType().FullName, ".ctor");
      // Mirrors the business group's IsLawGenerationSupported flag as a model property.
      _isLawGenerationSupported = PropertyBuilderPool.Instance.GetValuePropertyBuilderInstance<bool>(DiagnosticSingleton.HandlePropertyLogging)
          .SetSourceValue(businessGroup.IsLawGenerationSupported)
          .BuildResult($"{IsLawGenerationSupported}_Property");
      // Built last, because its getter and setter delegates go through Contexts and therefore need
      // _contextsAndGates to be set.
      _sumGainMode = InitializeSumGainMode();
    }

    /// <summary>
    /// The choice property is backed by a local choice value whose get and set go to GetSumGainMode
    /// and SetSumGainMode. Every UpdateMode member is offered as an available item.
    /// </summary>
    private ChoiceProperty<UpdateMode> InitializeSumGainMode()
    {
      return PropertyBuilderPool.Instance.GetChoicePropertyBuilderInstance<UpdateMode>()
                 .SetSourceValue(
                   ValueBuilderPool.Instance.GetChoiceValueBuilderInstance<UpdateMode>()
                     .SetValue(GetSumGainMode, SetSumGainMode)
                     .SetAvailableItemsLocal(((UpdateMode[])Enum.GetValues(typeof(UpdateMode))).Cast<UpdateMode>())
                     .BuildResult("SumGainMode_Value"))
                 .BuildResult("SumGainMode_Property");
    }

    /// <summary>
    /// Writes the same mode into every context. With an empty context collection it does nothing.
    /// </summary>
    private void SetSumGainMode(UpdateMode mode)
    {
      foreach (IContext context in Contexts)
      {
        context.SumGainMode.Value = mode;
      }
    }

    /// <summary>
    /// Reports the first context's mode as the mode for the whole formation. For example, if
    /// context 0 is UserDefined and context 1 differs, the result is UserDefined. With no contexts,
    /// it logs and falls back to UserDefined.
    /// </summary>
    private UpdateMode GetSumGainMode()
    {
      if (Contexts.Count == 0)
      {
        DiagnosticSingleton.Instance.Logger.LogInformation("Contexts are empty", nameof(GetSumGainMode));


        return UpdateMode.UserDefined;
      }
      else
      {
        return Contexts[0].SumGainMode.Value;
      }
    }

    /// <summary>
    /// Raise <see cref="Changed"/>
    /// </summary>
    public void OnRayTracingLinesCollectionChanged(object sender, System.EventArgs e)
    {
      // The sender is this formation, not the ray-tracing collection, and the event arguments are
      // always empty.
      Changed?.Invoke(this, System.EventArgs.Empty);
    }


    /// <summary>
    /// Dispose method 
    /// </summary>
    /// <param name="disposing"> true indicates that managed resources should be disposed as well as unmanaged ressources</param>
    protected virtual void Dispose(bool disposing)
    {
      // Managed members are released only when disposing is true.
      if (disposing)
      {
        _transceiverMode?.Dispose();
        _isLawGenerationSupported?.Dispose();
        _sumGainMode?.Dispose();
        // Detaches the handler attached in the constructor.
        RayTracing.Lines.CollectionChanged -= OnRayTracingLinesCollectionChanged;
        _angleCorrectedBeamFormationPositioningProvider.Dispose();
        _volumeCorrectedBeamFormationPositioningProvider.Dispose();
      }
    }

    /// <summary>
    /// Calls the injected factory on each call, so each caller gets its own scope and must dispose
    /// it.
    /// </summary>
    protected ScopeWrapper GetPauseBeamGenerationWrapper()
    {
      return _pauseBeamGenerationWrapper();
    }

    #region IDisposable Support

    /// <summary>
    /// Dispose method 
    /// </summary>
    public void Dispose()
    {
      // Performs the full managed cleanup, then suppresses finalization.
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    #endregion
  }
}
