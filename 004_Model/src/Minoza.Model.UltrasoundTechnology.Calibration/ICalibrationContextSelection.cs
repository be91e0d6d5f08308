using BaseUtil.Net.Collections;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The contexts (beams) a calibration works on.
    /// </summary>
    public interface ICalibrationContextSelection
    {
        /// <summary>
        /// Gets the all contexts.
        /// </summary>
        IValueProperty<bool> AllContexts { get; }

        /// <summary>
        /// Gets the partial context selector.
        /// </summary>
        IObservableReadOnlyList<IContextSelector> PartialContextSelector { get; }
    }
}
