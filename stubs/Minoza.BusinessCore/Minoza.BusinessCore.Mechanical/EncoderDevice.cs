// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// An encoder input: keeps its settings and computes calibrations from them.
    /// </summary>
    public sealed class EncoderDevice : IEncoder, IDisposable
    {
        private const double MinimumResolution = 0.001;
        private const double MaximumResolution = 10000.0;
        private const double DefaultResolution = 12.0;
        private const double DefaultMaximumTolerance = 100.0;

        private readonly ChoiceValue<EncoderType> _encoderType;
        private readonly BoundedValue<double> _resolution;
        private readonly BoundedValue<double> _tolerance;
        private readonly ChoiceValue<Polarity> _polarity;
        private readonly ChoiceValue<DirectionMode> _directionMode;
        private readonly ObservableValue<bool> _resetOtherEncoderOnCount;

        /// <summary>
        /// Creates the encoder input <paramref name="identifier"/> with default settings.
        /// </summary>
        public EncoderDevice(EncoderIdentifier identifier)
        {
            Identifier = identifier;
            _encoderType = CreateChoice(Mechanical.EncoderType.Line, nameof(EncoderType));
            _polarity = CreateChoice(Mechanical.Polarity.Forward, nameof(Polarity));
            _directionMode = CreateChoice(Mechanical.DirectionMode.Quadrature, nameof(DirectionMode));
            _resolution = new BoundedValueBuilder<double>(nameof(EncoderDevice))
                .SetValue(DefaultResolution)
                .SetFullBoundary(MinimumResolution, MaximumResolution)
                .SetUnitType(UnitType.StepPerMillimeter)
                .BuildResult(nameof(Resolution));
            _tolerance = new BoundedValueBuilder<double>(nameof(EncoderDevice))
                .SetValue(0.0)
                .SetFullBoundary(0.0, DefaultMaximumTolerance)
                .SetUnitType(UnitType.Millimeter)
                .BuildResult(nameof(Tolerance));
            _resetOtherEncoderOnCount = new ObservableValueBuilder<bool>(nameof(EncoderDevice))
                .SetValue(false)
                .BuildResult(nameof(ResetOtherEncoderOnCount));
        }

        /// <inheritdoc/>
        public EncoderIdentifier Identifier { get; }

        /// <inheritdoc/>
        public IChoiceValue<EncoderType> EncoderType => _encoderType;

        /// <inheritdoc/>
        public IBoundedValue<double> Resolution => _resolution;

        /// <inheritdoc/>
        public IBoundedValue<double> Tolerance => _tolerance;

        /// <inheritdoc/>
        public IChoiceValue<Polarity> Polarity => _polarity;

        /// <inheritdoc/>
        public IChoiceValue<DirectionMode> DirectionMode => _directionMode;

        /// <inheritdoc/>
        public IObservableValue<bool> ResetOtherEncoderOnCount => _resetOtherEncoderOnCount;

        /// <inheritdoc/>
        public void SetMaximumTolerance(double maximumTolerance)
        {
            _tolerance.Maximum = Math.Max(0.0, maximumTolerance);
        }

        /// <inheritdoc/>
        public EncoderCalibrationResult Calibrate(int currentEncoderTick, double targetPosition)
        {
            if (Math.Abs(targetPosition) < double.Epsilon)
            {
                return CreateResult(EncoderCalibrateResultType.TargetPositionExceedMaximumResolution, 0.0, Polarity.Value);
            }

            if (targetPosition < 0.0)
            {
                return CreateResult(EncoderCalibrateResultType.TargetPositionInferiorThanCurrentPosition, 0.0, Polarity.Value);
            }

            var resolution = Math.Abs(currentEncoderTick) / targetPosition;
            var polarity = currentEncoderTick < 0 ? Mechanical.Polarity.Backward : Mechanical.Polarity.Forward;
            if (resolution < Resolution.Minimum)
            {
                return CreateResult(EncoderCalibrateResultType.MinimumResolutionExceeded, resolution, polarity);
            }

            if (resolution > Resolution.Maximum)
            {
                return CreateResult(EncoderCalibrateResultType.MaximumResolutionExceeded, resolution, polarity);
            }

            return CreateResult(EncoderCalibrateResultType.Success, resolution, polarity);
        }

        /// <summary>
        /// Releases the values.
        /// </summary>
        public void Dispose()
        {
            _encoderType.Dispose();
            _resolution.Dispose();
            _tolerance.Dispose();
            _polarity.Dispose();
            _directionMode.Dispose();
            _resetOtherEncoderOnCount.Dispose();
        }

        private EncoderCalibrationResult CreateResult(EncoderCalibrateResultType type, double resolution, Polarity polarity)
        {
            return new EncoderCalibrationResult(type, resolution, polarity, Resolution.Minimum, Resolution.Maximum);
        }

        private static ChoiceValue<T> CreateChoice<T>(T value, string name)
            where T : struct, Enum
        {
            return new ChoiceValueBuilder<T>(nameof(EncoderDevice))
                .SetAvailableItemsLocal((T[])Enum.GetValues(typeof(T)))
                .SetValue(value)
                .BuildResult(name);
        }
    }
}
