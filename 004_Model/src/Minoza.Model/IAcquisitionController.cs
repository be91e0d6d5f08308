using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.BusinessCore;

namespace Minoza.Model
{
    /// <summary>
    /// Controls the acquisition: what the model's users ask of it.
    /// </summary>
    public interface IAcquisitionController
    {
        /// <summary>
        /// Occurs when the status of the space left on the disk the data are recorded to changes.
        /// </summary>
        event Action<HardDiskSpaceStatus> HardDiskSpaceStatusChanged;

        /// <summary>
        /// Gets the acquisition rate asked for.
        /// </summary>
        INumericProperty<double> Rate { get; }

        /// <summary>
        /// Gets the acquisition rate applied.
        /// </summary>
        INumericProperty<double> AppliedRate { get; }

        /// <summary>
        /// Gets the maximum scan speed at the applied rate and the scan resolution.
        /// </summary>
        INumericProperty<double> MaxScanSpeed { get; }

        /// <summary>
        /// Gets whether the maximum scan speed is known (a scan axis encoder is configured).
        /// </summary>
        IValueProperty<bool> IsMaxScanSpeedAvailable { get; }

        /// <summary>
        /// Gets the pulse repetition frequency.
        /// </summary>
        INumericProperty<double> PulseRepetitionFrequency { get; }

        /// <summary>
        /// Gets whether the acquisition is started.
        /// </summary>
        bool IsAcquisitionStarted { get; }

        /// <summary>
        /// Sets the maximal rate.
        /// </summary>
        void SetMaximalRate();

        /// <summary>
        /// Sets the default rate.
        /// </summary>
        void SetDefaultRate();

        /// <summary>
        /// Clears the overflow status.
        /// </summary>
        void ClearOverflowStatus();

        /// <summary>
        /// Clears the A-scan envelope.
        /// </summary>
        void ClearAScanEnvelope();

        /// <summary>
        /// Pauses the acquisition.
        /// </summary>
        void PauseAcquisition();

        /// <summary>
        /// Resumes the acquisition paused by <see cref="PauseAcquisition"/>.
        /// </summary>
        void ResumeAcquisition();

        /// <summary>
        /// Makes the group whose identifier is <paramref name="groupIndex"/> the one the acquisition follows.
        /// </summary>
        /// <param name="groupIndex">The identifier of the group.</param>
        void ChangeGroupIndex(uint groupIndex);
    }
}
