// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Creates time corrected gain curves and their editors.
    /// </summary>
    public interface ITimeCorrectedGainFactory
    {
        /// <summary>
        /// Creates the curve a calibration starts from.
        /// </summary>
        ITimeCorrectedGainCurve CreateDefaultCurve(bool isPositionGateSynchroOnGateI);

        /// <summary>
        /// Creates the editor of <paramref name="curve"/> for a context.
        /// </summary>
        ITimeCorrectedGainCurveEditor CreateEditor(ITimeCorrectedGainCurve curve, uint groupId, uint contextId, double specimenAttenuationFactor);

        /// <summary>
        /// Creates the editors of the current curves of <paramref name="contexts"/>, by context identifier.
        /// </summary>
        Dictionary<uint, ITimeCorrectedGainCurveEditor> CreateEditors(IReadOnlyList<IContext> contexts, uint groupId, double specimenAttenuationFactor);
    }
}
