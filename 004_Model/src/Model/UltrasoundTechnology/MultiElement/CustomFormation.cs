using Minoza.BusinessCore;
using Minoza.Model.Probe;
using Minoza.Model.UltrasoundTechnology.Gate;
using System;
using BaseUtil.Net;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Utilities;
using BaseUtil.Net.Value.Presentation;
using System.Linq;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.Diagnostic;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
  /// <summary>
  /// Custom formation where user can select LawFile.
  /// </summary>
  internal sealed class CustomFormation : FormationPhasedArrayConventionalBase, ICustomFormation
  {
    /// <inheritdoc cref="ICustomFormation.LawFilename"/>
    public IReadOnlyValueProperty<string> LawFilename => _lawFileName;

    /// <summary>
    /// Ctor
    /// </summary>
    internal CustomFormation(IPhasedArrayConventionalContextGroup businessGroup,
                             IInternalAScanWindow ascanWindow,
                             DataFilteringConfiguration dataFilteringConfiguration,
                             ISynchronizedBusinessContextAndGateList contextsAndGates,
                             IRayTracingAccessor rayTracing,
                             IInternalProbe probe,
                             Func<ScopeWrapper> pauseBeamGenerationWrapper)
      :base(businessGroup,
            ascanWindow,
            dataFilteringConfiguration,
            contextsAndGates,
            rayTracing,
            probe,
            pauseBeamGenerationWrapper)
    {
      // LawFilename to empty by default as there is no way to retrieve if from business layer
      _lawFileName = PropertyBuilderPool.Instance.GetLocalValuePropertyBuilderInstance<string>()
        .SetValue("")
        .BuildResult("_lawFileName");
    }

    /// <summary>
    /// UpdateCurrentContext when <see cref="ICustomFormation"/> is selected in  <see cref="IUltrasoundFormationContexts.CurrentFormation"/>
    /// </summary>
    public void UpdateCurrentContext()
    {
      //Formation not selected with the current context
      if (InternalBusinessGroup.BeamFormationType.Value != FormationType.CustomLaw) { return; }

      // The A-scan window follows whichever context is selected now.
      InternalAScanWindow.UpdateCurrentContext(Contexts.ContextSelector.SelectedContextID.Value);
    }

    /// <summary>
    /// The name is stored only in the local property. Nothing here passes it to the business group.
    /// </summary>
    public void SetFileName(string fileName)
    {
      _lawFileName.Value = fileName;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Disposed before base.Dispose, which releases the shared formation state.
        _lawFileName?.Dispose();
      }

      base.Dispose(disposing);
    }

    private readonly ValueProperty<string> _lawFileName;
  }
}
