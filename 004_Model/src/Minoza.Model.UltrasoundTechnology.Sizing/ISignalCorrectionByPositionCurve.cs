using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// A curve that corrects the signal by position (TCG): its points, by position, and the selected one.
    /// </summary>
    public interface ISignalCorrectionByPositionCurve : IObservableReadOnlyList<ISizingPointEditor>
    {
        /// <summary>
        /// Gets the selected point.
        /// </summary>
        IChoiceProperty<ISizingPointEditor> CurrentSelection { get; }

        /// <summary>
        /// Gets whether the curve is the default one (not calibrated).
        /// </summary>
        bool IsDefault { get; }
    }
}
