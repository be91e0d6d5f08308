// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Builder;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The encoding of the inspection: two encoder inputs, the encoder chosen on the scan and index axes, and the
    /// encoder positions the model sets (kept in steps and in millimetres).
    /// </summary>
    public sealed class EncodingSystem : IEncoding, IDisposable
    {
        private const int EncoderQuantity = 2;
        private const double PositionLimit = 1.0e6;
        private const double PositionResolution = 0.001;

        private readonly ObservableDictionary<EncoderIdentifier, IEncoder> _encoders = new ObservableDictionary<EncoderIdentifier, IEncoder>();
        private readonly ObservableDictionary<EncoderAxis, IChoiceValue<EncoderIdentifier>> _inspectionEncoders =
            new ObservableDictionary<EncoderAxis, IChoiceValue<EncoderIdentifier>>();
        private readonly Dictionary<EncoderIdentifier, int> _rawPositions = new Dictionary<EncoderIdentifier, int>();
        private readonly ChoiceValue<InspectionType> _inspectionType;
        private readonly BoundedValue<double> _clickerResetScanPosition;
        private readonly BoundedValue<double> _clickerResetIndexPosition;
        private readonly BoundedValue<double> _acquisitionStartScanPosition;
        private readonly BoundedValue<double> _acquisitionStartIndexPosition;
        private readonly EncoderSimulator _encoderSimulation = new EncoderSimulator();

        /// <summary>
        /// Creates the encoding with two encoder inputs and time, time on the scan axis and the second encoder on the index axis.
        /// </summary>
        public EncodingSystem()
        {
            var identifiers = new List<EncoderIdentifier> { EncoderIdentifier.TimeEncoderIdentifier };

            // Time is chosen like an encoder (the model forces it on both axes in calibration and reads its settings):
            // it has its settings too, as no encoder type.
            var time = new EncoderDevice(EncoderIdentifier.TimeEncoderIdentifier);
            time.EncoderType.Value = Mechanical.EncoderType.None;
            _encoders.Add(EncoderIdentifier.TimeEncoderIdentifier, time);
            for (uint index = 0; index < EncoderQuantity; index++)
            {
                var identifier = EncoderIdentifier.Create(index);
                identifiers.Add(identifier);
                _encoders.Add(identifier, new EncoderDevice(identifier));
                _rawPositions.Add(identifier, 0);
            }

            _inspectionEncoders.Add(EncoderAxis.Scan, CreateAxisEncoder(identifiers, EncoderIdentifier.TimeEncoderIdentifier, "ScanEncoder"));
            _inspectionEncoders.Add(EncoderAxis.Index, CreateAxisEncoder(identifiers, EncoderIdentifier.Create(1), "IndexEncoder"));
            _inspectionType = new ChoiceValueBuilder<InspectionType>(nameof(EncodingSystem))
                .SetAvailableItemsLocal(new[] { Mechanical.InspectionType.Manual, Mechanical.InspectionType.Encoded })
                .SetValue(Mechanical.InspectionType.Manual)
                .BuildResult(nameof(InspectionType));
            _clickerResetScanPosition = CreatePosition(nameof(ClickerResetScanPosition));
            _clickerResetIndexPosition = CreatePosition(nameof(ClickerResetIndexPosition));
            _acquisitionStartScanPosition = CreatePosition(nameof(AcquisitionStartScanPosition));
            _acquisitionStartIndexPosition = CreatePosition(nameof(AcquisitionStartIndexPosition));
        }

        /// <inheritdoc/>
        public IObservableReadOnlyDictionary<EncoderIdentifier, IEncoder> Encoders => _encoders;

        /// <inheritdoc/>
        public IObservableReadOnlyDictionary<EncoderAxis, IChoiceValue<EncoderIdentifier>> InspectionEncoders => _inspectionEncoders;

        /// <inheritdoc/>
        public IChoiceValue<InspectionType> InspectionType => _inspectionType;

        /// <inheritdoc/>
        public IBoundedValue<double> ClickerResetScanPosition => _clickerResetScanPosition;

        /// <inheritdoc/>
        public IBoundedValue<double> ClickerResetIndexPosition => _clickerResetIndexPosition;

        /// <inheritdoc/>
        public IBoundedValue<double> AcquisitionStartScanPosition => _acquisitionStartScanPosition;

        /// <inheritdoc/>
        public IBoundedValue<double> AcquisitionStartIndexPosition => _acquisitionStartIndexPosition;

        /// <inheritdoc/>
        public IEncoderSimulator EncoderSimulation => _encoderSimulation;

        /// <inheritdoc/>
        public EncoderAxis GetAxisFromEncoderIdentifier(EncoderIdentifier encoderIdentifier)
        {
            foreach (var axisAndEncoder in _inspectionEncoders)
            {
                if (axisAndEncoder.Value.Value == encoderIdentifier)
                {
                    return axisAndEncoder.Key;
                }
            }

            throw new ArgumentException($"{encoderIdentifier} is not used by the inspection.", nameof(encoderIdentifier));
        }

        /// <inheritdoc/>
        public bool IsEncoderInCurrentInspection(EncoderIdentifier encoderIdentifier)
        {
            return _inspectionEncoders.Values.Any(encoder => encoder.Value == encoderIdentifier);
        }

        /// <inheritdoc/>
        public void PresetEncoder(EncoderIdentifier encoderIdentifier)
        {
            if (!_rawPositions.ContainsKey(encoderIdentifier))
            {
                return;
            }

            var preset = IsEncoderInCurrentInspection(encoderIdentifier) && GetAxisFromEncoderIdentifier(encoderIdentifier) == EncoderAxis.Index
                ? _clickerResetIndexPosition.Value
                : _clickerResetScanPosition.Value;
            _rawPositions[encoderIdentifier] = ToSteps(encoderIdentifier, preset);
        }

        /// <inheritdoc/>
        public void ResetAllEncoders()
        {
            foreach (var identifier in _rawPositions.Keys.ToList())
            {
                _rawPositions[identifier] = 0;
            }
        }

        /// <inheritdoc/>
        public void SetEncoderPositions(IReadOnlyDictionary<EncoderIdentifier, double> positions)
        {
            foreach (var identifierAndPosition in positions)
            {
                if (_rawPositions.ContainsKey(identifierAndPosition.Key))
                {
                    _rawPositions[identifierAndPosition.Key] = ToSteps(identifierAndPosition.Key, identifierAndPosition.Value);
                }
            }
        }

        /// <inheritdoc/>
        public void SetRawEncoderPosition(EncoderIdentifier encoderIdentifier, int rawPosition)
        {
            if (_rawPositions.ContainsKey(encoderIdentifier))
            {
                _rawPositions[encoderIdentifier] = rawPosition;
            }
        }

        /// <inheritdoc/>
        public void SetRawEncoderPositions(IReadOnlyDictionary<EncoderIdentifier, int> rawPositions)
        {
            foreach (var identifierAndPosition in rawPositions)
            {
                SetRawEncoderPosition(identifierAndPosition.Key, identifierAndPosition.Value);
            }
        }

        /// <summary>
        /// The step count of an encoder: the count of the position the user defined while the encoders are simulated so.
        /// </summary>
        public int GetRawEncoderPosition(EncoderIdentifier encoderIdentifier)
        {
            if (_encoderSimulation.SimulationType == EncoderSimulationType.UserDefined && _encoders.ContainsKey(encoderIdentifier)
                && _encoderSimulation.Positions.TryGetValue(encoderIdentifier, out var simulated))
            {
                return ToSteps(encoderIdentifier, simulated);
            }

            return _rawPositions.TryGetValue(encoderIdentifier, out var rawPosition) ? rawPosition : 0;
        }

        /// <summary>
        /// The position of an encoder, in millimetres, from its step count, resolution and polarity.
        /// </summary>
        public double GetEncoderPosition(EncoderIdentifier encoderIdentifier)
        {
            if (!_encoders.TryGetValue(encoderIdentifier, out var encoder))
            {
                return 0.0;
            }

            var sign = encoder.Polarity.Value == Polarity.Backward ? -1.0 : 1.0;
            return sign * GetRawEncoderPosition(encoderIdentifier) / encoder.Resolution.Value;
        }

        /// <summary>
        /// Releases the encoders and values.
        /// </summary>
        public void Dispose()
        {
            foreach (var encoder in _encoders.Values.OfType<IDisposable>())
            {
                encoder.Dispose();
            }

            foreach (var axisEncoder in _inspectionEncoders.Values.OfType<IDisposable>())
            {
                axisEncoder.Dispose();
            }

            _inspectionType.Dispose();
            _clickerResetScanPosition.Dispose();
            _clickerResetIndexPosition.Dispose();
            _acquisitionStartScanPosition.Dispose();
            _acquisitionStartIndexPosition.Dispose();
        }

        private int ToSteps(EncoderIdentifier encoderIdentifier, double position)
        {
            var encoder = _encoders[encoderIdentifier];
            var sign = encoder.Polarity.Value == Polarity.Backward ? -1.0 : 1.0;
            return (int)Math.Round(sign * position * encoder.Resolution.Value);
        }

        private static ChoiceValue<EncoderIdentifier> CreateAxisEncoder(IEnumerable<EncoderIdentifier> identifiers, EncoderIdentifier value, string name)
        {
            return new ChoiceValueBuilder<EncoderIdentifier>(nameof(EncodingSystem))
                .SetAvailableItemsLocal(identifiers)
                .SetValue(value)
                .BuildResult(name);
        }

        private static BoundedValue<double> CreatePosition(string name)
        {
            return new BoundedValueBuilder<double>(nameof(EncodingSystem))
                .SetValue(0.0)
                .SetFullBoundary(-PositionLimit, PositionLimit)
                .SetFixedResolution(PositionResolution)
                .SetUnitType(UnitType.Millimeter)
                .BuildResult(name);
        }
    }
}
