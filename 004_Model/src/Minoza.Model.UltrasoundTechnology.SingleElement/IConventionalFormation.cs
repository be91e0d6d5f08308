using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// A conventional formation: one beam.
    /// </summary>
    public interface IConventionalFormation : IUltrasoundFormation
    {
        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IContextCollection Contexts { get; }

        /// <summary>
        /// Gets the inspection technique.
        /// </summary>
        IChoiceProperty<InspectionTechnique> InspectionTechnique { get; }

        /// <summary>
        /// Gets the refracted angle.
        /// </summary>
        INumericProperty<double> RefractedAngle { get; }

        /// <summary>
        /// Gets the tofd target backwall distance.
        /// </summary>
        INumericProperty<double> TofdTargetBackwallDistance { get; }

        /// <summary>
        /// Gets the tofd target entry point distance.
        /// </summary>
        INumericProperty<double> TofdTargetEntryPointDistance { get; }

        /// <summary>
        /// Gets the a scan window.
        /// </summary>
        IAScanWindow AScanWindow { get; }

        /// <summary>
        /// Gets the c scan gate accessor.
        /// </summary>
        ICScanGateAccessor CScanGateAccessor { get; }

        /// <summary>
        /// Gets the ray tracing.
        /// </summary>
        IRayTracingAccessor RayTracing { get; }

        /// <summary>
        /// Gets the transceiver mode.
        /// </summary>
        IChoiceProperty<TransceiverMode> TransceiverMode { get; }
    }
}
