// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using IReadOnlySizingCurve = Minoza.Model.UltrasoundTechnology.Sizing.IReadOnlySizingCurve;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps the curve edited for a context and what it was opened with.
    /// </summary>
    public sealed class TcgCurveEditor : ITimeCorrectedGainCurveEditor
    {
        /// <summary>
        /// The most points a curve holds.
        /// </summary>
        public const int MaximumPointQuantity = 16;

        /// <summary>
        /// Opens the editor of <paramref name="curve"/> for the context <paramref name="contextId"/> of the group <paramref name="groupId"/>.
        /// </summary>
        public TcgCurveEditor(ITimeCorrectedGainCurve curve, uint groupId, uint contextId, double specimenAttenuationFactor)
        {
            Curve = curve;
            GroupId = groupId;
            ContextId = contextId;
            SpecimenAttenuationFactor = specimenAttenuationFactor;
        }

        /// <inheritdoc/>
        public IReadOnlySizingCurve Curve { get; }

        /// <summary>
        /// The group of the context edited.
        /// </summary>
        public uint GroupId { get; }

        /// <summary>
        /// The context edited.
        /// </summary>
        public uint ContextId { get; }

        /// <summary>
        /// The attenuation factor of the part applied to the curve.
        /// </summary>
        public double SpecimenAttenuationFactor { get; }

        /// <inheritdoc/>
        public bool CanAddPoint()
        {
            return Curve.Points.Count < MaximumPointQuantity;
        }
    }
}
