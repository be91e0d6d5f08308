using Minoza.Model.Display.RayTracing;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// A beam formation of a group: its contexts, gates and A-scan window.
    /// </summary>
    public interface IUltrasoundFormation
    {
        /// <summary>
        /// Gets the a scan window.
        /// </summary>
        IAScanWindow AScanWindow { get; }

        /// <summary>
        /// Gets the angle corrected beam formation positioning provider.
        /// </summary>
        IBeamFormationPositioningProvider AngleCorrectedBeamFormationPositioningProvider { get; }

        /// <summary>
        /// Gets the ray tracing.
        /// </summary>
        IRayTracingAccessor RayTracing { get; }

        /// <summary>
        /// Gets the volume corrected beam formation positioning provider.
        /// </summary>
        IBeamFormationPositioningProvider VolumeCorrectedBeamFormationPositioningProvider { get; }

        /// <summary>
        /// Gets the c scan gate accessor.
        /// </summary>
        ICScanGateAccessor CScanGateAccessor { get; }

        /// <summary>
        /// Gets the contexts.
        /// </summary>
        IContextCollection Contexts { get; }

        /// <summary>
        /// Gets the digital filtering of the data.
        /// </summary>
        IDataFilteringConfiguration DataFiltering { get; }

        /// <summary>
        /// Gets the sound path beam formation positioning provider.
        /// </summary>
        IContextGatePositioningProvider SoundPathBeamFormationPositioningProvider { get; }
    }
}
