// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// A specimen of one part type, holding the part of that type.
    /// </summary>
    public sealed class SpecimenGeometry : ISpecimen, IDisposable
    {
        private readonly ChoiceValue<PartType> _partType;
        private readonly PlatePart _plate;
        private readonly PipePart _pipe;
        private readonly BarPart _bar;

        /// <summary>
        /// Creates a plate specimen.
        /// </summary>
        public SpecimenGeometry(PlatePart plate)
            : this(Specimen.PartType.Plate, plate, null, null)
        {
        }

        /// <summary>
        /// Creates a pipe specimen.
        /// </summary>
        public SpecimenGeometry(PipePart pipe)
            : this(Specimen.PartType.Pipe, null, pipe, null)
        {
        }

        /// <summary>
        /// Creates a bar specimen.
        /// </summary>
        public SpecimenGeometry(BarPart bar)
            : this(Specimen.PartType.Bar, null, null, bar)
        {
        }

        private SpecimenGeometry(PartType partType, PlatePart plate, PipePart pipe, BarPart bar)
        {
            _partType = SpecimenValues.CreateChoice(new[] { partType }, partType, nameof(PartType), true);
            _plate = plate;
            _pipe = pipe;
            _bar = bar;
            VolumetricPositionConverter = new VolumetricPositionConverter(this);
        }

        /// <inheritdoc/>
        public IChoiceValue<PartType> PartType => _partType;

        /// <inheritdoc/>
        public IPlate Plate => _plate;

        /// <inheritdoc/>
        public IPipe Pipe => _pipe;

        /// <inheritdoc/>
        public IBar Bar => _bar;

        /// <inheritdoc/>
        public bool IsPlateForPipe { get; set; }

        /// <inheritdoc/>
        public IVolumetricPositionConverter VolumetricPositionConverter { get; }

        /// <inheritdoc/>
        public IMaterialClassBuilder MaterialClassBuilder { get; } = new MaterialClassBuilder();

        /// <inheritdoc/>
        public bool IsAxial()
        {
            var scanOrientation = _pipe?.ScanOrientation.Value ?? _bar?.ScanOrientation.Value;
            return scanOrientation == ScanOrientation.Axial;
        }

        /// <inheritdoc/>
        public double GetDefectSurfaceAtDepthBetweenPoints(float depth, double scanReference, double scanMeasure)
        {
            const double MillimetersPerMeter = 1000.0;
            var length = Math.Abs(scanMeasure - scanReference);
            var radius = _pipe?.OuterRadius.Value ?? _bar?.Radius.Value;
            if (radius == null || IsAxial())
            {
                return length;
            }

            var radiusInMeters = radius.Value / MillimetersPerMeter;
            return length * Math.Max(0.0, radiusInMeters - depth) / radiusInMeters;
        }

        /// <inheritdoc/>
        public ISpecimen Clone()
        {
            if (_plate != null)
            {
                return new SpecimenGeometry(_plate.Clone()) { IsPlateForPipe = IsPlateForPipe };
            }

            return _pipe != null
                ? new SpecimenGeometry(_pipe.Clone()) { IsPlateForPipe = IsPlateForPipe }
                : new SpecimenGeometry(_bar.Clone()) { IsPlateForPipe = IsPlateForPipe };
        }

        /// <summary>
        /// Releases the part.
        /// </summary>
        public void Dispose()
        {
            _partType.Dispose();
            _plate?.Dispose();
            _pipe?.Dispose();
            _bar?.Dispose();
        }
    }
}
