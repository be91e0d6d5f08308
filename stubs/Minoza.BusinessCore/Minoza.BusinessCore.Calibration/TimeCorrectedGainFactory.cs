// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// Creates curves starting flat at 0 dB and keeps the curve each context was last edited with.
    /// </summary>
    public sealed class TimeCorrectedGainFactory : ITimeCorrectedGainFactory
    {
        private readonly Dictionary<uint, ITimeCorrectedGainCurve> _contextCurves = new Dictionary<uint, ITimeCorrectedGainCurve>();

        /// <summary>
        /// Creates the factory for <paramref name="capabilities"/>.
        /// </summary>
        public TimeCorrectedGainFactory(ITimeCorrectedGainCapabilities capabilities)
        {
            Capabilities = capabilities;
        }

        /// <summary>
        /// The capabilities the curves follow.
        /// </summary>
        public ITimeCorrectedGainCapabilities Capabilities { get; }

        /// <inheritdoc/>
        public ITimeCorrectedGainCurve CreateDefaultCurve(bool isPositionGateSynchroOnGateI)
        {
            return new TcgPointCurve(new[] { new TcgPoint(0.0, 0.0) });
        }

        /// <inheritdoc/>
        public ITimeCorrectedGainCurveEditor CreateEditor(ITimeCorrectedGainCurve curve, uint groupId, uint contextId, double specimenAttenuationFactor)
        {
            _contextCurves[contextId] = curve;
            return new TcgCurveEditor(curve, groupId, contextId, specimenAttenuationFactor);
        }

        /// <inheritdoc/>
        public Dictionary<uint, ITimeCorrectedGainCurveEditor> CreateEditors(IReadOnlyList<IContext> contexts, uint groupId, double specimenAttenuationFactor)
        {
            return contexts.ToDictionary(
                context => context.ID,
                context => CreateEditor(_contextCurves.TryGetValue(context.ID, out var curve) ? curve : CreateDefaultCurve(false), groupId, context.ID,
                    specimenAttenuationFactor));
        }
    }
}
