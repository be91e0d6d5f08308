using BaseUtil.Net.Value;
using Minoza.Model.Inspection.Encoder;
using System;

namespace Minoza.Model.Inspection
{
    /// <summary>
    /// Normalized inspection interface used for internal purpose.
    /// </summary>
    public interface IInternalInspection : IInspection
    {
        /// <summary>
        /// Raised when the PlaybackIndexPosition property changes.
        /// </summary>
        event Action PlaybackIndexPositionPropertyChanged;

        /// <summary>
        /// Gets the scan position setting.
        /// </summary>
        IBoundedValue<double> DistanceScanPosition { get; }
        /// <summary>
        /// Gets the index position setting, the counterpart of DistanceScanPosition.
        /// </summary>
        IBoundedValue<double> DistanceIndexPosition { get; }

        /// <summary>
        /// Gets the patch for current inspection.
        /// </summary>
        IInternalPatch InternalPatch { get; }

        /// <summary>
        /// Current value in file column of the index axis
        /// </summary>
        IObservableValue<long> PlaybackIndexPosition { get; }

        /// <summary>
        /// Update scan position procesing alghoritm
        /// </summary>
        void UpdateScanPositionSource();

        /// <summary>
        /// Supplies the factory used to create encoder data processors.
        /// </summary>
        void SetEncoderProcessFactory(IEncoderDataProcessFactory encoderDataProcessFactory);
        /// <summary>
        /// SetToAnalysisState and SetToAcquisitionState switch the inspection between those two
        /// states.
        /// </summary>
        void SetToAnalysisState();
        void SetToAcquisitionState();

        bool IsScanEncoderTime();        

        /// <summary>
        /// Resets encoder positions to the last values known from acquisition.
        /// </summary>
        void SetEncoderPositionsToLastKnownAcquisition();
        void Resume();

        void ApplySetup();
        void ResetToDefaultScanEnd();
    }
}
