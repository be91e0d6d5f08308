// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// An encoder input of the instrument and its settings.
    /// </summary>
    public interface IEncoder
    {
        /// <summary>
        /// The encoder input.
        /// </summary>
        EncoderIdentifier Identifier { get; }

        /// <summary>
        /// The kind of encoder wired on the input.
        /// </summary>
        IChoiceValue<EncoderType> EncoderType { get; }

        /// <summary>
        /// The resolution, in steps per millimetre.
        /// </summary>
        IBoundedValue<double> Resolution { get; }

        /// <summary>
        /// The position tolerance, in millimetres.
        /// </summary>
        IBoundedValue<double> Tolerance { get; }

        /// <summary>
        /// The counting direction.
        /// </summary>
        IChoiceValue<Polarity> Polarity { get; }

        /// <summary>
        /// How the input decodes its signals.
        /// </summary>
        IChoiceValue<DirectionMode> DirectionMode { get; }

        /// <summary>
        /// Whether a count on this encoder presets the other encoder.
        /// </summary>
        IObservableValue<bool> ResetOtherEncoderOnCount { get; }

        /// <summary>
        /// Sets the largest tolerance allowed, in millimetres.
        /// </summary>
        void SetMaximumTolerance(double maximumTolerance);

        /// <summary>
        /// Computes the resolution and polarity that make <paramref name="currentEncoderTick"/> steps travel
        /// <paramref name="targetPosition"/> millimetres.
        /// </summary>
        EncoderCalibrationResult Calibrate(int currentEncoderTick, double targetPosition);
    }
}
