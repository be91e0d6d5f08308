/*
 * Internal ultrasound formation exposing its A-scan window, the synchronized context-and-gate list
 * and the C-scan gate accessor.
 */
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology
{
    internal interface IInternalUltrasoundFormation : IUltrasoundFormation
    {
        IInternalAScanWindow InternalAScanWindow { get; }

        ISynchronizedBusinessContextAndGateList ContextsAndGates { get; }

        IInternalCscanGateAccessor InternalGateAccessor { get; }
    }
}
