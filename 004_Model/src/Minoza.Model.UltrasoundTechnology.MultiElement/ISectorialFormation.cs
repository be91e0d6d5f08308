using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// A sectorial phased array formation.
    /// </summary>
    public interface ISectorialFormation
    {
        /// <summary>
        /// Gets the beam angle step.
        /// </summary>
        INumericProperty<double> BeamAngleStep { get; }

        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IContextCollection Contexts { get; }

        /// <summary>
        /// Gets the element aperture.
        /// </summary>
        INumericProperty<int> ElementAperture { get; }

        /// <summary>
        /// Gets the first beam angle.
        /// </summary>
        INumericProperty<double> FirstBeamAngle { get; }

        /// <summary>
        /// Gets the first element.
        /// </summary>
        INumericProperty<int> FirstElement { get; }

        /// <summary>
        /// Gets the last beam angle.
        /// </summary>
        INumericProperty<double> LastBeamAngle { get; }

        /// <summary>
        /// Gets the last element.
        /// </summary>
        INumericProperty<int> LastElement { get; }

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
    }
}
