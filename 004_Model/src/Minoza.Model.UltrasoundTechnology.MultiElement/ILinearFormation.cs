using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.RayTracing;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// A linear phased array formation.
    /// </summary>
    public interface ILinearFormation
    {
        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IContextCollection Contexts { get; }

        /// <summary>
        /// Gets the total laws aperture.
        /// </summary>
        INumericProperty<double> TotalLawsAperture { get; }

        /// <summary>
        /// Gets the a scan window.
        /// </summary>
        IAScanWindow AScanWindow { get; }

        /// <summary>
        /// Gets the beam refracted angle.
        /// </summary>
        INumericProperty<double> BeamRefractedAngle { get; }

        /// <summary>
        /// Gets the first element of the first law.
        /// </summary>
        INumericProperty<int> FirstElement { get; }

        /// <summary>
        /// Gets the last element of the last law.
        /// </summary>
        INumericProperty<int> LastElement { get; }

        /// <summary>
        /// Gets the number of elements between two laws.
        /// </summary>
        INumericProperty<double> ElementStep { get; }

        /// <summary>
        /// Gets the number of elements of a law.
        /// </summary>
        INumericProperty<int> ElementAperture { get; }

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
