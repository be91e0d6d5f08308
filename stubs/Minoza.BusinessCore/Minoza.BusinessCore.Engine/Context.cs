// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Calibration.Dgs;
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// A context of a phased array or conventional group: one beam, sharing the A-scan window of its group. It keeps its
    /// sizing curves: DAC and DGS without points, and the flat TCG curve, until a calibration sets their points.
    /// </summary>
    internal sealed class Context : IContext
    {
        private readonly IGateCollection _groupGates;

        /// <summary>
        /// Creates the context of a beam of a refracted angle (degrees) at an index offset (metres), with the gates of
        /// its group.
        /// </summary>
        internal Context(uint id, double refractedAngle, double indexOffset, IAScanWindowSettings ascanWindow, IGateCollection groupGates)
        {
            ID = id;
            AscanWindow = ascanWindow;
            _groupGates = groupGates;
            BeamPositioning = new BeamPositioning(refractedAngle, 90.0, 0.0, indexOffset);
            BeamDelay = ValueFactory.Bounded(0.0, 0.0, 1e-4, 1e-9, UnitType.Second);
            GainOffset = ValueFactory.Bounded(0.0, -40.0, 40.0, 0.1, UnitType.Decibel);
            SumGain = ValueFactory.Bounded(0.0, -40.0, 40.0, 0.1, UnitType.Decibel);
            SumGainMode = ValueFactory.Choice(BusinessCore.SumGainMode.Automatic, (SumGainMode[])Enum.GetValues(typeof(SumGainMode)));
            DgsInfo = new DgsContextInfo();
            DistanceAmplitudeCorrection = new SizingCurve(null);
            DistanceGainSizing = new SizingCurve(null);
            TimeCorrectedGainCurve = ValueFactory.Observable<IReadOnlySizingCurve>(new TcgPointCurve(new[] { new TcgPoint(0.0, 0.0) }));
        }

        /// <inheritdoc />
        public uint ID { get; }

        /// <inheritdoc />
        public IAScanWindowSettings AscanWindow { get; }

        /// <inheritdoc />
        public IBeamPositioning BeamPositioning { get; }

        /// <inheritdoc />
        /// <remarks>The stand-in sets the gates group by group: every beam has the gates of its group.</remarks>
        public IEnumerable<IGate> Gates => _groupGates.Values;

        /// <inheritdoc />
        public IBoundedValue<double> BeamDelay { get; }

        /// <inheritdoc />
        public IBoundedValue<double> GainOffset { get; }

        /// <inheritdoc />
        public IBoundedValue<double> SumGain { get; }

        /// <inheritdoc />
        public IChoiceValue<SumGainMode> SumGainMode { get; }

        /// <inheritdoc />
        public IDGSContextInfo DgsInfo { get; }

        /// <inheritdoc />
        public IReadOnlySizingCurve DistanceAmplitudeCorrection { get; }

        /// <inheritdoc />
        public IReadOnlySizingCurve DistanceGainSizing { get; }

        /// <inheritdoc />
        public IObservableValue<IReadOnlySizingCurve> TimeCorrectedGainCurve { get; }
    }
}
