// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Engine
{
    /// <summary>
    /// The positioning of a beam: angles in degrees, offsets in metres.
    /// </summary>
    internal sealed class BeamPositioning : IBeamPositioning
    {
        /// <summary>
        /// Creates the positioning of a beam of a refracted angle.
        /// </summary>
        internal BeamPositioning(double refractedAngle, double skew, double scanOffset, double indexOffset)
        {
            RefractedAngle = ValueFactory.Bounded(refractedAngle, -90.0, 90.0, 0.1, UnitType.Degree);
            SkewRelativeToProbe = ValueFactory.Bounded(skew, 0.0, 359.9, 0.1, UnitType.Degree);
            SkewRelativeToMechanical = ValueFactory.Bounded(skew, 0.0, 359.9, 0.1, UnitType.Degree);
            SkewRelativeToTransducer = ValueFactory.Bounded(skew, 0.0, 359.9, 0.1, UnitType.Degree);
            ScanOffset = ValueFactory.Bounded(scanOffset, -10.0, 10.0, 1e-5, UnitType.Meter);
            ScanOffsetRelativeToUniverse = ValueFactory.Bounded(scanOffset, -10.0, 10.0, 1e-5, UnitType.Meter);
            IndexOffsetRelativeToUniverse = ValueFactory.Bounded(indexOffset, -10.0, 10.0, 1e-5, UnitType.Meter);
        }

        /// <inheritdoc />
        public IBoundedValue<double> RefractedAngle { get; }

        /// <inheritdoc />
        public IBoundedValue<double> SkewRelativeToProbe { get; }

        /// <inheritdoc />
        public IBoundedValue<double> SkewRelativeToMechanical { get; }

        /// <inheritdoc />
        public IBoundedValue<double> SkewRelativeToTransducer { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ScanOffset { get; }

        /// <inheritdoc />
        public IBoundedValue<double> ScanOffsetRelativeToUniverse { get; }

        /// <inheritdoc />
        public IBoundedValue<double> IndexOffsetRelativeToUniverse { get; }
    }
}
