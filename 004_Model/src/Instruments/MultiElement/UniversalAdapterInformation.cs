/*
 * Wraps business-layer phased-array adapter information for the model layer and exposes its model
 * name, which falls back to "Unknown". The public constructor substitutes a default PAInfo when
 * given null. CreateUniversalAdapterInformation uses the private constructor, which leaves the
 * business object null.
 */
using Minoza.Model.Probe;
using PAInfo = Minoza.BusinessCore.PhasedArray.PhasedArrayAdapterInformation;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// Phased array adapter information
    /// </summary>
    public class PhasedArrayAdapterInformation : IPhasedArrayAdapterInformation
    {
        public static readonly string UnknownModel = "Unknown";

        private readonly string _model;

        internal BusinessCore.PhasedArray.IPhasedArrayAdapterInformation BusinessPhasedArrayAdapterInformation { get; }

        /// <summary>
        /// Gets the model
        /// </summary>
        public string Model
        {
            get { return _model; }
        }

        /// <summary>
        /// Leaves BusinessPhasedArrayAdapterInformation null and sets only the model name.
        /// </summary>
        private PhasedArrayAdapterInformation()
        {
            _model = UnknownModel;
        }

        public PhasedArrayAdapterInformation(BusinessCore.PhasedArray.IPhasedArrayAdapterInformation phasedArrayAdapterInformation)
        {
            // Falls back to a default business object when given null, and to UnknownModel when
            // that object has no model.
            BusinessPhasedArrayAdapterInformation = phasedArrayAdapterInformation ?? new PAInfo();
            _model = BusinessPhasedArrayAdapterInformation.Model ?? UnknownModel;
        }

        public static IPhasedArrayAdapterInformation CreateUniversalAdapterInformation()
        {
            return new PhasedArrayAdapterInformation();
        }
    }
}
