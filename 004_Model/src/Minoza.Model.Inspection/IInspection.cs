using System;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Inspection.Encoder;

namespace Minoza.Model.Inspection
{
    /// <summary>
    /// The inspection: how the probe moves, the encoders, the patch and the positions.
    /// </summary>
    public interface IInspection : IDisposable
    {
        /// <summary>
        /// Occurs when the size of the patch was adjusted.
        /// </summary>
        event EventHandler PatchSizeAdjusted;

        /// <summary>
        /// Gets the scan speed.
        /// </summary>
        INumericProperty<double> Speed { get; }

        /// <summary>
        /// Gets the patch.
        /// </summary>
        IPatch Patch { get; }

        /// <summary>
        /// Gets whether the acquisition can be paused.
        /// </summary>
        IValueProperty<bool> IsPauseEnabled { get; }

        /// <summary>
        /// Gets how the acquisition restarts.
        /// </summary>
        IChoiceProperty<RestartMode> StartMode { get; }

        /// <summary>
        /// Gets the position along the scan axis.
        /// </summary>
        INumericProperty<double> ScanPosition { get; }

        /// <summary>
        /// Gets the position along the index axis.
        /// </summary>
        INumericProperty<double> IndexPosition { get; }

        /// <summary>
        /// Gets whether the scan encoder is out of the patch.
        /// </summary>
        IValueProperty<bool> IsScanEncoderOutOfPatch { get; }

        /// <summary>
        /// Gets whether the index encoder is out of the patch.
        /// </summary>
        IValueProperty<bool> IsIndexEncoderOutOfPatch { get; }

        /// <summary>
        /// Gets the scan position a clicker resets to.
        /// </summary>
        INumericProperty<double> ClickerResetScanPosition { get; }

        /// <summary>
        /// Gets the index position a clicker resets to.
        /// </summary>
        INumericProperty<double> ClickerResetIndexPosition { get; }

        /// <summary>
        /// Gets the scan position the acquisition starts at.
        /// </summary>
        INumericProperty<double> AcquisitionStartScanPosition { get; }

        /// <summary>
        /// Gets the index position the acquisition starts at.
        /// </summary>
        INumericProperty<double> AcquisitionStartIndexPosition { get; }

        /// <summary>
        /// Gets how the probe moves.
        /// </summary>
        IChoiceProperty<InspectionType> Type { get; }

        /// <summary>
        /// Gets how the data is stored.
        /// </summary>
        IChoiceProperty<StorageType> Storage { get; }

        /// <summary>
        /// Gets the encoders.
        /// </summary>
        IObservableReadOnlyDictionary<EncoderIdentifier, IEncoder> Encoders { get; }

        /// <summary>
        /// Gets the encoder configured on each axis.
        /// </summary>
        IObservableReadOnlyDictionary<EncoderAxis, IChoiceProperty<EncoderIdentifier>> ConfiguredEncoders { get; }

        /// <summary>
        /// Gets the simulation of the encoders.
        /// </summary>
        IEncoderSimulation EncoderSimulation { get; }

        /// <summary>
        /// Gets whether the scan encoder is a clicker.
        /// </summary>
        /// <returns>True for a clicker.</returns>
        bool IsScanEncoderClicker();

        /// <summary>
        /// Gets whether the index encoder is a clicker.
        /// </summary>
        /// <returns>True for a clicker.</returns>
        bool IsIndexEncoderClicker();

        /// <summary>
        /// Clicks the software clicker.
        /// </summary>
        void DoEncoderSoftwareClick();

        /// <summary>
        /// Presets the scan position.
        /// </summary>
        /// <param name="value">The position.</param>
        void SetScanPositionPreset(double value);

        /// <summary>
        /// Presets the index position.
        /// </summary>
        /// <param name="value">The position.</param>
        void SetIndexPositionPreset(double value);

        /// <summary>
        /// Starts the inspection.
        /// </summary>
        void Start();
    }
}
