// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Unit;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Keeps what the editor of the distance amplitude correction curve of a context was opened with.
    /// </summary>
    public sealed class DistanceAmplitudeCorrectionEditor : IDistanceAmplitudeCorrectionEditor
    {
        /// <summary>
        /// Opens the editor of the context of index <paramref name="contextIndex"/>.
        /// </summary>
        public DistanceAmplitudeCorrectionEditor(int contextIndex, IUnitConverter<double> converter, IUnitConverter<double> dacConverter, bool isReadOnly)
        {
            ContextIndex = contextIndex;
            Converter = converter;
            DacConverter = dacConverter;
            IsReadOnly = isReadOnly;
        }

        /// <summary>
        /// The index of the context edited.
        /// </summary>
        public int ContextIndex { get; }

        /// <summary>
        /// Converts the curve positions to the model unit.
        /// </summary>
        public IUnitConverter<double> Converter { get; }

        /// <summary>
        /// Converts the curve amplitudes to the model unit.
        /// </summary>
        public IUnitConverter<double> DacConverter { get; }

        /// <summary>
        /// Whether the curve may not be changed.
        /// </summary>
        public bool IsReadOnly { get; }
    }
}
