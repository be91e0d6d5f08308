using Minoza.BusinessCore;
using Minoza.BusinessCore.Pipeline;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Sets the reference amplitude of a calibration.
    /// </summary>
    public interface IReferenceAmplitudeSetter
    {
        /// <summary>
        /// Sets context group.
        /// </summary>
        void SetContextGroup(IPhasedArrayConventionalContextGroup contextGroup);

        /// <summary>
        /// Sets to reference.
        /// </summary>
        void SetToReference(CScanDataIdentifier referenceAmplitudeGateDataId);
    }
}
