// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// An A-scan of a cycle: its amplitudes and the positions of its samples, from the layout of its group.
    /// </summary>
    public sealed class AScanData : IAScan
    {
        private readonly float[] _amplitudes;
        private readonly GroupLayout _layout;
        private readonly double _indexOffset;

        /// <summary>
        /// Initializes a new instance of the <see cref="AScanData"/> class.
        /// </summary>
        /// <param name="amplitudes">The amplitudes, in percent.</param>
        /// <param name="layout">The layout of the group.</param>
        /// <param name="contextIndex">The context.</param>
        /// <param name="correctionLevel">The correction applied to the positions.</param>
        public AScanData(float[] amplitudes, GroupLayout layout, int contextIndex, UltrasoundPositionCorrectionLevel correctionLevel)
        {
            _amplitudes = amplitudes ?? throw new ArgumentNullException(nameof(amplitudes));
            _layout = layout ?? throw new ArgumentNullException(nameof(layout));
            _indexOffset = contextIndex * layout.IndexStep;
            CorrectionLevel = correctionLevel;

            double start = layout.AScanStart;
            double range = layout.AScanRange;
            double resolution = Math.Max(layout.GetSamplePeriod(), double.Epsilon);
            double cosine = Math.Cos(layout.RefractedAngle);
            AmplitudeAxis = new DiscreteAxis(UnitType.Percent, 0.0, 100.0, 1.0);
            SoundPathTimeAxis = new DiscreteAxis(UnitType.Second, start, range, resolution);
            HalfPathDistanceAxis = layout.CreateHalfPathDistanceAxis();
            AngleCorrectedDepthAxis = new DiscreteAxis(UnitType.Meter, layout.ToHalfPath(start) * cosine, layout.ToHalfPath(range) * cosine,
                Math.Max(layout.ToHalfPath(resolution) * cosine, double.Epsilon));
            VolumeDepthAxis = AngleCorrectedDepthAxis;
            VolumetricLegs = new IAScanLeg[] { new AScanLegData(_amplitudes.Length, GetVolumePosition) };
        }

        /// <inheritdoc />
        public int PointCount => _amplitudes.Length;

        /// <inheritdoc />
        public bool IsNoData => _amplitudes.Length == 0;

        /// <inheritdoc />
        public UltrasoundPositionCorrectionLevel CorrectionLevel { get; }

        /// <inheritdoc />
        public double RefractedAngle => _layout.RefractedAngle;

        /// <inheritdoc />
        public IReadOnlyAxis AmplitudeAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis SoundPathTimeAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis HalfPathDistanceAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis AngleCorrectedDepthAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis VolumeDepthAxis { get; }

        /// <inheritdoc />
        public IReadOnlyList<IAScanLeg> VolumetricLegs { get; }

        /// <summary>Gets the amplitudes, in percent.</summary>
        public IReadOnlyList<float> Amplitudes => _amplitudes;

        /// <inheritdoc />
        public float AmplitudeAt(int index)
        {
            return _amplitudes[index];
        }

        /// <inheritdoc />
        public Positions PositionAt(int index)
        {
            double time = _layout.AScanStart + index * _layout.GetSamplePeriod();
            double halfPath = _layout.ToHalfPath(time);
            double depth = halfPath * Math.Cos(_layout.RefractedAngle);
            return new Positions
            {
                SoundPathTime = (float)time,
                HalfPathDistance = (float)halfPath,
                AngleCorrectedDepth = (float)depth,
                AngleCorrectedSurface = (float)(_indexOffset + halfPath * Math.Sin(_layout.RefractedAngle)),
                VolumeDepth = (float)depth
            };
        }

        private VolumePosition GetVolumePosition(int index)
        {
            Positions positions = PositionAt(index);
            return new VolumePosition { Scan = 0f, Index = positions.AngleCorrectedSurface, Depth = positions.VolumeDepth };
        }
    }
}
