using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// The phased array technology: its connectors and the groups it creates.
    /// </summary>
    public interface IPhasedArrayTechnology
    {
        /// <summary>
        /// Gets the multi element connector.
        /// </summary>
        IMultiElementConnector MultiElementConnector { get; }

        /// <summary>
        /// Tells whether a group of a technology can be created on a probe assembly.
        /// </summary>
        bool CanCreateGroup(Technology groupTechnology, IProbeAssembly probeAssembly = null);

        /// <summary>
        /// Creates a group of a technology on a probe assembly.
        /// </summary>
        IGroup CreateGroup(Technology technology, IProbeAssembly probeAssembly);

        /// <summary>
        /// Clones a group on a probe assembly.
        /// </summary>
        IGroup CloneGroup(IGroup sourceGroup, IProbeAssembly newProbeAssembly);
    }
}
