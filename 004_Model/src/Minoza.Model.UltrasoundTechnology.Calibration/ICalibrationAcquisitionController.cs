using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Data;
using Minoza.Model.Layout.Configuration;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Acquires the data a calibration needs.
    /// </summary>
    internal interface ICalibrationAcquisitionController : ICScanDataAccessor, IReferenceAmplitudeSetter, ICalibrationEnvelopeGrabber
    {
        /// <summary>
        /// Gets the data lock.
        /// </summary>
        object DataLock { get; }

        /// <summary>
        /// Grabs the second echo envelope.
        /// </summary>
        ICScanDataCollectionByContext GrabSecondEnvelope();

        /// <summary>
        /// Sets the accessor of the C-scan data of the group.
        /// </summary>
        void SetCScanGroupDataAccessor(IGroupDataAccessor groupDataAccessor);

        /// <summary>
        /// Sets first envelope group data accessor.
        /// </summary>
        void SetFirstEnvelopeGroupDataAccessor(IGroupDataAccessor groupDataAccessor);

        /// <summary>
        /// Sets gate synchronization group data accessor.
        /// </summary>
        void SetGateSynchronizationGroupDataAccessor(IGroupDataAccessor groupDataAccessor);

        /// <summary>
        /// Sets second envelope group data accessor.
        /// </summary>
        void SetSecondEnvelopeGroupDataAccessor(IGroupDataAccessor groupDataAccessor);

        /// <summary>
        /// Takes the data of an acquisition cycle.
        /// </summary>
        void WriteData(IBusinessCycleData cycleData);
    }
}
