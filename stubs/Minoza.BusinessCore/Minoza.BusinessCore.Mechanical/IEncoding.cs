// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The encoding of the inspection: the encoders, the encoders used on each axis and their positions.
    /// </summary>
    public interface IEncoding
    {
        /// <summary>
        /// The encoder inputs of the instrument.
        /// </summary>
        IObservableReadOnlyDictionary<EncoderIdentifier, IEncoder> Encoders { get; }

        /// <summary>
        /// The encoder used on each axis of the inspection (time on the scan axis when not encoded).
        /// </summary>
        IObservableReadOnlyDictionary<EncoderAxis, IChoiceValue<EncoderIdentifier>> InspectionEncoders { get; }

        /// <summary>
        /// How positions are obtained.
        /// </summary>
        IChoiceValue<InspectionType> InspectionType { get; }

        /// <summary>
        /// The scan position a clicker count resets to, in millimetres.
        /// </summary>
        IBoundedValue<double> ClickerResetScanPosition { get; }

        /// <summary>
        /// The index position a clicker count resets to, in millimetres.
        /// </summary>
        IBoundedValue<double> ClickerResetIndexPosition { get; }

        /// <summary>
        /// The scan position the acquisition starts at, in millimetres.
        /// </summary>
        IBoundedValue<double> AcquisitionStartScanPosition { get; }

        /// <summary>
        /// The index position the acquisition starts at, in millimetres.
        /// </summary>
        IBoundedValue<double> AcquisitionStartIndexPosition { get; }

        /// <summary>
        /// The encoder simulation.
        /// </summary>
        IEncoderSimulator EncoderSimulation { get; }

        /// <summary>
        /// The axis <paramref name="encoderIdentifier"/> is used on.
        /// </summary>
        EncoderAxis GetAxisFromEncoderIdentifier(EncoderIdentifier encoderIdentifier);

        /// <summary>
        /// Whether <paramref name="encoderIdentifier"/> is used on an axis of the inspection.
        /// </summary>
        bool IsEncoderInCurrentInspection(EncoderIdentifier encoderIdentifier);

        /// <summary>
        /// Brings an encoder back to its preset position.
        /// </summary>
        void PresetEncoder(EncoderIdentifier encoderIdentifier);

        /// <summary>
        /// Brings all encoders back to zero.
        /// </summary>
        void ResetAllEncoders();

        /// <summary>
        /// Sets encoder positions, in millimetres.
        /// </summary>
        void SetEncoderPositions(IReadOnlyDictionary<EncoderIdentifier, double> positions);

        /// <summary>
        /// Sets the step count of an encoder.
        /// </summary>
        void SetRawEncoderPosition(EncoderIdentifier encoderIdentifier, int rawPosition);

        /// <summary>
        /// Sets the step counts of encoders.
        /// </summary>
        void SetRawEncoderPositions(IReadOnlyDictionary<EncoderIdentifier, int> rawPositions);
    }
}
