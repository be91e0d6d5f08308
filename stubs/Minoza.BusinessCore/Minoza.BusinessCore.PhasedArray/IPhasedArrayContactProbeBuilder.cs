// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// Builds a phased array probe in contact with the part: a transducer on a "Contact" wedge of no size.
    /// </summary>
    public interface IPhasedArrayContactProbeBuilder
    {
        /// <summary>
        /// Edits the contact wedge.
        /// </summary>
        IPhasedArrayWedgeBuilder WedgeBuilder { get; }

        /// <summary>
        /// Puts the default probe back.
        /// </summary>
        void Reset();

        /// <summary>
        /// Takes the transducer of a probe.
        /// </summary>
        void Initialize(IPhasedArrayProbe probe);

        /// <summary>
        /// The probe from the current values.
        /// </summary>
        PhasedArrayProbe BuildResult();
    }
}
