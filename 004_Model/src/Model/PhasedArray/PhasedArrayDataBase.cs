using Minoza.BusinessCore.PhasedArray;

namespace Minoza.Model.Probe.Persistence.PhasedArray
{
    /// <summary>
    /// <see cref="IPhasedArrayProbeSource"/> for <see cref="XmlDataBase"/>
    /// </summary>
    public class XmlPhasedArrayDataBase : IPhasedArrayProbeSource
    {
        /// <summary>
        /// Gets the transducer repository instance.
        /// </summary>
        public IPhasedArrayTransducerRepository TransducerRepository { get; private set; }

        /// <summary>
        /// Gets the wedge repository instance.
        /// </summary>
        public IPhasedArrayWedgeRepository WedgeRepository { get; private set; }

        /// <summary>
        /// Creates a new <see cref="XmlPhasedArrayDataBase"/>.
        /// </summary>
        /// <param name="transducerSource">The source of the transducers.</param>
        /// <param name="wedgeSource">The source of the wedges.</param>
        public XmlPhasedArrayDataBase(
            IProbeSource<PhasedArrayProbe> transducerSource,
            IProbeSource<PhasedArrayProbe> wedgeSource)
        {
            // Each repository constructor throws ArgumentNullException for a null source. The
            // transducer source is checked first.
            InitializeProbeDataBase(transducerSource);
            InitializeWedgeDataBase(wedgeSource);
        }

        private void InitializeProbeDataBase(IProbeSource<PhasedArrayProbe> transducerSource)
        {
            TransducerRepository = new PhasedArrayTransducerRepository(transducerSource);
        }

        private void InitializeWedgeDataBase(IProbeSource<PhasedArrayProbe> wedgeSource)
        {
            WedgeRepository = new PhasedArrayWedgeRepository(wedgeSource);
        }
    }
}
