// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// Builds a conventional probe in contact with the part: a transducer on a "Contact" wedge of no size.
    /// </summary>
    public interface IConventionalContactProbeBuilder
    {
        /// <summary>
        /// Edits the contact wedge.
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
