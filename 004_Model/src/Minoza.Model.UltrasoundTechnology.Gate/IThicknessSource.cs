namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// The gate measures a thickness is taken from.
    /// </summary>
    public interface IThicknessSource
    {
        /// <summary>
        /// Gets the first measure.
        /// </summary>
        IThicknessMeasure Measure1 { get; }

        /// <summary>
        /// Gets the second measure, or null when the thickness is taken from the first only.
        /// </summary>
        IThicknessMeasure Measure2 { get; }

        /// <summary>
        /// Tells whether a measure of the thickness source is taken on a gate.
        /// </summary>
        bool IsGateInThicknessSource(ushort gateId);
    }
}
