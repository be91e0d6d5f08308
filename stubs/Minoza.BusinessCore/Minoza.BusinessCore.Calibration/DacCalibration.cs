// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;
using IReadOnlySizingPoint = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingPoint;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// A distance amplitude correction calibration from the envelope: each point is the echo of a reference reflector, at the
    /// time of its sound path and of its amplitude against the reference amplitude; accepted, the points are the DAC curve of
    /// the contexts of the group. It is left (its points dropped, the curves kept) when the model leaves the calibration.
    /// </summary>
    public sealed class DacCalibration : IDacCalibration, Minoza.Model.ILeavable
    {
        private readonly IPhasedArrayConventionalContextGroup _group;
        private readonly List<IReadOnlySizingPoint> _points = new List<IReadOnlySizingPoint>();

        /// <summary>
        /// Starts a calibration of <paramref name="group"/> reading envelopes from <paramref name="envelopeGrabber"/>.
        /// </summary>
        public DacCalibration(IPhasedArrayConventionalContextGroup group, ICalibrationEnvelopeGrabber envelopeGrabber, IUnitConverter<double> converter,
            IUnitConverter<double> dacConverter, double percentageMode)
        {
            _group = group;
            EnvelopeGrabber = envelopeGrabber;
            Converter = converter;
            DacConverter = dacConverter;
            PercentageMode = percentageMode;
        }

        /// <summary>
        /// Where the envelopes come from.
        /// </summary>
        public ICalibrationEnvelopeGrabber EnvelopeGrabber { get; }

        /// <summary>
        /// Converts the curve positions to the model unit.
        /// </summary>
        public IUnitConverter<double> Converter { get; }

        /// <summary>
        /// Converts the curve amplitudes to the model unit.
        /// </summary>
        public IUnitConverter<double> DacConverter { get; }

        /// <summary>
        /// The full scale amplitude, in percent.
        /// </summary>
        public double PercentageMode { get; }

        /// <inheritdoc/>
        public IReadOnlyList<IReadOnlySizingPoint> Points => _points;

        /// <inheritdoc/>
        public bool AddPoint()
        {
            // The highest echo over the contexts: its amplitude (first envelope) and its sound path (second envelope, metres).
            List<ICScanData> amplitudes = EnvelopeGrabber.GrabEnvelope()?.Values.ToList();
            List<ICScanData> distances = EnvelopeGrabber.GrabSecondEnvelope()?.Values.ToList();
            double velocity = UnitUtils.Convert(_group.Velocity.TotalVelocity.Value, _group.Velocity.TotalVelocity.Unit, UnitType.MeterPerSecond);
            int best = -1;
            for (int index = 0; amplitudes != null && distances != null && index < amplitudes.Count && index < distances.Count; index++)
            {
                if (amplitudes[index].IsDetected && distances[index].IsDetected && (best < 0 || amplitudes[index].Value > amplitudes[best].Value))
                {
                    best = index;
                }
            }

            if (best < 0 || velocity <= 0.0 || _group.ReferenceAmplitude.Value <= 0.0)
            {
                return false;
            }

            double time = 2.0 * distances[best].Value / velocity * 1e3;
            _points.RemoveAll(point => point.Position == time);
            _points.Add(new TcgPoint(time, amplitudes[best].Value / _group.ReferenceAmplitude.Value));
            _points.Sort((first, second) => first.Position.CompareTo(second.Position));
            return true;
        }

        /// <inheritdoc/>
        public void Accept()
        {
            foreach (IContext context in _group.Contexts)
            {
                (context.DistanceAmplitudeCorrection as SizingCurve)?.SetPoints(_points);
            }

            (_group.CalibrationState as CalibrationState)?.SetDistanceAttenuationCorrectionCalibrated(true);
        }

        /// <inheritdoc/>
        public event LeavedEventHandler Leaved;

        /// <inheritdoc/>
        public void Leave()
        {
            _points.Clear();
            Leaved?.Invoke();
        }
    }
}
