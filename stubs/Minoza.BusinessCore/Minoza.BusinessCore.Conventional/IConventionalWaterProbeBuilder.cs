// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Builds a conventional probe coupled through water: a transducer on a "Water" wedge of no size.
    /// </summary>
    public interface IConventionalWaterProbeBuilder
    {
        /// <summary>
        /// Edits the water path.
        /// </summary>
        IConventionalWedgeBuilder WedgeBuilder { get; }

        /// <summary>
        /// Puts the default probe back.
        /// </summary>
        void Reset();

        /// <summary>
        /// Takes the transducer and configuration of a probe.
        /// </summary>
        void Initialize(IConventionalProbe probe);

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        ConventionalProbe BuildResult();
    }
}
